/*
 * Keeps a per-type registry of service components. InitServices collects every component of type T
 * on a GameObject and initializes each one. SelectService then picks one of them as Current, by
 * index or by ServiceName, and the Call methods raise the static success and failure events.
 * Static members belong to each closed generic type, so BaseService<A> and BaseService<B> keep
 * separate lists, Current values and subscribers.
 */
using UnityEngine;

namespace EldeTo
{
    public class BaseService<T> where T : IBaseService
    {
        /// <summary>
        /// Null until InitServices runs with a non-null GameObject; both SelectService overloads
        /// treat a null list as no match.
        /// </summary>
        public static T[] Services;
        public static T Current { get; protected set; }

        public static event OnInitializeSucceeded<T> InitializeSucceeded;
        public static event OnInitializeFailed InitializeFailed;

        public static void CallInitializeSucceeded(T service)
        {
            if(InitializeSucceeded != null)
            {
                InitializeSucceeded.Invoke(service);
            }
        }

        public static void CallInitializeFailed(T service, ServiceError error)
        {
            if (InitializeFailed != null)
            {
                InitializeFailed.Invoke(error);
            }
        }

        public static void InitServices(GameObject go)
        {
            if (go != null)
            {
                Services = go.GetComponents<T>();

                foreach (T s in Services)
                {
                    s.Initialize(typeof(T), null);
                }
            }
        }

        public static void SelectService(int index)
        {
            // An index at or past the end, or no list yet, clears Current to default(T) rather
            // than keeping the old selection.
            if (Services != null && index < Services.Length)
            {
                Current = Services[index];
                Debug.Log("Service " + Current.ServiceName + " selected.");
            }
            else
            {
                Current = default(T);
            }
        }

        public static void SelectService(string name)
        {
            if (Services != null && name != null)
            {
                foreach (T s in Services)
                {
                    // The match is exact and case-sensitive; when names repeat, the first matching
                    // component wins.
                    if (s.ServiceName == name)
                    {
                        Current = s;
                        return;
                    }
                }
            }
            Current = default(T);
        }
    }
}
