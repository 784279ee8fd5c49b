using System.Collections.Generic;
using CyveTix.Game.UI;
using EldeTo;
using EldeTo.Services;
using GameRateLibrary;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scenes' objects, since scene files are not written: one builder per scene the code names.
    /// A builder creates the objects and sets only the values that no code sets.
    /// </summary>
    public static class Scenes
    {
        public const string First = "launch";

        /// <summary>The PlayFab server stand-in's folder (--server DIR); empty: inside the data folder.</summary>
        public static string ServerFolder = "";

        /// <summary>Starts the player on a data folder and loads the first scene.</summary>
        public static void Boot(string dataFolder)
        {
            Player.RegisterScene(First, BuildLaunch);
            Player.RegisterScene("mainScene", BuildMain);
            Player.Start(dataFolder);
            Player.LoadScene(First);
            Player.Flush();
        }

        static void BuildLaunch()
        {
            new GameObject("Launch", typeof(CanvasGroup), typeof(launchMenu));
        }

        static void BuildMain()
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("GameRateBox", typeof(GameRateBox));
            UIElementList canvas = new GameObject("Canvas").AddComponent<UIElementList>();
            canvas.elements = new List<UIModalDialog> { LanguageDialogPrefab(), RateBoxPrefab(), WheelDialogPrefab() };
            var services = new GameObject("ServiceManager");
            services.SetActive(false);
            services.AddComponent<ServiceManager>();
            services.AddComponent<LocalUserService>();
            services.AddComponent<PlayFabService>().ServerFolder = ServerFolder;
            services.AddComponent<LoginController>();
            services.SetActive(true);
        }

        /// <summary>The fortune wheel: eight prize points round the wheel with their coins, the arrow
        /// at the top.</summary>
        static WheelDialog WheelDialogPrefab()
        {
            var dialog = Player.Prefab("WheelDialog").AddComponent<WheelDialog>();
            var wheel = Child<Wheel>(dialog, "Wheel");
            wheel.coinsPrices = new[] { 25, 50, 75, 100, 150, 200, 300, 500 };
            wheel.prizePoints = new Transform[wheel.coinsPrices.Length];
            for (int i = 0; i < wheel.prizePoints.Length; i++)
            {
                wheel.prizePoints[i] = Child<RectTransform>(wheel, "Prize " + wheel.coinsPrices[i]);
                wheel.prizePoints[i].localEulerAngles = new Vector3(0, 0, -45 * i);
                wheel.prizePoints[i].localPosition = wheel.prizePoints[i].localRotation * new Vector3(0, 300, 0);
            }
            wheel.arrowAnimator = Child<Animator>(wheel, "Arrow");
            wheel.arrowTransform = wheel.arrowAnimator.transform;
            wheel.arrowTransform.localPosition = new Vector3(20, 320, 0);
            return dialog;
        }
        static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        static Button LabelledButton(Component parent, string label)
        {
            Button button = Child<Button>(parent, label);
            button.GetComponent<TextMeshProUGUI>().text = label;
            return button;
        }

        /// <summary>A marker image for each of the game's languages.</summary>
        static LanguageDialog LanguageDialogPrefab()
        {
            var dialog = Player.Prefab("LanguageDialog").AddComponent<LanguageDialog>();
            foreach (string code in new[] { "en", "fi" })
            {
                dialog.buttons.Add(new LanguageDialog.LanguageButton { code = code, image = Child<Image>(dialog, "Marker " + code) });
            }
            return dialog;
        }

        /// <summary>The rate, later and never buttons, answering 0, 1 and 2.</summary>
        static GameRateBoxDialog RateBoxPrefab()
        {
            var dialog = Player.Prefab("GameRateBoxDialog").AddComponent<GameRateBoxDialog>();
            dialog.buttons = new[] { LabelledButton(dialog, "RATE NOW"), LabelledButton(dialog, "LATER"), LabelledButton(dialog, "NEVER") };
            return dialog;
        }
    }
}
