namespace WordPiratesGame
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using CyveTix.Game.UI;
    using CyveTix.Game.Utility;
    using EldeTo.Economy;
    using EldeTo.Gamer;
    using EldeTo.Login;
    using I2.Loc;
    using UnityEngine;

    /// <summary>
    /// Runs the game: the main dialog, the levels of the current language's level file, the words
    /// found, a sea star for each word found, the first level's hint and the end of the game.
    /// SolvedLevels counts the levels solved; the level played is that count in the file's order,
    /// starting over after the last one.
    /// </summary>
    public class WordSnackGameManager : MonoBehaviour
    {
        public static WordSnackGameManager Instance { get; private set; }

        public WordWheel wheel;
        public Transform board;
        public SnackWord wordPrefab;
        public CoinReward seaStarPrefab;
        public WordInfoPanel infoPanel;

        private JSON[] levels;
        private int level;
        private readonly List<SnackWord> words = new List<SnackWord>();
        private readonly List<string> found = new List<string>();
        private readonly List<CoinReward> seaStars = new List<CoinReward>();
        private SnackWord lastFound;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The banner shows, the main dialog opens, and over it once a day the fortune wheel.
        /// </summary>
        private void Start()
        {
            GameSettings.ShowBanner();
            ShowMainDialog();
            if (GameSettings.HasDailyFortune())
            {
                GameSettings.ShowDailyFortune();
                WheelDialog.Show(null);
            }
        }

        /// <summary>
        /// The back key on the board asks whether to leave the game.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !UIModalDialog.IsOpen)
            {
                GameSettings.ShowGameExit();
            }
        }

        private void ShowMainDialog()
        {
            WordMainDialog.Show(response =>
            {
                if (response == 0)
                    StartCoroutine(PlayWhenLoggedIn());
                else if (response == 1)
                    StartCoroutine(Login());
                else
                {
                    // Back asks whether to leave, over the main dialog.
                    ShowMainDialog();
                    GameSettings.ShowGameExit();
                }
            });
        }

        /// <summary>
        /// The saved level starts once the player is logged in with its progress loaded.
        /// </summary>
        private IEnumerator PlayWhenLoggedIn()
        {
            while (!PlayerManager.Instance.IsLoggedIn)
            {
                yield return null;
            }
            PlayLevel();
        }

        /// <summary>
        /// The gamer service counts play time only while a level is played in the foreground.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (found.Count < words.Count)
            {
                if (pause)
                    GamerService.StopGame();
                else
                    GamerService.PlayGame();
            }
        }

        /// <summary>
        /// The main dialog shows again once the login panel has closed.
        /// </summary>
        private IEnumerator Login()
        {
            PlayerManager.Instance.LoginRemote();
            while (PFLoginPanel.Instance != null)
            {
                yield return null;
            }
            ShowMainDialog();
        }

        private void PlayLevel()
        {
            levels = new JSON(Resources.Load<TextAsset>("Word_Levels_f_" + LocalizationManager.CurrentLanguage).text).ToArray<JSON>("levels");
            level = PlayerManager.Instance.SolvedLevels % levels.Length;
            string[] levelWords = levels[level].ToArray<string>("words");

            foreach (SnackWord word in words)
            {
                Destroy(word.gameObject);
            }
            words.Clear();
            found.Clear();
            foreach (string levelWord in levelWords.OrderBy(w => w.Length))
            {
                SnackWord word = Instantiate(wordPrefab, board);
                word.CreateWord(levelWord);
                word.transform.localPosition = new Vector3(0, -100 * words.Count, 0);
                words.Add(word);
            }

            // The wheel holds the letters of the first longest word, which spell every other word.
            int longest = levelWords.Max(w => w.Length);
            wheel.Clear();
            wheel.Create(levelWords.First(w => w.Length == longest));
            GamerService.PlayGame();
        }

        public void CheckWord(string word)
        {
            lastFound = null;
            SnackWord snackWord = words.Find(w => w.word == word);
            if (snackWord == null)
            {
                return;
            }
            if (found.Contains(word))
            {
                infoPanel.Show(ScriptLocalization.Already_found);
                return;
            }

            found.Add(word);
            lastFound = snackWord;
            snackWord.ShowText();
            global::TextEffect pop = Instantiate(global::TextEffect.Instance, snackWord.transform.position, Quaternion.identity, board);
            pop.word.text = word;
            pop.Setup(wheel.transform.position);
            if (HelpLine.Instance != null)
            {
                HelpLine.Instance.gameObject.SetActive(false);
            }

            if (found.Count == words.Count)
            {
                PlayerManager.Instance.SolvedLevels++;
                EconomyService.Save();
                GamerService.ReportScore("levels", PlayerManager.Instance.SolvedLevels);
                GamerService.StopGame();
                wheel.Hide();
                StartCoroutine(EndLevel());
            }
        }

        /// <summary>
        /// A sea star beside the word just found; a tap on it gives a coin.
        /// </summary>
        public void CreateSeaStars()
        {
            if (lastFound != null)
            {
                CoinReward seaStar = Instantiate(seaStarPrefab, board);
                seaStar.transform.localPosition = lastFound.transform.localPosition + new Vector3(300, 0, 0);
                seaStars.Add(seaStar);
                lastFound = null;
            }
        }

        /// <summary>
        /// On the first level the hint traces a word not found yet.
        /// </summary>
        public void ShowHelp()
        {
            SnackWord unfound = words.Find(w => !found.Contains(w.word));
            if (level == 0 && found.Count == 0 && unfound != null && HelpLine.Instance != null)
            {
                HelpLine.Instance.Init(wheel.GetWordLetterPositions(unfound.word));
            }
        }

        private IEnumerator EndLevel()
        {
            yield return new WaitForSeconds(1.5f);
            foreach (CoinReward seaStar in seaStars)
            {
                if (seaStar != null)
                {
                    seaStar.Hide();
                }
            }
            seaStars.Clear();
            GameSettings.ShowInterstitial();

            if (level == levels.Length - 1)
            {
                WordGameEnded.Show(response =>
                {
                    if (response == 1)
                    {
                        GameUtility.ShowEndGame();
                    }
                    PlayLevel();
                });
            }
            else
            {
                PlayLevel();
            }
        }
    }
}
