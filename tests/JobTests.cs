/*
 * Drives the app from start to finish through AppHost, one test for each job. Each test starts
 * from AppTest's fresh files folder and reset static state. It then taps, drags, waits and steps
 * frames on the host. It checks the scene name, the game state, what Shows finds on screen, the
 * saved files and the lines the app printed. TakeOutput empties the buffer it reads, so each check
 * sees only what was printed since the previous call. Restart pauses the host, clears
 * GameStateVars and GameSettings and starts again, so anything that survives it was read back from
 * the files the pause wrote.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.OS;
using MagnetMadness.Entities;
using MagnetMadness.Entities.Waves;
using MagnetMadness.Scenes.InGame;
using Plugin.InAppBilling.Abstractions;
using Xunit;

namespace MagnetMadness.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, played through the example's host.
    /// </summary>
    public class JobTests : AppTest
    {
        /// <summary>
        /// The share message must end with this link: the lose-screen test compares the whole
        /// printed line, so changing the message text or the link breaks it.
        /// </summary>
        private const string StoreLink = "http://play.google.com/store/apps/details?id=com.belsavia.magnetmadness";

        [Fact]
        public void Start_ShowsTheSplashThenTheMenuWithMusic_AndKeepsItsSaveFiles()
        {
            // With toMenu false, Start does not wait its 1.2 s, so the splash is still running
            // while its two save files are checked.
            Start(toMenu: false);
            Assert.Equal("SplashScene", Host.SceneName);
            Assert.True(Shows("vellaza_logo"));
            Assert.True(File.Exists(Path.Combine(FilesDir, "data.as")));
            Assert.True(File.Exists(Path.Combine(FilesDir, "options.json")));

            // The splash must still be up after 0.9 s and gone after 1.1 s in all; shortening
            // either wait puts the check on the wrong side of the change.
            Host.Wait(0.9f);
            Assert.Equal("SplashScene", Host.SceneName);
            Host.Wait(0.2f);
            Assert.Equal("MenuScene", Host.SceneName);
            Assert.True(Shows("play_button.png"));
            Assert.Contains("[music] play main_theme", TakeOutput());

            // This is set in memory only, so it reaches the reload only if Restart's pause writes
            // it out. The reload must also keep the unlocked list of a first start, avatar 1
            // alone.
            GameStateVars.Current.GoldAmount = 321;
            Restart();
            Assert.Equal(321, GameStateVars.Current.GoldAmount);
            Assert.Equal(new[] { 1 }, GameStateVars.Current.AvatarsUnlocked);
        }

        [Fact]
        public void FirstGame_ShowsTheSlidesThenTheTutorialThenPlay_AndRemembersTheTutorial()
        {
            Start();
            // Unlike StartRound, this does not set TutorialComplete, so Play takes a first-time
            // player to the PreGame slides.
            Host.Tap(720, 1000);
            Host.Wait(1);
            Assert.Equal(GameState.PreGame, Game.CurrentState);
            Assert.True(Shows("pregame_slide1"));

            // A tap on slide one stays in PreGame. The leftward drag or the tap at (1190, 640)
            // moves to the next slide, and the tap at (720, 350) starts the tutorial only once
            // slide three shows its OK button.
            Host.Tap(720, 350);
            Assert.Equal(GameState.PreGame, Game.CurrentState);
            Host.Drag(1000, 1500, 600, 1500);
            Assert.True(Shows("pregame_slide2"));
            Host.Tap(1190, 640);
            Assert.True(Shows("pregame_slide3"));
            Assert.True(Shows("pregame_ok.png"));
            Host.Tap(720, 350);
            Assert.Equal(GameState.PlayingTutorial, Game.CurrentState);
            Assert.IsType<TutorialWave>(Find<Wave>().First());

            // PlayUntil plays the tutorial wave until normal play begins, allowing up to 30 lost
            // rounds on the way.
            PlayUntil(() => Game.CurrentState == GameState.Playing);
            Assert.True(GameStateVars.Current.TutorialComplete);
            Assert.All(Find<Wave>(), wave => Assert.IsNotType<TutorialWave>(wave));

            // After the restart the tutorial flag comes from the saved file, so Play goes straight
            // to Playing.
            Restart();
            Host.Tap(720, 1000);
            Host.Wait(1);
            Assert.Equal(GameState.Playing, Game.CurrentState);
        }

        [Fact]
        public void Play_ATapReversesTheMagnet_WavesFallFaster_AnOrbScores_AMissedOrbEndsTheRound()
        {
            Start();
            StartRound();
            var avatar = Find<Avatar>().Single();
            // Each mid-screen tap flips the magnet: the first turns it left and orange, the second
            // back right and blue. The 0.2 s wait lets each flip take effect.
            Host.Tap(720, 1280);
            Host.Wait(0.2f);
            Assert.True(avatar.IsAvatarMovingLeft);
            Assert.Equal(AvatarColour.Orange, avatar.AvatarColourState);
            Host.Tap(720, 1280);
            Host.Wait(0.2f);
            Assert.False(avatar.IsAvatarMovingLeft);
            Assert.Equal(AvatarColour.Blue, avatar.AvatarColourState);
            // Once the round runs, every wave must fall faster than 900 units per second.
            Assert.All(Find<Wave>(), wave => Assert.True(wave.Velocity.Y < -900));

            PlayUntil(() => GameScene.Score > 0);
            // Score is static on GameScene and equals exactly 1 when the goal first holds, so one
            // orb is worth one point.
            Assert.Equal(1, GameScene.Score);
            Assert.Contains("[sound] orb_collect", TakeOutput());

            LoseRound();
            string log = TakeOutput();
            Assert.Contains("[sound] avatar_death", log);
            // Resting, the magnet may meet a laser before it misses an orb: then it plays again.
            for (int round = 1; !log.Contains("character=MissedOrb"); round++)
            {
                // Caps the retries at nine more rounds, so a magnet that never misses an orb fails
                // the test instead of looping forever.
                Assert.True(round < 10);
                Host.Tap(720, 550);
                LoseRound();
                log = TakeOutput();
            }
        }

        [Fact]
        public void LoseScreen_ShowsScoreBestAndGold_ReportsTheRound_AndOffersItsButtons()
        {
            Start();
            StartRound();
            PlayUntil(() => GameScene.Score >= 2);
            // Gold is read before the loss so the payout can be checked afterwards: the loss must
            // add the final score to it.
            int gold = GameStateVars.Current.GoldAmount;
            LoseRound();

            // The player stopped steering, so the round may have scored more before it ended.
            int score = GameStateVars.Current.BestScore;
            string log = TakeOutput();
            // On a fresh save this is the first scoring round, so BestScore equals the score the
            // round ended with.
            Assert.True(score >= 2);
            Assert.Contains("[games] score " + score + " leaderboard", log);
            Assert.Contains("[analytics] post_score score=" + score + " character=", log);
            // The banner line must be the last line printed before the final analytics line.
            Assert.EndsWith("[ad] banner visible", log.Substring(0, log.LastIndexOf("[analytics]")).Trim());
            Assert.Equal(gold + score, GameStateVars.Current.GoldAmount);
            // The 0.6 s wait lets the lose screen's labels appear before the score, the new gold
            // total and NEW BEST! are looked for.
            Host.Wait(0.6f);
            Assert.True(Shows(score.ToString()));
            Assert.True(Shows((gold + score).ToString()));
            Assert.True(Shows("NEW BEST!"));

            // The two lower buttons open the social page and share the score with the store link.
            // The upper right one opens options, and Back returns to a game still in Lost.
            Host.Tap(420, 1760);
            Assert.Contains("[share] browser https://social.example/game-page/", TakeOutput());
            Host.Tap(1020, 1760);
            Assert.Contains("[share] message Just scored " + score + " in Magnet Madness. Try to beat me! " + StoreLink, TakeOutput());
            Host.Tap(1180, 490);
            Host.Frame();
            Assert.Equal("OptionsScene", Host.SceneName);
            Host.Back();
            Host.Frame();
            Assert.Equal(GameState.Lost, Game.CurrentState);

            // Every tenth loss brings an interstitial.
            while (Regex.Matches(log, @"\[analytics\]").Count < 10)
            {
                // Each loss prints one analytics line, so the count is the number of losses.
                // Because log grows with +=, this check covers every earlier round until the
                // tenth.
                Assert.DoesNotContain("[ad] interstitial shown", log);
                Host.Tap(720, 550);
                // The play-again tap must start the next round at once, with no frame in between.
                Assert.Equal(GameState.Playing, Game.CurrentState);
                LoseRound();
                log += TakeOutput();
            }
            Assert.Contains("[ad] interstitial shown", log);

            Host.Tap(260, 490);
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);
        }

        [Fact]
        public void Pause_TheButtonOrLeavingTheAppPausesPlay_ResumeContinues_HomeGoesToTheMenu()
        {
            Start();
            StartRound();
            // One wave's Y shows whether play moves: it must be unchanged after a second of pause
            // and lower 0.1 s after resuming.
            var wave = Find<Wave>().First();
            Host.Tap(200, 2360);
            Assert.Equal(GameState.Paused, Game.CurrentState);
            Assert.True(Shows("paused_text.png"));
            float y = wave.PositionY;
            Host.Wait(1);
            Assert.Equal(y, wave.PositionY);

            Host.Tap(720, 1080);
            Assert.Equal(GameState.Playing, Game.CurrentState);
            Host.Wait(0.1f);
            Assert.True(wave.PositionY < y);

            // Leaving the app and returning with no tap still lands in Paused. In that state, the
            // same corner tap that paused the game goes to the menu.
            Host.Pause();
            Host.Resume();
            Host.Frame();
            Assert.Equal(GameState.Paused, Game.CurrentState);
            Host.Tap(200, 2360);
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);
        }

        [Fact]
        public void Options_TurnMusicAndEffectsOffAndOn_KeepThemAcrossStarts_RestoreAndBack()
        {
            Start();
            Host.Tap(1170, 900);
            Host.Frame();
            Assert.Equal("OptionsScene", Host.SceneName);
            TakeOutput();
            // The tap at (720, 1640) toggles music, and the one at (380, 1640) toggles effects.
            // With effects off, turning music back on must print no sound. The last tap turns
            // music off again, so both are saved off.
            Host.Tap(720, 1640);
            Assert.Contains("[music] pause main_theme", TakeOutput());
            Host.Tap(380, 1640);
            TakeOutput();
            Host.Tap(720, 1640);
            string output = TakeOutput();
            Assert.Contains("[music] resume main_theme", output);
            Assert.DoesNotContain("[sound]", output);
            Host.Tap(720, 1640);

            Restart();
            // Music is off in the saved settings, so starting again must not play the theme.
            Assert.DoesNotContain("[music] play", TakeOutput());
            Host.Tap(1170, 900);
            Host.Frame();
            Assert.True(Shows("music_off.png"));
            Assert.True(Shows("sfx_off.png"));

            // A restore against a store where nothing was paid clears what an earlier one found.
            PurchaseManager.IsRemoveAdsPurchased = true;
            // The result may arrive later, so the flag is polled for up to 5 s. GetPurchasesAsync
            // reports no purchase here, and that must set the flag back to false.
            Host.Tap(720, 1370);
            Assert.True(SpinWait.SpinUntil(() => !PurchaseManager.IsRemoveAdsPurchased, 5000));

            Host.Tap(200, 2220);
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);
        }

        [Fact]
        public void Store_BuysWithEnoughGold_ShakesWithout_WearsOwnedMags_ScrollsAndGoesBack()
        {
            Start();
            // 1250 gold covers the buys below at 50, 100 and 1100, ending at exactly 0.
            GameStateVars.Current.GoldAmount = 1250;
            Host.Tap(270, 900);
            Host.Frame();
            Assert.Equal("StoreScene", Host.SceneName);
            Assert.True(Shows("1250"));
            // The first buy costs 50 and adds avatar 2 to the unlocked list checked at the end.
            // The second also equips avatar 3 and reports an achievement.
            Host.Tap(676, 1260);
            Assert.Equal(1200, GameStateVars.Current.GoldAmount);

            Host.Tap(1132, 1260);
            Assert.Equal(3, GameStateVars.Current.CurrentAvatarId);
            Assert.Equal(1100, GameStateVars.Current.GoldAmount);
            Assert.Contains("[games] unlock achievement_", TakeOutput());
            Host.Frame();
            Assert.True(Shows("blue_3a.png"));
            Assert.True(Shows("1100"));

            // Tapping a mag that is already owned equips it without spending gold.
            Host.Tap(220, 1260);
            Assert.Equal(1, GameStateVars.Current.CurrentAvatarId);

            // Scrolled up, the last row is on the screen: the one mag that 1100 buys, and one it doesn't.
            Host.Drag(720, 400, 720, 1200);
            Host.Tap(220, 396);
            Assert.Equal(13, GameStateVars.Current.CurrentAvatarId);
            Assert.Equal(0, GameStateVars.Current.GoldAmount);
            // The padlock is the last store avatar's first child. Tapping a mag the player cannot
            // afford moves the padlock sideways instead of buying the mag.
            var lastPadlock = Find<StoreAvatar>().Last().Children.First();
            Host.Tap(1132, 396);
            Host.Wait(0.1f);
            Assert.NotEqual(0, lastPadlock.PositionX);
            Assert.Equal(new[] { 1, 2, 3, 13 }, GameStateVars.Current.AvatarsUnlocked);

            Host.Drag(720, 1200, 720, 400);
            Host.Tap(200, 2300);
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);
            Host.Frame();
            // The menu must show the equipped mag's sprite, and the next round must use avatar 13.
            Assert.Contains(Host.Screen(), line => line.StartsWith("sprite blue_13"));
            StartRound();
            Assert.Equal(13, Find<Avatar>().Single().AvatarId);
        }

        [Fact]
        public void MenuExtras_OpenTheGamesServiceTheStoreAndTheTutorial_AndRemoveAdsStaysUnpaid()
        {
            Start();
            // (540, 140) reopens the tutorial slides from the menu, and (720, 350) closes them.
            Host.Tap(540, 140);
            Assert.True(Shows("pregame_slide1"));
            Host.Tap(720, 350);
            Assert.False(Shows("pregame_slide1"));

            TakeOutput();
            Host.Tap(470, 800);
            Assert.Contains("[activity] com.google.android.gms.games.SHOW_LEADERBOARD leaderboard_", TakeOutput());
            Host.Tap(970, 800);
            Assert.Contains("[activity] com.google.android.gms.games.SHOW_ACHIEVEMENTS", TakeOutput());
            Host.Tap(900, 140);
            Assert.Contains("[activity] android.intent.action.VIEW market://details?id=com.belsavia.magnetmadness", TakeOutput());

            // The remove-ads purchase may finish later, so output is collected until its line
            // appears. The extra 100 ms lets the null result from PurchaseAsync be handled before
            // the checks that ads are still on.
            Host.Tap(720, 40);
            string log = "";
            Assert.True(SpinWait.SpinUntil(() => (log += TakeOutput()).Contains("[billing] purchase " + PurchaseManager.RemoveAdsSku), 5000));
            Thread.Sleep(100);
            Assert.False(PurchaseManager.IsRemoveAdsPurchased);
            Assert.True(Shows("no_ads.png"));
            Assert.DoesNotContain("[ad] banner gone", log + TakeOutput());

            Build.Manufacturer = "Amazon";
            Restart();
            Host.Tap(900, 140);
            Assert.Contains("[activity] android.intent.action.VIEW amzn://apps/android?p=com.belsavia.magnetmadness", TakeOutput());
        }

        [Fact]
        public void Saving_EveryPauseWritesStateEncryptedAndSettings_AStartReadsThemBack()
        {
            Start();
            GameStateVars.Current.GoldAmount = 4242;
            GameStateVars.Current.BestScore = 17;
            GameSettings.Current.EffectsEnabled = false;
            // The pause does the saving. data.as must show neither the gold value nor the field
            // name, while options.json holds plain JSON.
            Host.Pause();

            string data = File.ReadAllText(Path.Combine(FilesDir, "data.as"));
            Assert.DoesNotContain("4242", data);
            Assert.DoesNotContain("BestScore", data);
            Assert.Contains("\"EffectsEnabled\":false", File.ReadAllText(Path.Combine(FilesDir, "options.json")));

            Restart();
            Assert.Equal(4242, GameStateVars.Current.GoldAmount);
            Assert.Equal(17, GameStateVars.Current.BestScore);
            Assert.False(GameSettings.Current.EffectsEnabled);
        }

        [Fact]
        public void BackKey_LeavesOptionsAndTheStore_AndDoesNothingOnTheMenu()
        {
            Start();
            // Back on the menu leaves the menu in place. From options or the store, Back returns
            // to the menu after one frame.
            Host.Back();
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);

            Host.Tap(1170, 900);
            Host.Frame();
            Host.Back();
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);

            Host.Tap(270, 900);
            Host.Frame();
            Assert.Equal("StoreScene", Host.SceneName);
            Host.Back();
            Host.Frame();
            Assert.Equal("MenuScene", Host.SceneName);
        }

        [Fact]
        public void PurchaseCheck_APurchaseWhoseSignatureDoesNotVerifyIsRefused()
        {
            var purchase = new InAppBillingPurchase { Id = "1", ProductId = PurchaseManager.RemoveAdsSku, State = PurchaseState.Purchased };
            // The signed data names the remove-ads product, but the signature does not verify. The
            // purchase check at start must refuse it, so ads stay on and the no-ads button still
            // shows.
            Billing.AddTestPurchase(purchase, "{\"productId\":\"" + purchase.ProductId + "\"}", "not-a-signature");
            Start();
            Assert.False(PurchaseManager.IsRemoveAdsPurchased);
            Assert.True(Shows("no_ads.png"));
        }
    }
}
