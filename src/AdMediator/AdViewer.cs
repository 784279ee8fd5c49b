using System;
using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// Control ad view's initial visibility and state
    /// </summary>
    public class AdViewer : MonoBehaviour
    {
        /// <summary>
        /// Define show and hide states to execute
        /// </summary>
        [Serializable]
        public class AdState
        {
            /// <summary>
            /// Show or Hide the content
            /// </summary>
            public Job job;

            /// <summary>
            /// Which piece of content to affect
            /// </summary>
            public string ContentName = string.Empty;
        }

        /// <summary>
        /// Only Show and Hide exist, so the switch below ignores any other stored value. The
        /// serialized integer order matters for saved scenes; reordering these members would swap
        /// the jobs of existing states.
        /// </summary>
        [Serializable]
        public enum Job
        {
            Show,
            Hide
        }

        /// <summary>
        /// How long to wait to execute the show states
        /// </summary>
        public float ShowDelay;

        /// <summary>
        /// Different states you can apply to the ad
        /// </summary>
        public AdState[] States;

        /// <summary>
        /// Each state schedules its own call by method name, so two Show states schedule ShowAd
        /// twice. ContentName is not read here. Hide runs on the next frame check with no delay,
        /// while Show waits ShowDelay seconds.
        /// </summary>
        void Start()
        {
            if (States != null)
            {
                for (int i = 0; i < States.Length; i++)
                {
                    switch (States[i].job)
                    {
                        case Job.Hide:
                            Invoke("HideAd", 0f);
                            break;
                        case Job.Show:
                            Invoke("ShowAd", ShowDelay);
                            break;
                    }
                }
            }
        }

        void ShowAd()
        {
            foreach (AdState state in States)
            {
                if (state.job == Job.Show)
                    Mediator.Show(state.ContentName);
            }
        }

        void HideAd()
        {
            foreach (AdState state in States)
            {
                if (state.job == Job.Hide)
                    Mediator.Hide(state.ContentName);
            }
        }
    }
}
