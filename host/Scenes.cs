/*
 * Builds the game's scenes in code. Boot registers a builder for the launch scene and one for the
 * main scene, starts the player on the data folder and loads the launch scene. The main builder
 * creates the managers, the ad mediators, the canvas with the game board and its four modal
 * dialogs, and the service objects. Several objects are created inactive and have their components
 * added and fields filled before they are switched on. In Unity, the Awake and OnEnable of an
 * inactive object's components wait until it is activated, so those components find their values
 * already set.
 */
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
using UnityEngine.UI.Extensions;
using WordPiratesGame;
using AdMediator;

namespace Host
{
    /// <summary>
    /// The scenes' objects, since scene files are not written: one builder per scene the code names.
    /// A builder creates the objects and sets only the values that no code sets.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The scene that Boot registers with BuildLaunch and loads first.
        /// </summary>
        public const string First = "launch";

        /// <summary>The PlayFab server stand-in's folder (--server DIR); empty: inside the data folder.</summary>
        public static string ServerFolder = "";

        /// <summary>Starts the player on a data folder and loads the first scene.</summary>
        public static void Boot(string dataFolder)
        {
            // Both builders are registered before the first LoadScene, so the player can find
            // either scene by name when it is asked to load it.
            Player.RegisterScene(First, BuildLaunch);
            Player.RegisterScene("mainScene", BuildMain);
            // The player is started on the data folder before any scene is loaded.
            Player.Start(dataFolder);
            Player.LoadScene(First);
            Player.Flush();
        }

        static void BuildLaunch()
        {
            // The launch scene is a single object holding a CanvasGroup and the launchMenu
            // component.
            new GameObject("Launch", typeof(CanvasGroup), typeof(launchMenu));
        }

        static void BuildMain()
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("GameSettings", typeof(GameSettings));
            new GameObject("GameAdListener", typeof(GameAdListener));
            new GameObject("Main Camera", typeof(Camera), typeof(PostProcessShader));
            new GameObject("PollfishManager", typeof(PollfishManager));
            // BirdSounds stays inactive until its two clips are assigned, so the component only
            // becomes active once sounds is set.
            var birds = new GameObject("BirdSounds");
            birds.SetActive(false);
            birds.AddComponent<BirdSounds>().sounds = new[] { Resources.Load<AudioClip>("Sounds/bird1"), Resources.Load<AudioClip>("Sounds/bird2") };
            birds.SetActive(true);
            ShareImage share = new GameObject("ShareImage").AddComponent<ShareImage>();
            share.messageSubject = "Word game";
            share.messageBody = "I am playing this word game, come and play too!";
            // The store link is built from Application.identifier, so it follows whatever
            // identifier the player reports.
            share.messageUrl = "https://play.google.com/store/apps/details?id=" + Application.identifier;
            var ads = new GameObject("AdMediators", typeof(MediatorSelector));
            // Mediator.Init sorts the mediators it finds by ascending Priority. When both are
            // found and supported, GoogleAdMediator (0) is therefore asked before HouseAdMediator
            // (1), and Mediator.Show uses the first one that has the ad loaded.
            ads.AddComponent<GoogleAdMediator>().priority = 0;
            ads.AddComponent<HouseAdMediator>().priority = 1;
            new GameObject("GameRateBox", typeof(GameRateBox));
            var canvasObject = new GameObject("Canvas");
            // The canvas stays inactive until UIElementList, CanvasChanger and its CanvasScaler
            // are added and the two portrait resolutions (1080x1920 and 1080x2340) are set.
            canvasObject.SetActive(false);
            UIElementList canvas = canvasObject.AddComponent<UIElementList>();
            CanvasChanger changer = canvasObject.AddComponent<CanvasChanger>();
            changer.canvasScaler = canvasObject.AddComponent<CanvasScaler>();
            changer.resolutions = new[] { new Vector2(1080, 1920), new Vector2(1080, 2340) };
            canvasObject.SetActive(true);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            canvas.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            // The board is built after the canvas is active, so its children are added to an
            // active parent.
            BuildBoard(canvas);
            // The four dialogs, each built by the helpers below, become the canvas's list of modal
            // elements in this order.
            canvas.elements = new List<UIModalDialog> { LanguageDialogPrefab(), RateBoxPrefab(), WheelDialogPrefab(), ShopPrefab() };
            var services = new GameObject("ServiceManager");
            // The service manager is filled while inactive, so every service component and the
            // fields set here are in place before any of them is enabled.
            services.SetActive(false);
            services.AddComponent<ServiceManager>();
            // The promotions are read from Promotions.json in the Resources folder, through a file
            // URL.
            services.AddComponent<LocalUserService>().PromotionUrl = "file://" + System.IO.Path.Combine(Resources.Folder, "Promotions.json");
            services.AddComponent<SocialGameService>();
            services.AddComponent<LocalGamerService>();
            services.AddComponent<LocalAutoService>();
            services.AddComponent<TwitterService>();
            services.AddComponent<FacebookService>();
            // The PlayFab service is given the folder passed with --server, or the empty default.
            services.AddComponent<PlayFabService>().ServerFolder = ServerFolder;
            services.AddComponent<UnityIAPService>();
            services.AddComponent<LoginController>();
            services.SetActive(true);
        }

        /// <summary>The shop: a row for the ad remover and each bag of coins.</summary>
        static WordPurchaseDialog ShopPrefab()
        {
            var dialog = Player.Prefab("WordPurchaseDialog").AddComponent<WordPurchaseDialog>();
            // Each shop row is a child named after its item id and carries that same id, so
            // "Coins3" is both the row's object name and its ItemId.
            foreach (string item in new[] { "adremover", "Coins1", "Coins2", "Coins3", "Coins4", "Coins5" })
            {
                Child<WordPuchaseItem>(dialog, item).ItemId = item;
            }
            return dialog;
        }

        /// <summary>The fortune wheel: eight prize points round the wheel with their coins, the arrow
        /// at the top with its animation.</summary>
        static WheelDialog WheelDialogPrefab()
        {
            var dialog = Player.Prefab("WheelDialog").AddComponent<WheelDialog>();
            var wheel = Child<Wheel>(dialog, "Wheel");
            wheel.coinsPrices = new[] { 25, 50, 75, 100, 150, 200, 300, 500 };
            // There is one prize point per price, so the prices and the points share an index.
            wheel.prizePoints = new Transform[wheel.coinsPrices.Length];
            for (int i = 0; i < wheel.prizePoints.Length; i++)
            {
                wheel.prizePoints[i] = Child<RectTransform>(wheel, "Prize " + wheel.coinsPrices[i]);
                // Each point is turned 45 degrees further clockwise and placed 300 units out along
                // its own up direction. i=0 (25 coins) is at (0, 300); i=2 (75 coins) is turned
                // -90 degrees and lands at (300, 0), on the right.
                wheel.prizePoints[i].localEulerAngles = new Vector3(0, 0, -45 * i);
                wheel.prizePoints[i].localPosition = wheel.prizePoints[i].localRotation * new Vector3(0, 300, 0);
            }
            wheel.arrowAnimator = Child<Animator>(wheel, "Arrow");
            // Its "Arrow" animation: round the wheel's centre over the prize points, half a turn a second at speed 1.
            wheel.arrowAnimator.clips.Add(new AnimationClip { name = "Arrow", sample = (arrow, time) =>
            {
                // The arrow's angle is -180 times the time, and it is placed 320 units out along
                // its own up direction. Time 0 puts it at (0, 320), time 0.5 at (320, 0) and time
                // 1 at (0, -320).
                arrow.localEulerAngles = new Vector3(0, 0, -180 * time);
                arrow.localPosition = arrow.localRotation * new Vector3(0, 320, 0);
            } });
            wheel.arrowTransform = wheel.arrowAnimator.transform;
            // Before the animation samples anything, the arrow sits just right of the top, at (20,
            // 320).
            wheel.arrowTransform.localPosition = new Vector3(20, 320, 0);
            return dialog;
        }
        /// <summary>The game board on the canvas: the words above, the letter wheel below with its drag
        /// line, the word being spelled, the hint finger, the info panel and the game manager.</summary>
        static void BuildBoard(Component canvas)
        {
            // The word board sits 600 units above the canvas centre, and the letter wheel 500
            // units below it.
            Transform board = Child<RectTransform>(canvas, "Board");
            board.localPosition = new Vector3(0, 600, 0);
            WordWheel wheel = Child<WordWheel>(canvas, "WordWheel");
            wheel.transform.localPosition = new Vector3(0, -500, 0);
            // The wheel's letter prefab is shrunk to 0.3 and moves up and down at speed 5.
            wheel.letterPrefab = Player.Prefab("BigLetter").AddComponent<BigLetter>();
            wheel.letterPrefab.size = 0.3f;
            wheel.letterPrefab.upSpeed = wheel.letterPrefab.downSpeed = 5;
            var line = new GameObject("TouchLine");
            // The touch line stays inactive until its line renderer, the circle list and the
            // TouchLine link to that list are all in place.
            line.SetActive(false);
            line.transform.SetParent(canvas.transform, false);
            line.AddComponent<UILineRenderer>();
            CircleList circles = Child<CircleList>(canvas, "Circles");
            // Eight circles are created. With raycastTarget off, Unity's UI raycasts pass through
            // them, so they never catch the touches meant for the letters.
            circles.circles = new GameObject[8];
            for (int i = 0; i < circles.circles.Length; i++)
            {
                Image circle = Child<Image>(circles, "Circle " + i);
                circle.raycastTarget = false;
                circles.circles[i] = circle.gameObject;
            }
            // ClearPoints is called only after the array holds all eight circles.
            circles.ClearPoints();
            line.AddComponent<TouchLine>().circleList = circles;
            line.SetActive(true);
            // TouchLineCopy is added to its own child that already has a UILineRenderer, next to
            // the touch line.
            Child<UILineRenderer>(canvas, "TouchLineCopy").gameObject.AddComponent<TouchLineCopy>();
            Child<TextMeshProUGUI>(canvas, "WordWriter").gameObject.AddComponent<WordWriter>();
            Child<HelpLine>(canvas, "HelpLine");
            var game = Child<WordSnackGameManager>(canvas, "WordSnackGameManager");
            game.wheel = wheel;
            game.board = board;
            // The game manager is handed the wheel and board built above, and the word, letter and
            // coin-reward prefabs it instantiates.
            game.wordPrefab = Player.Prefab("SnackWord").AddComponent<SnackWord>();
            game.wordPrefab.letterPrefab = Player.Prefab("SnackLetter").AddComponent<SnackLetter>();
            game.seaStarPrefab = Player.Prefab("SeaStar").AddComponent<CoinReward>();
            Child<RectTransform>(game.seaStarPrefab, "CoinSparkle");
            game.infoPanel = Child<WordInfoPanel>(canvas, "WordInfoPanel");
            // The info panel's curve is linear, running from 0 at time 0 to 1 at time 1.
            game.infoPanel.animate = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        }

        /// <summary>
        /// Creates a named child of parent and returns the new component T on it. Passing false to
        /// SetParent keeps the child's local position, rotation and scale at their defaults instead
        /// of keeping its world position.
        /// </summary>
        static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        /// <summary>
        /// The label serves both as the button's object name and as the text of the TextMeshProUGUI
        /// on that same object.
        /// </summary>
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
            // There is one marker per language code, named "Marker en" and "Marker fi".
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
            // The order of the array is the answer index, so LATER is button 1.
            dialog.buttons = new[] { LabelledButton(dialog, "RATE NOW"), LabelledButton(dialog, "LATER"), LabelledButton(dialog, "NEVER") };
            return dialog;
        }
    }
}
