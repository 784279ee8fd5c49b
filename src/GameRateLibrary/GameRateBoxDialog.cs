/*
 * Modal rate dialog with three buttons. Show builds an instance through UIElementList and stores
 * the callback. Initialize wires button i to SendResponse(i), giving GameRateBox the indices 0, 1
 * and 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CyveTix.Game.UI;

namespace GameRateLibrary
{
    public class GameRateBoxDialog : UIModalDialog
    {
        public Button[] buttons;

        public static void Show(UnityAction<int> callback)
        {
            GameRateBoxDialog dialog = UIElementList.CreateElement<GameRateBoxDialog>();
            if (dialog != null)
            {
                dialog.callbackResponse = callback;
                dialog.Show();
            }
        }

        /// <summary>
        /// Hides the dialog by setting the animator's Visible flag to false; with no animator,
        /// nothing happens here.
        /// </summary>
        protected override void HideDialog()
        {
            if (animator != null)
            {
                animator.SetBool("Visible", false);
            }
        }

        protected override void Initialize()
        {
            UnityAction[] actions = new UnityAction[]
            {
                ()=> { SendResponse(0); },
                ()=> { SendResponse(1); },
                ()=> { SendResponse(2); }
            };


            for (int i = 0; i < actions.Length; i++)
            {
                Button b = buttons[i];
                // Old listeners are removed first, so repeated initialization never fires a
                // response twice; the buttons array must hold at least three entries.
                b.onClick.RemoveAllListeners();
                b.gameObject.SetActive(true);
                b.onClick.AddListener(actions[i]);
            }
        }
    }
}
