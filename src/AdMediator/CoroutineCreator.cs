using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// This component is auto-created by the HouseAdMediator to manage
    /// asynchronous calls back into the main thread
    /// </summary>
    public class CoroutineCreator : MonoBehaviour
    {

        private static CoroutineCreator instance = null;

        /// <summary>
        /// Retrieve monobehaviour interface to run coroutines
        /// Auto-creates if not created.
        /// </summary>
        public static CoroutineCreator Instance
        {
            get
            {
                // A Unity object that has been destroyed also compares equal to null, so a fresh
                // host is made if the old one is gone.
                if (instance == null)
                {
                    var go = new GameObject();
                    go.name = "CoroutineCreator";
                    instance = go.AddComponent<CoroutineCreator>();
                }

                return instance;
            }
        }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public readonly static Queue<Action> ExecuteOnMainThread = new Queue<Action>();

        /// <summary>
        /// Execute queue of actions on this thread
        /// </summary>
        public void Update()
        {
            // Actions queued by an action in this loop run in the same frame. The queue is locked
            // while an action is taken, since ad callbacks may enqueue from another thread.
            while (ExecuteOnMainThread.Count > 0)
            {
                Action action;
                lock (ExecuteOnMainThread) action = ExecuteOnMainThread.Dequeue();
                action.Invoke();
            }

        }

        /// <summary>
        /// Request for coroutine to be executed on main thread
        /// </summary>
        /// <param name="coroutine"></param>
        public static void MakeCoroutine(IEnumerator coroutine)
        {
            if (Instance)
            {
                // The coroutine starts on the next Update, not now, adding at least a frame before
                // its own wait begins.
                lock (ExecuteOnMainThread)
                {
                    ExecuteOnMainThread.Enqueue(() =>
                    {
                        Instance.StartCoroutine(coroutine);
                    });
                }
            }
        }
    }
}
