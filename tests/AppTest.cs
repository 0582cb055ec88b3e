using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using CocosSharp;
using MagnetMadness.Example;
using MagnetMadness.Scenes.InGame;
using MagnetMadness.Scenes.Menu;
using Plugin.InAppBilling;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MagnetMadness.Tests
{
    /// <summary>
    /// Starts the app through the example's host, in a fresh files folder and with the game's static
    /// state as a new process has it, and keeps what it prints.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();

        protected AppTest()
        {
            Console.SetOut(TextWriter.Synchronized(_output));
            Billing.ClearTestPurchases();
            Build.Manufacturer = "unknown";
            PurchaseManager.IsRemoveAdsPurchased = false;
            MenuScene.EnableAds = false;
            ForgetState();
        }

        protected string FilesDir { get; } = Path.Combine(Path.GetTempPath(), "magnet-madness-" + Guid.NewGuid().ToString("N"));
        protected AppHost Host { get; private set; }
        protected GameScene Game => (GameScene)Host.RunningScene;
        protected static InAppBillingImplementation Billing => (InAppBillingImplementation)CrossInAppBilling.Current;

        /// <summary>
        /// Starts the app and, unless told not to, waits past the splash to the menu.
        /// </summary>
        protected void Start(bool toMenu = true)
        {
            Host = new AppHost(FilesDir);
            Host.Start();
            if (toMenu)
            {
                Host.Wait(1.2f);
                Assert.Equal("MenuScene", Host.SceneName);
            }
        }

        /// <summary>
        /// The player leaves the app, its process ends, and it starts again.
        /// </summary>
        protected void Restart()
        {
            Host.Pause();
            ForgetState();
            Start();
        }

        /// <summary>
        /// A returning player taps Play and the round begins.
        /// </summary>
        protected void StartRound()
        {
            GameStateVars.Current.TutorialComplete = true;
            Host.Tap(720, 1000);
            Host.Wait(1);
            Assert.Equal(GameState.Playing, Game.CurrentState);
        }

        /// <summary>
        /// The player plays rounds until the goal is met, playing again from the lose screen after
        /// each loss.
        /// </summary>
        protected void PlayUntil(Func<bool> goal, int rounds = 30)
        {
            for (int round = 0; round < rounds; round++)
            {
                if (Player.PlayUntil(Host, () => goal() || Game.CurrentState == GameState.PreLost, 60) && goal())
                {
                    return;
                }
                LoseRound();
                Host.Tap(720, 550);
                Host.Frame();
            }
            Assert.Fail("The player never got there.");
        }

        /// <summary>
        /// The player stops steering until the round is lost and the lose screen shows.
        /// </summary>
        protected void LoseRound()
        {
            for (int frame = 0; frame < 3600 && Game.CurrentState != GameState.Lost; frame++)
            {
                Host.Frame();
            }
            Assert.Equal(GameState.Lost, Game.CurrentState);
        }

        /// <summary>
        /// The nodes of a type in the running scene.
        /// </summary>
        protected List<T> Find<T>()
        {
            var found = new List<T>();
            var nodes = new Stack<CCNode>(new[] { Host.RunningScene });
            while (nodes.Count > 0)
            {
                var node = nodes.Pop();
                if (node is T)
                {
                    found.Add((T)(object)node);
                }
                foreach (var child in node.Children.Reverse())
                {
                    nodes.Push(child);
                }
            }
            return found;
        }

        /// <summary>
        /// Puts the round at a score, as if the player had collected that much.
        /// </summary>
        protected static void SetScore(int score)
        {
            typeof(GameScene).GetProperty(nameof(GameScene.Score)).SetValue(null, score);
        }

        /// <summary>
        /// What the app printed since the last call.
        /// </summary>
        protected string TakeOutput()
        {
            lock (_output)
            {
                string text = _output.ToString();
                _output.GetStringBuilder().Clear();
                return text;
            }
        }

        protected bool Shows(string name)
        {
            return Host.Screen().Any(line => line.StartsWith("sprite " + name + " ") || line.StartsWith("label \"" + name + "\" "));
        }

        private static void ForgetState()
        {
            GameStateVars.Current = null;
            GameSettings.Current = null;
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            if (Directory.Exists(FilesDir))
            {
                Directory.Delete(FilesDir, true);
            }
        }
    }
}
