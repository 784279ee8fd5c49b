using System.Collections.Generic;
using CyveTix.Game.UI;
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
            canvas.elements = new List<UIModalDialog> { LanguageDialogPrefab(), RateBoxPrefab() };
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
