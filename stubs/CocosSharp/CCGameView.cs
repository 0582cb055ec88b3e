// Stand-in for CocosSharp's game view, director, action manager and touch events, written for
// this project. It draws nothing; the host advances time in frames and hands it touches.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace CocosSharp
{
    /// <summary>
    /// The Android view that runs the game: its first Resume raises ViewCreated, and while it is
    /// not paused each frame the host runs applies the next scene, steps the actions and runs the
    /// schedules of the running scene.
    /// </summary>
    public class CCGameView : View
    {
        public const float FrameTime = 1f / 60f;

        private bool _created;
        private bool _paused = true;
        private CCTouch _touch;

        public CCGameView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Director = new CCDirector();
            ActionManager = new CCActionManager(Director);
            CCAudioEngine.SharedEngine = new CCAudioEngine();
        }

        public event EventHandler ViewCreated;

        public CCSizeI DesignResolution { get; set; }
        public CCViewResolutionPolicy ResolutionPolicy { get; set; }
        public CCContentManager ContentManager => CCContentManager.SharedContentManager;
        public CCDirector Director { get; }
        public CCActionManager ActionManager { get; }
        public CCAudioEngine AudioEngine => CCAudioEngine.SharedEngine;

        public void RunWithScene(CCScene scene)
        {
            Director.RunWithScene(scene);
        }

        public void Pause()
        {
            _paused = true;
        }

        /// <summary>
        /// The first resume creates the surface and raises ViewCreated.
        /// </summary>
        public void Resume()
        {
            _paused = false;
            if (!_created)
            {
                _created = true;
                ViewCreated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// For the host: one frame of 1/60 s, unless the view is paused.
        /// </summary>
        public void RunFrame()
        {
            if (_paused)
            {
                return;
            }
            Director.ApplyNextScene();
            var scene = Director.RunningScene;
            if (scene == null)
            {
                return;
            }
            scene.ForEachInTree(node =>
            {
                if (node._scene == scene)
                {
                    node.StepActions(FrameTime);
                }
            });
            scene.ForEachInTree(node =>
            {
                if (node._scene == scene)
                {
                    node.StepSchedules(FrameTime);
                }
            });
        }

        /// <summary>
        /// For the host: a finger touches the screen at a point in design space.
        /// </summary>
        public void TouchBegan(float x, float y)
        {
            _touch = new CCTouch(new CCPoint(x, y), new CCPoint(x, y));
            Dispatch(l => l.OnTouchesBegan);
        }

        public void TouchMoved(float x, float y)
        {
            _touch = new CCTouch(new CCPoint(x, y), _touch.Location);
            Dispatch(l => l.OnTouchesMoved);
        }

        public void TouchEnded(float x, float y)
        {
            _touch = new CCTouch(new CCPoint(x, y), _touch.Location);
            Dispatch(l => l.OnTouchesEnded);
        }

        /// <summary>
        /// Hands the touch to each listener whose node is in the running scene, top-most first.
        /// </summary>
        private void Dispatch(Func<CCEventListenerTouchAllAtOnce, Action<List<CCTouch>, CCEvent>> handlerOf)
        {
            var scene = Director.RunningScene;
            if (_paused || scene == null)
            {
                return;
            }
            var listeners = new List<(CCNode, CCEventListener)>();
            scene.CollectListenersInDrawOrder(listeners);
            listeners.Reverse();
            foreach (var (node, listener) in listeners)
            {
                var handler = handlerOf((CCEventListenerTouchAllAtOnce)listener);
                if (handler != null && node._scene == scene)
                {
                    handler(new List<CCTouch> { _touch }, new CCEvent());
                }
            }
        }
    }

    /// <summary>
    /// Runs one scene at a time, with a stack for pushed scenes; a change takes effect at the start
    /// of the next frame.
    /// </summary>
    public class CCDirector
    {
        private readonly List<CCScene> _scenes = new List<CCScene>();
        private CCScene _nextScene;
        private bool _cleanupRunningScene;

        public CCScene RunningScene { get; private set; }

        public bool CanPopScene => _scenes.Count > 1;

        public void RunWithScene(CCScene scene)
        {
            _scenes.Add(scene);
            RunningScene = scene;
            scene.OnEnter();
        }

        public void ReplaceScene(CCScene scene)
        {
            _scenes[_scenes.Count - 1] = scene;
            SetNextScene(scene, true);
        }

        public void PushScene(CCScene scene)
        {
            _scenes.Add(scene);
            SetNextScene(scene, false);
        }

        public void PopScene()
        {
            _scenes.RemoveAt(_scenes.Count - 1);
            SetNextScene(_scenes[_scenes.Count - 1], true);
        }

        private void SetNextScene(CCScene scene, bool cleanupRunningScene)
        {
            _nextScene = scene;
            _cleanupRunningScene = cleanupRunningScene;
        }

        internal void ApplyNextScene()
        {
            if (_nextScene == null)
            {
                return;
            }
            var previous = RunningScene;
            RunningScene = _nextScene;
            _nextScene = null;
            previous?.OnExit();
            if (_cleanupRunningScene)
            {
                previous?.Cleanup();
            }
            RunningScene.OnEnter();
        }
    }

    /// <summary>
    /// Pauses and resumes the actions of the running scene's nodes.
    /// </summary>
    public class CCActionManager
    {
        private readonly CCDirector _director;

        internal CCActionManager(CCDirector director)
        {
            _director = director;
        }

        /// <summary>
        /// Returns the nodes whose actions it paused.
        /// </summary>
        public List<object> PauseAllRunningActions()
        {
            var paused = new List<object>();
            _director.RunningScene?.ForEachInTree(node =>
            {
                if (node.HasActions && !node._actionsPaused)
                {
                    node._actionsPaused = true;
                    paused.Add(node);
                }
            });
            return paused;
        }

        public void ResumeTargets(List<object> targets)
        {
            foreach (CCNode node in targets)
            {
                node._actionsPaused = false;
            }
        }
    }

    /// <summary>
    /// A finger on the screen, in design space.
    /// </summary>
    public class CCTouch
    {
        internal CCTouch(CCPoint location, CCPoint previousLocation)
        {
            Location = location;
            PreviousLocation = previousLocation;
        }

        public CCPoint Location { get; }
        public CCPoint PreviousLocation { get; }
    }

    /// <summary>
    /// The event a touch arrives with.
    /// </summary>
    public class CCEvent
    {
    }

    /// <summary>
    /// Something that hears events.
    /// </summary>
    public abstract class CCEventListener
    {
    }

    /// <summary>
    /// Hears all fingers' touches at once, as they begin, move and end.
    /// </summary>
    public class CCEventListenerTouchAllAtOnce : CCEventListener
    {
        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
    }

    /// <summary>
    /// The audio device: it plays nothing, prints what it would play, and keeps the music's state.
    /// </summary>
    public class CCAudioEngine
    {
        private string _music;

        public static CCAudioEngine SharedEngine { get; internal set; } = new CCAudioEngine();

        public bool BackgroundMusicPlaying { get; private set; }
        public float BackgroundMusicVolume { get; set; } = 1f;

        public void PreloadBackgroundMusic(string fileName)
        {
        }

        public void PlayBackgroundMusic(string fileName, bool loop = false)
        {
            _music = fileName;
            BackgroundMusicPlaying = true;
            Console.WriteLine("[music] play " + fileName);
        }

        public void PauseBackgroundMusic()
        {
            if (BackgroundMusicPlaying)
            {
                BackgroundMusicPlaying = false;
                Console.WriteLine("[music] pause " + _music);
            }
        }

        public void ResumeBackgroundMusic()
        {
            if (_music != null && !BackgroundMusicPlaying)
            {
                BackgroundMusicPlaying = true;
                Console.WriteLine("[music] resume " + _music);
            }
        }

        public int PlayEffect(string fileName)
        {
            Console.WriteLine("[sound] " + fileName);
            return 0;
        }

        public void PauseAllEffects()
        {
        }

        public void ResumeAllEffects()
        {
        }

        public void RestoreMediaState()
        {
        }
    }
}
