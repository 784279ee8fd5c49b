/*
 * Checks features around the word board: the daily fortune wheel, surveys, screenshot sharing,
 * canvas scaling, bird sounds and the challenge calendar. Each test boots through Play.BootToMain
 * and then moves time forward with "wait" commands, because most of these features start on timers
 * after the main scene loads. Rebooting on the data folder returned by the first boot shows what
 * each feature keeps across runs. The game's statics start anew between the boots.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EldeTo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ExtrasTests
    {
        [Fact]
        public void FortuneWheelOpensOnTheDaysFirstStartAndPaysItsPrize()
        {
            // fortune: true stops Play.Boot from marking today's wheel as already shown, so the
            // wheel opens about a second after the main scene.
            string data = Play.BootToMain(fortune: true);
            Assert.Contains("WheelDialog(Clone)", Play.Run("wait 1.1", "show"));
            // Seeding Unity's random generator makes the spin repeatable, so the arrow must stop
            // on the coins prize. Ten seconds lets the spin finish.
            UnityEngine.Random.InitState(1);
            Play.Run("press Wheel.PlayButton", "wait 10");
            Wheel wheel = UnityEngine.Object.FindObjectOfType<Wheel>();
            Assert.Equal(wheel.prizePoints[wheel.coinsIndex].position, wheel.arrowTransform.position);
            // The second press collects the prize. After 2.1 seconds the dialog must be gone and
            // the balance must read 50.
            Play.Run("press Wheel.PlayButton", "wait 2.1");
            Assert.DoesNotContain("WheelDialog(Clone)", Play.Run("show"));
            Assert.Equal(50, PlayerManager.Instance.Coins);
            // A reboot on the same folder the same day must not open the wheel again, even with
            // fortune: true, because today's spin is remembered in that folder.
            Play.BootToMain(data, fortune: true);
            Assert.DoesNotContain("WheelDialog(Clone)", Play.Run("show"));
        }

        [Fact]
        public void SurveyOpensOverTheBannerPaysByPriceAndBackClosesIt()
        {
            Play.BootToMain();
            Play.Run("wait 1.1");
            // On a fresh boot a survey is ready about a second after the main scene.
            Assert.True(PollfishManager.IsSurveyAvailable);
            Play.Run("press PollfishManager.Show");
            string shown = Play.Run("show");
            // While the survey shows, the banner is hidden. Completing the survey pays 150 coins
            // and brings the banner back.
            Assert.Contains("Pollfish survey", shown);
            Assert.DoesNotContain("AdMob banner", shown);
            Play.Run("press PollfishSurvey.Complete", "wait 0.1");
            Assert.Equal(150, PlayerManager.Instance.Coins);
            shown = Play.Run("show");
            Assert.DoesNotContain("Pollfish survey", shown);
            Assert.Contains("AdMob banner", shown);
            // Initializing the survey library again makes a new survey ready, so the next Show can
            // be dismissed with back alone.
            Pollfish.PollfishInitFunction(4, 0, "key", false, true);
            Play.Run("press PollfishManager.Show", "back", "wait 0.1");
            Assert.DoesNotContain("Pollfish survey", Play.Run("show"));
        }

        [Fact]
        public void SurveysStayOffWhenTheRemoteSettingIsOff()
        {
            string data = Play.BootToMain();
            // The remote settings file is written into the data folder before the restart, so the
            // next boot reads surveys as off and Show opens nothing.
            File.WriteAllText(Path.Combine(data, "RemoteSettings.json"), "{ \"Pollfish\": false }");
            Play.BootToMain(data);
            Play.Run("press PollfishManager.Show");
            Assert.False(PollfishManager.IsSurveyAvailable);
            Assert.DoesNotContain("Pollfish survey", Play.Run("show"));
        }

        [Fact]
        public void ScreenshotIsSharedWithItsMessageSubjectAndLink()
        {
            string data = Play.BootToMain();
            // 1.6 seconds covers both the capture and the share. The file lands in the data
            // folder, and its texture is as wide as the screen.
            Play.Run("press ShareImage.TakeScreenshot", "wait 1.6");
            Assert.True(File.Exists(Path.Combine(data, "screenshotmygame.png")));
            Assert.Equal(Screen.width, ShareImage.Instance.Sprite.texture.width);
            // The shared text joins the subject, the message, the store link and the file path
            // with its image type, separated by bars.
            Assert.Equal("Share: Word game | I am playing this word game, come and play too! | https://play.google.com/store/apps/details?id=com.wordgame.standin | "
                + Path.Combine(data, "screenshotmygame.png") + " (image/png)", NativeShare.LastShared);
            // The screenshot is replaced with a four-byte file. GetPhoto, run on a worker task,
            // must return within five seconds and leave the earlier sprite in place.
            File.WriteAllBytes(Path.Combine(data, "screenshotmygame.png"), new byte[] { 137, 80, 78, 71 });
            Sprite shared = ShareImage.Instance.Sprite;
            Assert.True(Task.Run(() => Play.Run("press ShareImage.GetPhoto")).Wait(5000));
            Assert.Same(shared, ShareImage.Instance.Sprite);
        }

        [Fact]
        public void CanvasFitsTheScreensAspect()
        {
            Play.BootToMain();
            // The scaler's reference resolution must be 1080 by 1920, portrait.
            Assert.Equal(new Vector2(1080, 1920), UnityEngine.Object.FindObjectOfType<CanvasScaler>().referenceResolution);
        }

        [Fact]
        public void BirdsSingUnlessNatureSoundIsOff()
        {
            string data = Play.BootToMain();
            // Within 11 seconds the bird player must have played at least one clip whose name
            // starts with "bird".
            Play.Run("wait 11");
            AudioSource birds = GameObject.Find("BirdSounds").GetComponent<AudioSource>();
            Assert.NotEmpty(birds.played);
            Assert.StartsWith("bird", birds.played[0].name);
            // NatureSound set to 1 before the reboot on the same folder must keep the birds silent
            // for the whole next run.
            PlayerPrefs.SetInt("NatureSound", 1);
            Play.BootToMain(data);
            Play.Run("wait 11");
            Assert.Empty(GameObject.Find("BirdSounds").GetComponent<AudioSource>().played);
        }

        [Fact]
        public void ChallengeCalendarKeepsCompletionsAndAttemptsAcrossRestarts()
        {
            string data = Play.BootToMain();
            Play.Run("wait 1.1");
            ChallengeManager calendar = ChallengeManager.Instance;
            // Dec 1 is completed and then undone, which leaves Dec 13 and Jan 5 completed. Dec 13
            // gets 3 attempts and 2 free attempts, and one free attempt is used. After the restart
            // the test expects 4 attempts (3 plus the used free one) and 1 free attempt left.
            calendar.Setup(2026, 2);
            calendar.Complete(new DateTime(2026, 12, 1));
            calendar.Complete(new DateTime(2026, 12, 13));
            calendar.Complete(new DateTime(2027, 1, 5));
            calendar.InComplete(new DateTime(2026, 12, 1));
            calendar.AddAttemptCount(new DateTime(2026, 12, 13), 3);
            calendar.SetFreeAttempts(new DateTime(2026, 12, 13), 2);
            calendar.UseFreeAttempts(new DateTime(2026, 12, 13));
            calendar.Save();
            // Saving explicitly and pausing before the reboot means the checks after the restart
            // can only see what was stored.
            Play.Run("pause");
            Play.BootToMain(data);
            Play.Run("wait 1.1");
            calendar = ChallengeManager.Instance;
            calendar.Setup(2026, 2);
            Assert.True(calendar.HasCompleted(new DateTime(2026, 12, 13)));
            Assert.False(calendar.HasCompleted(new DateTime(2026, 12, 1)));
            Assert.Equal(1, calendar.GetCompletedChallengesOnMonth(12, 2026));
            Assert.Equal(1, calendar.GetCompletedChallengesOnMonth(1, 2027));
            Assert.Equal(4, calendar.GetAttemptCount(new DateTime(2026, 12, 13)));
            Assert.Equal(1, calendar.GetFreeAttempts(new DateTime(2026, 12, 13)));
            // A second Setup with another argument must still keep December's attempts and
            // January's completion.
            calendar.Setup(2026, 3);
            Assert.Equal(4, calendar.GetAttemptCount(new DateTime(2026, 12, 13)));
            Assert.True(calendar.HasCompleted(new DateTime(2027, 1, 5)));
        }
    }
}
