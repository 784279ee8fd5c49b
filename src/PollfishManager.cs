/*
 * Wraps the Pollfish survey SDK in one instance that survives scene loads, while its static
 * members fall back to false or 0 when no instance exists. Init starts the SDK hidden, and only
 * when the remote "Pollfish" setting is true. The plugin then calls the public lowercase methods
 * by name on this object: received and completed surveys report a flag and a price as
 * comma-separated text, and completion converts the price into coins through Reward. Opening and
 * closing a survey toggles opened, which blocks Show, enables Escape handling and hides and then
 * restores the ad banner.
 */
using UnityEngine;

public class PollfishManager : MonoBehaviour
{
    public static PollfishManager Instance { get; private set; }

    bool opened = false;
    bool surveyPlayfull;
    int surveyPrice;
    bool events;
    bool initialized = false;
    bool bannerVisible;

    /// <summary>
    /// A missing key counts as disabled, so the SDK stays off until remote settings supply the
    /// value.
    /// </summary>
    bool IsEnabled()
    {
        bool b = RemoteSettings.HasKey("Pollfish") ? RemoteSettings.GetBool("Pollfish") : false;
        Debug.Log("PollfishManager.IsEnabled() - " + b.ToString());
        return b;
    }

    /// <summary>
    /// The events flag makes the registration happen only once, even when Init runs again after a
    /// resume.
    /// </summary>
    void EnableEvents()
    {
        if (!events)
        {
            Pollfish.SetEventObjectPollfish(gameObject.name);
            events = true;
        }
    }

    /// <summary>
    /// Instance is first set here, so the static accessors return their defaults before the first
    /// Start runs; a later duplicate destroys itself.
    /// </summary>
    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            Init();
            DontDestroyOnLoad(gameObject);
        }
        else
            DestroyImmediate(gameObject);
    }

    void Init()
    {
        if (!initialized && IsEnabled())
        {
            Debug.Log("PollfishManager.Init()");

            string key = "YOUR_POLLFISH_API_KEY";

            // Sets object name so Pollfish can notify when can send reward
            EnableEvents();
            bool indirectMode = false;
            // Initializes Pollfish SDK
            Pollfish.PollfishInitFunction(4, 0, key, indirectMode, true);
            Pollfish.HidePollfish();
            initialized = true;
        }
    }

    /// <summary>
    /// On resume, clearing initialized lets Init run its checks again, so a remote setting that has
    /// since turned off leaves the SDK uninitialized and IsSurveyAvailable false.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        Debug.Log("PollfishManager.OnApplicationPause()");

        if (initialized && !paused)
        {
            initialized = false;
            Init();
        }
    }

    void _Show()
    {
        if (!opened && IsSurveyAvailable)
            Pollfish.ShowPollfish();
    }

    void _Hide()
    {
        Pollfish.HidePollfish();
    }

    void Close()
    {
        Pollfish.ShouldQuit();
    }

    /// <summary>
    /// Escape asks the SDK to quit only while a survey is open; surveyClosed then clears opened.
    /// </summary>
    void Update()
    {
        if (opened && Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    bool _IsSurveyAvailable()
    {
        if (initialized)
            return Pollfish.IsPollfishPresent();
        else
            return false;
    }

    public static bool IsPlayfull
    {
        get
        {
            return Instance != null ? Instance.surveyPlayfull : false;
        }
    }

    public static int Price
    {
        get
        {
            return Instance != null ? Instance.surveyPrice : 0;
        }
    }

    /// <summary>
    /// The checks run in order, so each bracket starts above the previous bound: a price of 0 gives
    /// 0, 29 gives 120, 30 to 50 gives 150, 51 to 100 gives 200 and 101 gives 250; for example, 45
    /// pays 150.
    /// </summary>
    public static int Reward
    {
        get
        {
            if (Price == 0) return 0;
            if (Price < 30) return 120;
            if (Price <= 50) return 150;
            if (Price <= 100) return 200;
            return 250;
        }
    }

    public static bool IsSurveyAvailable
    {
        get
        {
            return Instance != null ? Instance._IsSurveyAvailable() : false;
        }
    }

    public static void Show()
    {
        if (Instance != null)
            Instance._Show();
    }

    public static void Hide()
    {
        if (Instance != null)
            Instance._Hide();
    }

    public void userNotEligible()
    {
        Debug.Log("PollfishManager.userNotEligible()");
    }

    //called by plugin
    public void surveyReceived(string data)  //this function gets called when there is a survey available, gets you the play time and points gift of the survey
    {
        Debug.Log("PollfishManager.surverReceived()");
        // The first token is read as the flag and the second as the price; text with fewer than
        // two tokens keeps the previous values.
        var tokens = data.Split(',');
        if (tokens.Length >= 2)
        {
            surveyPlayfull = bool.Parse(tokens[0]);
            surveyPrice = int.Parse(tokens[1]);
        }
    }

    //called by plugin
    public void surveyOpened()
    {
        Debug.Log("PollfishManager.surveyOpened()");
        opened = true;
        // Stores whether the banner was showing, so that surveyClosed restores it only in that
        // case.
        bannerVisible = GameSettings.BannerVisible();
        GameSettings.HideBanner();
    }

    //called by plugin
    public void surveyNotAvailable()
    {
        Debug.Log("PollfishManager.surveyNotAvailable()");
    }

    //called by plugin
    public void surveyCompleted(string data)  //this function gets called when a survey gets actually completed
    {
        Debug.Log("PollfishManager.surveyCompleted()");
        var tokens = data.Split(',');
        if (tokens.Length >= 2)
        {
            surveyPlayfull = bool.Parse(tokens[0]);
            surveyPrice = int.Parse(tokens[1]);
            // Reward uses the price parsed just above, so "true,60" credits 200 coins; text with
            // fewer than two tokens credits nothing.
            PlayerManager.Instance.Coins += Reward;
        }
    }

    //called by plugin
    public void surveyClosed()  //this function gets called whenever a survey gets closed
    {
        Debug.Log("PollfishManager.surveyClosed()");
        opened = false;
        if (bannerVisible)
            GameSettings.ShowBanner();
    }
}
