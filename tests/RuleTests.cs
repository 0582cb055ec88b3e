using System.Collections.Generic;
using System.IO;
using System.Linq;
using CocosSharp;
using MagnetMadness.Droid;
using MagnetMadness.Entities;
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
                { 9999, "9999" }, { 19999, "19K" }, { 2500000, "2M" }
            };
            foreach (var label in labels)
            {
                GameStateVars.Current.GoldAmount = label.Key;
                Assert.Equal(label.Value, GameStateVars.CalculateGoldText());
            }
        }

        [Fact]
        public void Multiplier_EachWholeClusterRaisesItUpToFour_AnOrbScoresTimesIt_ALossResetsIt()
        {
            Start();
            StartRound();
            // The indicators the player sees, in turn, with "-" where a round was lost.
            var seen = new List<string>();
            // The multiplier as the player follows it, and the score and orbs after the last frame.
            int multiplier = 1;
            int score = 0;
            int orbs = 0;
            var clusters = new List<FragmentCluster>();
            var counted = new HashSet<CCLabel>();
            PlayUntil(() =>
            {
                var shown = Find<CCLabel>().Where(l => l.Text.StartsWith("x") && l.ScaleX == 1 && counted.Add(l)).Select(l => l.Text).ToList();
                seen.AddRange(shown);
                // A round that outlasts a minute is lost where this does not see it: it shows as
                // fewer orbs.
                bool lost = Game.CurrentState == GameState.PreLost || GameScene.OrbsCollected < orbs;
                if (lost && seen.LastOrDefault() != "-")
                {
                    seen.Add("-");
                }
                if (shown.Count > 0)
                {
                    multiplier = int.Parse(shown.Last().Substring(1));
                }
                // A loss, or a cluster that went by with fragments left, puts it back to 1.
                if (lost || clusters.Any(c => c.Parent == null && !c.IsAllAcquired))
                {
                    multiplier = 1;
                }
                clusters = Find<FragmentCluster>();
                if (GameScene.OrbsCollected > orbs)
                {
                    Assert.Equal(score + multiplier, GameScene.Score);
                }
                orbs = GameScene.OrbsCollected;
                score = GameScene.Score;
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
            // The first frame at a score that lets them come rolls for one, which comes 70% of
            // the time; a loss starts that over. One of ten rounds at 19 would show one.
            for (int round = 0; round < 10; round++)
            {
                SetScore(19);
                Host.Frame();
                Assert.Empty(Find<Distortion>());
                LoseRound();
                Host.Tap(720, 550);
            }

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
        public void Losses_ALaserOrABadOrbThatMeetsTheMagnetEndsTheRound()
        {
            Start();
            StartRound();
            Assert.True(LoseTo(Player.Hazard.Laser, 0));
            Host.Tap(720, 550);
            // Bad orbs come from a score of 60.
            Assert.True(LoseTo(Player.Hazard.BadOrb, 60));

            // The next round starts at 0, so its first waves hold no bad orb.
            for (int round = 0; round < 100; round++)
            {
                Host.Tap(720, 550);
                Host.Frame();
                Assert.DoesNotContain(Find<Orb>(), orb => orb.Type == OrbType.Bad);
                SetScore(60);
                LoseRound();
            }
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
        /// From a score, the player steers into a hazard, and plays again after a round lost to
        /// anything else; true once a round is lost to that hazard.
        /// </summary>
        private bool LoseTo(Player.Hazard hazard, int score)
        {
            for (int round = 0; round < 40; round++)
            {
                SetScore(score);
                Player.PlayUntil(Host, () => Game.CurrentState == GameState.PreLost, 60, hazard);
                LoseRound();
                if (TakeOutput().Contains("character=Hit" + hazard))
                {
                    return true;
                }
                Host.Tap(720, 550);
            }
            return false;
        }
    }
}
