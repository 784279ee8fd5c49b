/*
 * Decides when to prompt the player to rate the game and stores the player's answer in
 * PlayerPrefs. A single persistent instance counts sessions: one at its first Awake and one per
 * resume. On Start and on pause it asks GameRateSettings whether to show the box. ShowRateBox then
 * calls IsItRateTime, which checks the days since a stored date and the session count against the
 * settings. The dialog callback moves that stored date forward, so the chosen answer delays the
 * next prompt.
 */
using System;
using UnityEngine;

namespace GameRateLibrary
{
    public class GameRateBox : MonoBehaviour
    {
        public static GameRateBox Instance { get; private set; }


        void Awake()
        {
            // A second instance destroys itself, so sessions are counted only once.
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                Initialize();
            }
        }

        void Start()
        {
            if (GameRateSettings.OpenRateBox())
                ShowRateBox();
        }

        public void Initialize()
        {
            int sessions = PlayerPrefs.GetInt("GameRateBoxSessions");
            PlayerPrefs.SetInt("GameRateBoxSessions", sessions + 1);
        }

        void OnApplicationPause(bool paused)
        {
            // Returning from pause counts as a new session; going into pause is when the box may
            // be shown.
            if (!paused)
            {
                int sessions = PlayerPrefs.GetInt("GameRateBoxSessions");
                PlayerPrefs.SetInt("GameRateBoxSessions", sessions + 1);
            }
            else if (GameRateSettings.OpenRateBox())
                ShowRateBox();
        }

        public string GetGameVersion()
        {
            return Application.version;
        }


        public void ShowRateBox(bool forced = false)
        {
            Debug.Log("Unity Game Version: " + GetGameVersion());



            // No prompt is shown while another modal dialog is open, even when forced.
            if (!CyveTix.Game.UI.UIModalDialog.IsOpen)
            {
                if (IsItRateTime() || forced == true)
                {
                    OpenRateBox();
                }
            }
        }


        void OpenRateBox()
        {
            if (GameRateSettings.Settings != null)
            {
                Debug.Log("OpenRateBox");

                GameRateBoxDialog.Show((int buttonIndex) =>
                {
                    Debug.Log("GameRateBox selection: " + buttonIndex);
                    switch (buttonIndex)
                    {
                        // Choice 0 opens the rate link and moves the stored date a year ahead.
                        // IsItRateTime then stays false for at least a year plus HowManyDays,
                        // unless the game version changes.
                        case 0:
                            {
                                DateTime d = DateTime.Now + TimeSpan.FromDays(365);
                                Debug.Log("Set Date: " + d.ToString());

                                PlayerPrefs.SetString("GameRateBoxDate", d.ToString("yyyy-MM-dd"));

                                OpenRateLink();
                                break;
                            }
                        case -1:
                        case 1:
                            {
                                // Sets the date HowOftenDays minus HowManyDays ahead. With
                                // HowOftenDays 7 and HowManyDays 3, the date lands 4 days out, and
                                // the check passes again 7 days from now.
                                DateTime d = DateTime.Now + TimeSpan.FromDays(GameRateSettings.Settings.HowOftenDays - GameRateSettings.Settings.HowManyDays);
                                PlayerPrefs.SetString("GameRateBoxDate", d.ToString("yyyy-MM-dd"));
                                break;
                            }
                        case 2:
                            {
                                DateTime d = DateTime.Now + TimeSpan.FromDays(365);
                                PlayerPrefs.SetString("GameRateBoxDate", d.ToString("yyyy-MM-dd"));

                                break;
                            }
                    }
                });
            }
        }

        public bool IsItRateTime()
        {
            if (PlayerPrefs.HasKey("GameRateBoxVersion"))
            {
                string v = PlayerPrefs.GetString("GameRateBoxVersion");
                // A new game version resets the schedule by dropping the stored date, which the
                // code below then recreates as today.
                if (v != GetGameVersion())
                {
                    PlayerPrefs.SetString("GameRateBoxVersion", GetGameVersion());
                    if (PlayerPrefs.HasKey("GameRateBoxDate"))
                    {
                        PlayerPrefs.DeleteKey("GameRateBoxDate");
                    }
                }
            }
            else
            {
                PlayerPrefs.SetString("GameRateBoxVersion", GetGameVersion());
            }

            DateTime dateNow = DateTime.Now;
            DateTime date = dateNow;
            if (PlayerPrefs.HasKey("GameRateBoxDate"))
            {
                string dateString = PlayerPrefs.GetString("GameRateBoxDate");

                DateTime d;
                if (DateTime.TryParse(dateString, out d))
                {
                    date = d;
                }
            }
            else
            {
                // With no stored date, today is stored, so the elapsed time comes out as zero on
                // this check.
                PlayerPrefs.SetString("GameRateBoxDate", dateNow.ToString("yyyy-MM-dd"));
            }

            // After a dialog answer the stored date can lie in the future, which keeps this value
            // negative until that date passes.
            TimeSpan time = dateNow - date;
            Debug.Log("Time: " + time.ToString());

            int sessions = PlayerPrefs.GetInt("GameRateBoxSessions");        
            // Both thresholds must be met; a pass also resets the date to today, so the next
            // prompt is measured from now.
            if (time.TotalDays >= GameRateSettings.Settings.HowManyDays && sessions >= GameRateSettings.Settings.HowManySessions)
            {
                PlayerPrefs.SetString("GameRateBoxDate", dateNow.ToString("yyyy-MM-dd"));
                return true;
            }
            return false;
        }

        public static void OpenRateLink()
        {
            if (GameRateSettings.Settings != null)
            {
                GameRateSettings.Settings.OpenRateLink();
            }
        }
    }
}
