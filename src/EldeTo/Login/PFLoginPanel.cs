using System.Collections.Generic;
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace EldeTo.Login
{
    /// <summary>
    /// The PlayFab sign-in panel. Its fields fill the shared data (username, password, email);
    /// login, register and forgot-password hand on to their callbacks. Back answers -1.
    /// </summary>
    public class PFLoginPanel : UIModalDialog
    {
        public static PFLoginPanel Instance { get; private set; }

        public TMP_InputField username;
        public TMP_InputField password;
        public TMP_InputField email;
        public GameObject loginView;
        public GameObject forgotView;

        private UnityAction<UnityAction> onLogin;
        private UnityAction<UnityAction> onRegister;
        private UnityAction<UnityAction> onForgot;
        private Dictionary<string, string> data;
        private bool busy;

        public static void Show(UnityAction<UnityAction> onLogin, UnityAction<UnityAction> onRegister, UnityAction<UnityAction> onForgot, UnityAction<int> onClose, Dictionary<string, string> data)
        {
            PFLoginPanel panel = UIElementList.CreateElement<PFLoginPanel>();
            if (panel != null)
            {
                panel.onLogin = onLogin;
                panel.onRegister = onRegister;
                panel.onForgot = onForgot;
                panel.data = data;
                panel.callbackResponse = onClose;
                panel.Show();
            }
        }

        protected override void Initialize()
        {
            Instance = this;
            ShowLoginPanel();
        }

        public void ShowLoginPanel()
        {
            busy = false;
            forgotView.SetActive(false);
            loginView.SetActive(true);
        }

        public void Login()
        {
            Send(onLogin);
        }

        public void Register()
        {
            Send(onRegister);
        }

        public void ForgotPassword()
        {
            loginView.SetActive(false);
            forgotView.SetActive(true);
            Send(onForgot);
        }

        /// <summary>
        /// Hands the fields on; the panel takes no other request until the callback answers or
        /// it is back on its login view.
        /// </summary>
        private void Send(UnityAction<UnityAction> request)
        {
            if (busy)
            {
                return;
            }
            busy = true;
            data["username"] = username.text;
            data["password"] = password.text;
            data["email"] = email.text;
            request(() => busy = false);
        }

        public void Close(int response)
        {
            SendResponse(response);
        }
    }
}
