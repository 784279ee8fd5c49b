/*
 * Copies WordWheel.move into this RectTransform's x and y scale each frame, keeping z at 1, but
 * only when a RectTransform was found in Awake.
 */
using UnityEngine;

namespace WordPiratesGame
{
    public class WheelEffect : MonoBehaviour
    {
        private RectTransform rt;
        public WordWheel wheel;

        private void Awake()
        {
            this.rt = GetComponent<RectTransform>();
        }

        // Update is called once per frame
        void Update()
        {
            if (this.rt != null)
            {
                this.rt.localScale = new Vector3(this.wheel.move, this.wheel.move, 1);
            }
        }
    }
}
