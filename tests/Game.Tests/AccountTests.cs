using System.IO;
using EldeTo;
using EldeTo.Cloud;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        static PlayerManager Player { get { return PlayerManager.Instance; } }

        /// <summary>
        /// Registers from the login panel; the email follows the name, so each name has its own.
        /// </summary>
        static void Register(string name, string password)
        {
            Play.Run("press PlayerManager.LoginRemote", "type PFLoginPanel.username " + name, "type PFLoginPanel.password " + password,
                "type PFLoginPanel.email " + name + "@example.org", "press PFLoginPanel.Register");
        }

        [Fact]
        public void LocalPlayerKeepsCoinsAndLevelsAcrossRestarts()
        {
            // Booting again with the returned data folder stands for a restart on the same device.
            string data = Play.BootToMain();
            Play.Run("wait 1.1");
            Assert.Equal("LocalUserService", Player.Profile.ServiceName);
            Assert.Equal(Player.Profile.UserId, Inventory.CurrentId);
            Player.Coins += 40;
            Player.SolvedLevels = 3;
            // Only values written before this reboot can be read back after it.
            Play.Run("pause");
            Play.BootToMain(data);
            Play.Run("wait 1.1");
            Assert.Equal(40, Player.Coins);
            Assert.Equal(3, Player.SolvedLevels);
        }

        [Fact]
        public void RegisteringFromTheMainDialogMakesTheAccountThePlayerAndLogoutReturnsToLocal()
        {
            string data = Play.BootToMain();
            Play.Run("wait 1.1", "press WordMainDialog.Login", "type PFLoginPanel.username alice", "type PFLoginPanel.password secret1",
                "type PFLoginPanel.email alice@example.org", "press PFLoginPanel.Register", "wait 0.1");
            Assert.Equal("PlayFabService", Player.Profile.ServiceName);
            string shown = Play.Run("show");
            Assert.DoesNotContain("PFLoginPanel(Clone)", shown);
            // The login button now offers logout, and pressing it again logs out and forgets the
            // last user.
            Assert.Contains("loginText (540, 960) \"" + I2.Loc.ScriptLocalization.Logout + "\"", shown);
            Play.Run("press WordMainDialog.Login");
            Assert.False(UserProfile.HasLastUser);
            Assert.False(Player.IsLoggedIn);
            Play.Run("press PFLoginPanel.Close -1", "wait 0.1");
            Assert.Equal("LocalUserService", Player.Profile.ServiceName);
            // With no last user kept, the restart must come back local.
            Play.BootToMain(data);
            Play.Run("wait 1.1");
            Assert.Equal("LocalUserService", Player.Profile.ServiceName);
        }

        [Fact]
        public void ServerRefusesWrongPasswordAndTakenNameAndForgotReturnsToLogin()
        {
            // One server folder shared by every boot, so later boots see the accounts made
            // earlier.
            string server = Play.NewFolder();
            Play.BootToMain(null, server);
            Register("bob", "secret1");
            // A fresh device on the same server; the taken name must be refused.
            Play.BootToMain(null, server);
            Register("bob", "other12");
            Assert.Contains("title (540, 960) \"Signup Error\"", Play.Run("show"));
            // The name stays typed from the refused signup, so only the password changes.
            Play.Run("press MenuGILibrary.MessageBox.SelectButton 0", "type PFLoginPanel.password wrong99", "press PFLoginPanel.Login");
            Assert.Contains("title (540, 960) \"Login Error\"", Play.Run("show"));
            Play.Run("press MenuGILibrary.MessageBox.SelectButton 0", "press PFLoginPanel.ForgotPassword");
            Assert.Contains("loginView", Play.Run("show"));
            Play.Run("type PFLoginPanel.password secret1", "press PFLoginPanel.Login");
            Assert.Equal("PlayFabService", Player.Profile.ServiceName);
        }

        [Fact]
        public void CoinsReachTheServerOnceAndAnotherDeviceGetsThem()
        {
            string server = Play.NewFolder();
            Play.BootToMain(null, server);
            Register("carol", "secret1");
            Assert.False(EldeTo.ServiceManager.InventoryPaused);
            // While paused, two waits past 15 s must leave the coins off the server.
            EldeTo.ServiceManager.InventoryPaused = true;
            Player.Coins += 70;
            Play.Run("wait 15.1", "wait 15.1");
            Assert.DoesNotContain("\"CO\":70", File.ReadAllText(Path.Combine(server, "accounts.json")));
            EldeTo.ServiceManager.InventoryPaused = false;
            Play.Run("wait 15.1");
            Play.Run("wait 15.1");
            Assert.Contains("\"CO\":70", File.ReadAllText(Path.Combine(server, "accounts.json")));
            // A fresh device logging in must get the coins from the server.
            Play.BootToMain(null, server);
            Play.Run("press PlayerManager.LoginRemote", "type PFLoginPanel.username carol", "type PFLoginPanel.password secret1", "press PFLoginPanel.Login");
            Assert.Equal(70, Player.Coins);
            Assert.True(CloudService.IsLoggedIn);
        }

        [Fact]
        public void AnInventoryNeverSavedIsRenamedAndAnUnlistedGoodIsUnbounded()
        {
            Play.BootToMain();
            // Get makes an inventory that is never saved; renaming must still move it.
            Inventory.Get("guest");
            Inventory.Rename("guest", "guest2");
            Assert.True(Inventory.HasInventory("guest2"));
            Assert.False(Inventory.HasInventory("guest"));
            // A good with no listed bounds takes the whole int range.
            Assert.Equal(int.MaxValue, EldeTo.Economy.EconomyService.MaxVirtualGood("unlisted"));
            Assert.Equal(int.MinValue, EldeTo.Economy.EconomyService.MinVirtualGood("unlisted"));
        }

        [Fact]
        public void MainDialogPlaysOrOpensTheLoginAndShowsAgainWhenItCloses()
        {
            Play.BootToMain();
            Assert.Contains("loginText (540, 960) \"" + I2.Loc.ScriptLocalization.Log_in + "\"", Play.Run("show"));
            Assert.Contains("title (540, 960) \"EXIT GAME\"", Play.Run("back", "show"));
            Assert.Contains("WordMainDialog(Clone)", Play.Run("press MenuGILibrary.MessageBox.SelectButton 3", "show"));
            Assert.Contains("PFLoginPanel(Clone)", Play.Run("press WordMainDialog.Login", "show"));
            Assert.Contains("WordMainDialog(Clone)", Play.Run("back", "wait 0.1", "show"));
            Assert.Equal("LocalUserService", Player.Profile.ServiceName);
            Play.Run("press WordMainDialog.PlayGame", "wait 0.5");
            Assert.DoesNotContain("WordMainDialog(Clone)", Play.Run("show"));
            // A wheel with words means a level is on screen.
            Assert.True(Object.FindObjectOfType<WordPiratesGame.WordWheel>().Count > 0);
        }
    }
}
