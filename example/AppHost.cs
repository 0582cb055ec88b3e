using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using CocosSharp;
using MagnetMadness.Droid;

namespace MagnetMadness.Example
{
    /// <summary>
    /// Does Android's part for the app: creates its [Application] and its launcher [Activity], takes
    /// them through the lifecycle, and gives the game view its frames and a player's touches.
    /// </summary>
    public class AppHost
    {
        private readonly Instrumentation _instrumentation;
        private bool _resumed;

        public AppHost(string filesDir)
        {
            _instrumentation = new Instrumentation(filesDir);
        }

        public Activity Activity { get; private set; }
        public CCGameView GameView { get; private set; }
        public CCScene RunningScene => GameView.Director.RunningScene;
        public string SceneName => RunningScene?.GetType().Name ?? "none";

        /// <summary>
        /// Starts the app as Android does, then runs its first frame.
        /// </summary>
        public void Start()
        {
            // One thread, as on the device: awaited game code continues on the game loop, not on
            // a caller's context.
            SynchronizationContext.SetSynchronizationContext(null);
            var types = typeof(Resource).Assembly.GetTypes();
            var application = _instrumentation.NewApplication(types.First(t => t.IsDefined(typeof(ApplicationAttribute))));
            _instrumentation.CallApplicationOnCreate(application);
            Activity = _instrumentation.NewActivity(types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true), application);
            _instrumentation.CallActivityOnCreate(Activity, null);
            GameView = Activity.FindViewById<CCGameView>(Resource.Id.GameView);
            Resume();
            Frame();
        }

        public void Frame()
        {
            GameView.RunFrame();
        }

        public void Wait(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / CCGameView.FrameTime); i++)
            {
                Frame();
            }
        }

        public void Tap(float x, float y)
        {
            GameView.TouchBegan(x, y);
            GameView.TouchEnded(x, y);
        }

        /// <summary>
        /// The finger moves in ten even steps from the first point to the second.
        /// </summary>
        public void Drag(float x1, float y1, float x2, float y2)
        {
            GameView.TouchBegan(x1, y1);
            for (int i = 1; i <= 10; i++)
            {
                GameView.TouchMoved(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
            }
            GameView.TouchEnded(x2, y2);
        }

        public void Back()
        {
            Activity.OnBackPressed();
        }

        /// <summary>
        /// The player leaves the app: the activity pauses and stops.
        /// </summary>
        public void Pause()
        {
            if (_resumed)
            {
                _resumed = false;
                _instrumentation.CallActivityOnPause(Activity);
                _instrumentation.CallActivityOnStop(Activity);
            }
        }

        /// <summary>
        /// The player comes back: the activity starts and resumes.
        /// </summary>
        public void Resume()
        {
            if (!_resumed)
            {
                _resumed = true;
                _instrumentation.CallActivityOnStart(Activity);
                _instrumentation.CallActivityOnResume(Activity);
            }
        }

        /// <summary>
        /// Each visible sprite (its frame or texture name) and label (its text) on the screen, with
        /// the centre of its place.
        /// </summary>
        public List<string> Screen()
        {
            var lines = new List<string>();
            AddVisible(RunningScene, CCPoint.Zero, lines);
            return lines;
        }

        private void AddVisible(CCNode node, CCPoint layerOffset, List<string> lines)
        {
            if (node == null || !node.Visible)
            {
                return;
            }
            var box = node.BoundingBoxTransformedToWorld;
            box.Origin += layerOffset;
            var centre = box.Center;
            bool onScreen = box.IntersectsRect(new CCRect(0, 0, GameView.DesignResolution.Width, GameView.DesignResolution.Height));
            string place = string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", centre.X, centre.Y);
            var sprite = node as CCSprite;
            var label = node as CCLabel;
            if (onScreen && sprite != null && (sprite.SpriteFrame != null || sprite.Texture != null))
            {
                lines.Add("sprite " + (sprite.SpriteFrame?.TextureFilename ?? sprite.Texture.Name) + " " + place);
            }
            else if (onScreen && label != null)
            {
                lines.Add("label \"" + label.Text.Replace("\n", " ") + "\" " + place);
            }
            var offset = node is CCLayer ? layerOffset + node.Position : layerOffset;
            foreach (var child in node.Children)
            {
                AddVisible(child, offset, lines);
            }
        }

        /// <summary>
        /// Reads one command a line, runs a frame after each and prints the running scene; at the
        /// end of input the activity pauses and stops, which saves.
        /// </summary>
        public void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                if (!RunCommand(words, output))
                {
                    output.WriteLine("commands: tap X Y | drag X1 Y1 X2 Y2 | wait SECONDS | back | pause | resume | screen | quit");
                    continue;
                }
                Frame();
                output.WriteLine("[scene] " + SceneName);
            }
            Pause();
        }

        private bool RunCommand(string[] words, TextWriter output)
        {
            var numbers = new float[words.Length - 1];
            for (int i = 1; i < words.Length; i++)
            {
                if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
                {
                    return false;
                }
            }
            switch (words[0] + "/" + numbers.Length)
            {
                case "tap/2":
                    Tap(numbers[0], numbers[1]);
                    return true;
                case "drag/4":
                    Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                    return true;
                case "wait/1":
                    Wait(numbers[0]);
                    return true;
                case "back/0":
                    Back();
                    return true;
                case "pause/0":
                    Pause();
                    return true;
                case "resume/0":
                    Resume();
                    return true;
                case "screen/0":
                    Screen().ForEach(output.WriteLine);
                    return true;
                default:
                    return false;
            }
        }
    }
}
