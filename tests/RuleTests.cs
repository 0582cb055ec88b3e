using System.Collections.Generic;
using System.IO;
using System.Linq;
using CocosSharp;
using MagnetMadness.Droid;
using MagnetMadness.Entities;
using MagnetMadness.Entities.Spawners;
using MagnetMadness.Entities.Waves;
using MagnetMadness.Scenes.InGame;
using Xunit;

namespace MagnetMadness.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests : AppTest
    {
        [Fact]
        public void GoldLabel_ShowsGoldUpTo9999_ThenWholeThousands_ThenWholeMillions()
        {
            var labels = new Dictionary<int, string>
            {
                { 9999, "9999" }, { 10000, "10K" }, { 19999, "19K" }, { 999999, "999K" }, { 1000000, "1M" }, { 2500000, "2M" }
            };
            foreach (var label in labels)
            {
                GameStateVars.Current.GoldAmount = label.Key;
                Assert.Equal(label.Value, GameStateVars.CalculateGoldText());
            }
        }

        [Fact]
        public void StorePrices_TheSecondMagCosts50_OneGoldShortShakesAndChangesNothing()
        {
            Start();
            GameStateVars.Current.GoldAmount = 49;
            Host.Tap(270, 900);
            Host.Frame();
            var padlock = Find<StoreAvatar>()[1].Children.First();
            Host.Tap(676, 1260);
            Host.Wait(0.1f);
            Assert.NotEqual(0, padlock.PositionX);
            Assert.Equal(49, GameStateVars.Current.GoldAmount);
            Assert.Equal(1, GameStateVars.Current.CurrentAvatarId);

            GameStateVars.Current.GoldAmount = 50;
            Host.Wait(1);
            Host.Tap(676, 1260);
            Assert.Equal(2, GameStateVars.Current.CurrentAvatarId);
            Assert.Equal(0, GameStateVars.Current.GoldAmount);
            Assert.Equal(new[] { 1, 2 }, GameStateVars.Current.AvatarsUnlocked);
        }

        [Fact]
        public void Multiplier_EachWholeClusterRaisesItUpToFour_ALossResetsIt()
        {
            Start();
            StartRound();
            // The indicators the player sees, in turn, with "-" where a round was lost.
            var seen = new List<string>();
            PlayUntil(() =>
            {
                seen.AddRange(Find<CCLabel>().Where(l => l.Text.StartsWith("x") && l.ScaleX == 1).Select(l => l.Text));
                if (Game.CurrentState == GameState.PreLost && seen.LastOrDefault() != "-")
                {
                    seen.Add("-");
                }
                return string.Join(" ", seen).Contains("x4 x4");
            }, 100);
            for (int i = 0; i < seen.Count; i++)
            {
                string previous = i == 0 ? "-" : seen[i - 1];
                if (seen[i] != "-" && previous == "-")
                {
                    Assert.Equal("x2", seen[i]);
                }
                else if (seen[i] != "-" && seen[i] != "x2")
                {
                    Assert.Equal("x" + System.Math.Min(4, int.Parse(previous.Substring(1)) + 1), seen[i]);
                }
            }
        }

        [Fact]
        public void BadOrbs_ComeFromAScoreOf60_AndNeverTwiceInARow()
        {
            Start();
            var wave = new Wave(new CCSize(1000, 1280)) { ContainsOrb = true };
            var types = new List<OrbType>();
            SetScore(59);
            for (int i = 0; i < 100; i++)
            {
                wave.PopulateWave();
                types.Add(wave.Children.OfType<Orb>().Single().Type);
            }
            Assert.All(types, type => Assert.Equal(OrbType.Good, type));

            SetScore(60);
            types.Clear();
            for (int i = 0; i < 300; i++)
            {
                wave.PopulateWave();
                types.Add(wave.Children.OfType<Orb>().Single().Type);
            }
            Assert.Contains(OrbType.Bad, types);
            for (int i = 1; i < types.Count; i++)
            {
                Assert.False(types[i] == OrbType.Bad && types[i - 1] == OrbType.Bad);
            }
        }

        [Fact]
        public void Spawner_WaitsItsStartDelay_ThenSpawnsAtOnce_ThenEveryInterval_AndWaitsAgainWhenRestarted()
        {
            var spawner = new CountingSpawner { StartDelay = 1, SpawnInterval = 2, IsSpawning = true };
            spawner.Update(0.5f);
            spawner.Update(0.5f);
            Assert.Equal(0, spawner.Spawned);
            spawner.Update(0.25f);
            Assert.Equal(1, spawner.Spawned);
            spawner.Update(1.5f);
            Assert.Equal(1, spawner.Spawned);
            spawner.Update(0.5f);
            Assert.Equal(2, spawner.Spawned);

            spawner.IsSpawning = false;
            spawner.Update(5);
            spawner.IsSpawning = true;
            spawner.Update(0.5f);
            spawner.Update(0.5f);
            Assert.Equal(2, spawner.Spawned);
            spawner.Update(0.25f);
            Assert.Equal(3, spawner.Spawned);
        }

        [Fact]
        public void WaveSpeed_NeverGoesPastTheCap()
        {
            Start();
            StartRound();
            var waves = Find<Wave>();
            waves.ForEach(wave => wave.Velocity.Y = -1399.9f);
            Host.Frame();
            Host.Frame();
            Assert.All(waves, wave => Assert.Equal(-1400f, wave.Velocity.Y));
        }

        [Fact]
        public void Distortions_ComeFromAScoreOf20_PowerTheirPlatform_AndIdlingInTheOtherColourLoses()
        {
            Start();
            StartRound();
            SetScore(19);
            Host.Wait(1);
            Assert.Empty(Find<Distortion>());

            for (int attempt = 0; attempt < 30; attempt++)
            {
                var platforms = Find<Platform>();
                // The score is held at 20 while the player waits for a distortion.
                if (Player.PlayUntil(Host, () =>
                {
                    SetScore(20);
                    return platforms.Any(p => p.IsGlowing) || Game.CurrentState == GameState.PreLost;
                }, 30) && platforms.Any(p => p.IsGlowing))
                {
                    Assert.Contains("[sound] distortion_active", TakeOutput());
                    // The blue platform glows: the orange magnet, resting on the left, loses; and
                    // the other way round.
                    var avatar = Find<Avatar>().Single();
                    if (avatar.IsAvatarMovingLeft != platforms[0].IsGlowing)
                    {
                        Host.Tap(720, 1280);
                    }
                }
                LoseRound();
                if (TakeOutput().Contains("character=HitDistortion"))
                {
                    return;
                }
                Host.Tap(720, 550);
            }
            Assert.Fail("No round was lost to a distortion.");
        }

        [Fact]
        public void Save_AnEmptyMagListComesBackAsTheFirstMagOnly()
        {
            Start();
            var activity = (MainActivity)Host.Activity;
            GameStateVars.Current.GoldAmount = 99;
            GameStateVars.Current.AvatarsUnlocked.Clear();
            GameStateVars.Current.CurrentAvatarId = 5;
            activity.SaveGameState();
            activity.LoadGameState();
            Assert.Equal(new[] { 1 }, GameStateVars.Current.AvatarsUnlocked);
            Assert.Equal(1, GameStateVars.Current.CurrentAvatarId);
            Assert.Equal(99, GameStateVars.Current.GoldAmount);
        }

        [Fact]
        public void LoseRules_AZeroScoreIsNoNewBest_AndTheRoundThatSetsTheBestUnlocksItsAchievements()
        {
            Start();
            StartRound();
            // Rounds where the resting magnet happens to catch an orb don't count.
            for (int round = 0; round == 0 || GameStateVars.Current.BestScore > 0; round++)
            {
                Assert.True(round < 20);
                GameStateVars.Current.BestScore = 0;
                TakeOutput();
                Host.Tap(720, 550);
                LoseRound();
            }
            Host.Wait(1);
            Assert.False(Shows("NEW BEST!"));
            Assert.DoesNotContain("[games] unlock", TakeOutput());

            Host.Tap(720, 550);
            SetScore(5);
            LoseRound();
            Assert.Contains("[games] unlock achievement_placeholder_welcome_to_the_madness", TakeOutput());
            Host.Wait(1);
            Assert.True(Shows("NEW BEST!"));
        }

        /// <summary>
        /// A spawner that counts its spawns.
        /// </summary>
        private class CountingSpawner : Spawner<int>
        {
            public int Spawned { get; private set; }

            protected override void Spawn()
            {
                Spawned++;
            }
        }
    }
}
