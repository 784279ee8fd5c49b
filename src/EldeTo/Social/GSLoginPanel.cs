/*
 * Defines a sign-in panel whose optional parts are picked by a static bit set. Callers set the
 * static Fields and SocialService, then call Show. Initialize turns each part's GameObject on only
 * when its flag bit is set.
 */
using System;
using CyveTix.Game.UI;
using UnityEngine;

namespace EldeTo.Social
{
    /// <summary>
    /// Each member is a distinct power of two, so parts combine with |. For example, Title | Close
    /// is 17 and shows only the title and close parts. None shows no optional part.
    /// </summary>
    [Flags]
    public enum GSLoginPanelFields
    {
        None = 0,
        Title = 1,
        SignUp = 2,
        ForgetEmail = 4,
        Info = 8,
        Close = 16
    }

    /// <summary>
    /// The sign-in panel of a social service that logs in through its own form; it shows the parts
    /// Fields names. Back closes it.
    /// </summary>
    public class GSLoginPanel : UIModalDialog
    {
        /// <summary>
        /// Fields is static, so its value carries over from one panel to the next until it is set
        /// again. Initialize reads it on each panel.
        /// </summary>
        public static GSLoginPanelFields Fields { get; set; }
        public static ISocialService SocialService { get; set; }

        public GameObject title;
        public GameObject signUp;
        public GameObject forgetEmail;
        public GameObject info;
        public GameObject close;

        /// <summary>
        /// The cast reaches the base instance Show, because panel.Show() would name this static
        /// method instead. When CreateElement returns null, nothing is shown.
        /// </summary>
        public static new void Show()
        {
            GSLoginPanel panel = UIElementList.CreateElement<GSLoginPanel>();
            if (panel != null)
            {
                ((UIModalDialog)panel).Show();
            }
        }

        protected override void Initialize()
        {
            title.SetActive((Fields & GSLoginPanelFields.Title) != 0);
            signUp.SetActive((Fields & GSLoginPanelFields.SignUp) != 0);
            forgetEmail.SetActive((Fields & GSLoginPanelFields.ForgetEmail) != 0);
            info.SetActive((Fields & GSLoginPanelFields.Info) != 0);
            close.SetActive((Fields & GSLoginPanelFields.Close) != 0);
        }
    }
}
