// Stand-in for the Pollfish survey SDK: once initialised it receives one survey (SurveyPrice, a
// playful one) and tells the event object by message, as the SDK does. ShowPollfish opens the
// survey on screen ("Pollfish survey"): PollfishSurvey.Complete answers it, ShouldQuit closes it.
using UnityEngine;

public static class Pollfish
{
    /// <summary>The price of the surveys the panel offers.</summary>
    public static int SurveyPrice { get; set; } = 40;

    static string eventObject;
    static bool present;
    static GameObject panel;

    internal static void Send(string message, string data = null)
    {
        GameObject target = GameObject.Find(eventObject);
        if (target != null) target.SendMessage(message, data);
    }

    public static void SetEventObjectPollfish(string objectName) { eventObject = objectName; }

    public static void PollfishInitFunction(int position, int padding, string apiKey, bool indirectMode, bool releaseMode)
    {
        present = true;
        Send("surveyReceived", "true," + SurveyPrice);
    }

    public static bool IsPollfishPresent() { return present; }

    public static void ShowPollfish()
    {
        if (!present || panel != null) return;
        panel = new GameObject("Pollfish survey", typeof(PollfishSurvey));
        Object.DontDestroyOnLoad(panel);
        Send("surveyOpened");
    }

    public static void HidePollfish() { }

    public static void ShouldQuit()
    {
        if (panel == null) return;
        Object.Destroy(panel);
        panel = null;
        Send("surveyClosed");
    }

    internal static void Completed()
    {
        present = false;
        Send("surveyCompleted", "true," + SurveyPrice);
        ShouldQuit();
    }
}

/// <summary>The open survey: the player answers it all.</summary>
public class PollfishSurvey : MonoBehaviour
{
    public void Complete() { Pollfish.Completed(); }
}
