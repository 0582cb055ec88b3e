// Stand-in for CocosSharp's scene graph node, written for this project.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CocosSharp
{
    /// <summary>
    /// A node of the scene graph: its place, size and look, its children, and the actions,
    /// schedules and touch listeners that run on it while its scene runs.
    /// </summary>
    public class CCNode : IDisposable
    {
        public const int TagInvalid = -1;

        private readonly List<CCNode> _children = new List<CCNode>();
        private readonly List<CCActionState> _actionStates = new List<CCActionState>();
        private readonly List<ScheduledCallback> _schedules = new List<ScheduledCallback>();
        private readonly List<CCEventListener> _listeners = new List<CCEventListener>();
        private CCPoint _position;
        private CCSize _contentSize;

        internal CCScene _scene;
        internal bool _actionsPaused;

        public CCNode()
        {
            Tag = TagInvalid;
            Visible = true;
            Opacity = 255;
            Color = CCColor3B.White;
            ScaleX = 1;
            ScaleY = 1;
        }

        public CCNode Parent { get; private set; }

        /// <summary>
        /// A copy in drawing order, so callers may add and remove children while they go through it.
        /// </summary>
        public IReadOnlyList<CCNode> Children => _children.ToArray();

        public int Tag { get; set; }
        internal int ZOrder { get; private set; }
        public bool Visible { get; set; }
        public virtual byte Opacity { get; set; }
        public virtual CCColor3B Color { get; set; }
        public virtual CCPoint AnchorPoint { get; set; }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }

        /// <summary>
        /// Degrees, clockwise.
        /// </summary>
        public float Rotation { get; set; }

        public CCPoint Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public float PositionX
        {
            get { return _position.X; }
            set { _position.X = value; }
        }

        public float PositionY
        {
            get { return _position.Y; }
            set { _position.Y = value; }
        }

        public float Scale
        {
            get { return ScaleX; }
            set { ScaleX = ScaleY = value; }
        }

        public virtual CCSize ContentSize
        {
            get { return _contentSize; }
            set { _contentSize = value; }
        }

        public CCSize ScaledContentSize => new CCSize(ContentSize.Width * ScaleX, ContentSize.Height * ScaleY);

        public CCGameView GameView => _scene?._gameView;

        public CCDirector Director => GameView?.Director;

        /// <summary>
        /// The design resolution once the node is in a scene; empty before.
        /// </summary>
        public CCRect VisibleBoundsWorldspace => _scene == null ? CCRect.Zero : new CCRect(0, 0, _scene._gameView.DesignResolution.Width, _scene._gameView.DesignResolution.Height);

        /// <summary>
        /// The box in the parent's space.
        /// </summary>
        public CCRect BoundingBox => CCRect.Enclosing(Array.ConvertAll(LocalCorners(), ToParentSpace));

        /// <summary>
        /// The box carried through every ancestor below the node's layer; the layer's own place is
        /// not part of it, as each layer has its own camera.
        /// </summary>
        public CCRect BoundingBoxTransformedToWorld
        {
            get
            {
                var corners = Array.ConvertAll(LocalCorners(), ToParentSpace);
                for (var node = Parent; node != null && !(node is CCLayer) && !(node is CCScene); node = node.Parent)
                {
                    corners = Array.ConvertAll(corners, node.ToParentSpace);
                }
                return CCRect.Enclosing(corners);
            }
        }

        /// <summary>
        /// Layers and scenes place their lower-left corner at their position, whatever the anchor.
        /// </summary>
        internal virtual bool IgnoresAnchorPoint => false;

        private CCPoint[] LocalCorners()
        {
            var size = ContentSize;
            return new[] { new CCPoint(0, 0), new CCPoint(size.Width, 0), new CCPoint(0, size.Height), new CCPoint(size.Width, size.Height) };
        }

        private CCPoint ToParentSpace(CCPoint point)
        {
            var anchor = IgnoresAnchorPoint ? CCPoint.Zero : new CCPoint(AnchorPoint.X * ContentSize.Width, AnchorPoint.Y * ContentSize.Height);
            float x = (point.X - anchor.X) * ScaleX;
            float y = (point.Y - anchor.Y) * ScaleY;
            double radians = -Rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new CCPoint(x * cos - y * sin + _position.X, x * sin + y * cos + _position.Y);
        }

        #region Children

        public void AddChild(CCNode child)
        {
            AddChild(child, child.ZOrder, child.Tag);
        }

        public void AddChild(CCNode child, int zOrder)
        {
            AddChild(child, zOrder, child.Tag);
        }

        public void AddChild(CCNode child, int zOrder, int tag)
        {
            child.ZOrder = zOrder;
            child.Tag = tag;
            int index = _children.FindIndex(c => c.ZOrder > zOrder);
            _children.Insert(index < 0 ? _children.Count : index, child);
            child.Parent = this;

            if (_scene != null)
            {
                child.JoinScene(_scene);
            }
        }

        public void RemoveFromParent(bool cleanup = false)
        {
            Parent?.RemoveChild(this, cleanup);
        }

        private void RemoveChild(CCNode child, bool cleanup)
        {
            if (!_children.Remove(child))
            {
                return;
            }
            child.Parent = null;
            child.LeaveScene();
            if (cleanup)
            {
                child.Cleanup();
            }
        }

        public void RemoveAllChildren(bool cleanup = true)
        {
            foreach (var child in Children)
            {
                RemoveChild(child, cleanup);
            }
        }

        public void RemoveAllChildrenByTag(int tag, bool cleanup = true)
        {
            foreach (var child in Children)
            {
                if (child.Tag == tag)
                {
                    RemoveChild(child, cleanup);
                }
            }
        }

        /// <summary>
        /// Sets the scene on the whole subtree, then runs AddedToScene on each node, parents first.
        /// </summary>
        private void JoinScene(CCScene scene)
        {
            ForEachInTree(node => node._scene = scene);
            ForEachInTree(node => node.AddedToScene());
        }

        private void LeaveScene()
        {
            ForEachInTree(node => node._scene = null);
        }

        internal void ForEachInTree(Action<CCNode> action)
        {
            action(this);
            foreach (var child in Children)
            {
                child.ForEachInTree(action);
            }
        }

        /// <summary>
        /// Runs each time the node, or an ancestor, joins a tree that reaches a scene.
        /// </summary>
        protected virtual void AddedToScene()
        {
        }

        public virtual void OnEnter()
        {
            foreach (var child in Children)
            {
                child.OnEnter();
            }
        }

        public virtual void OnExit()
        {
            foreach (var child in Children)
            {
                child.OnExit();
            }
        }

        /// <summary>
        /// Ends the actions and schedules of the node and its subtree.
        /// </summary>
        internal void Cleanup()
        {
            ForEachInTree(node =>
            {
                node._actionStates.Clear();
                node._schedules.Clear();
            });
        }

        public virtual void Dispose()
        {
            Cleanup();
        }

        public virtual void Update(float dt)
        {
        }

        #endregion

        #region Actions

        public CCActionState RunAction(CCAction action)
        {
            var state = action.StartAction(this);
            _actionStates.Add(state);
            return state;
        }

        public CCActionState RunActions(params CCFiniteTimeAction[] actions)
        {
            return RunAction(actions.Length == 1 ? actions[0] : new CCSequence(actions));
        }

        public void AddAction(CCAction action, bool paused = false)
        {
            RunAction(action).Paused = paused;
        }

        /// <summary>
        /// The task completes on the game loop's thread when the action ends.
        /// </summary>
        public Task RunActionAsync(CCAction action)
        {
            var completion = new TaskCompletionSource<bool>();
            RunAction(action).Completed = () => completion.TrySetResult(true);
            return completion.Task;
        }

        public CCActionState GetActionState(int tag)
        {
            return _actionStates.Find(s => s.Action.Tag == tag);
        }

        public void StopAction(CCActionState state)
        {
            if (state != null)
            {
                _actionStates.Remove(state);
            }
        }

        public void StopAllActions()
        {
            _actionStates.Clear();
        }

        internal bool HasActions => _actionStates.Count > 0;

        internal void StepActions(float dt)
        {
            if (_actionsPaused)
            {
                return;
            }
            foreach (var state in _actionStates.ToArray())
            {
                if (state.Paused || !_actionStates.Contains(state))
                {
                    continue;
                }
                state.Step(dt);
                if (state.IsDone)
                {
                    _actionStates.Remove(state);
                    state.Completed?.Invoke();
                }
            }
        }

        #endregion

        #region Schedules

        public void Schedule(Action<float> selector, float interval)
        {
            _schedules.Add(new ScheduledCallback(selector, interval, false));
        }

        public void ScheduleOnce(Action<float> selector, float delay)
        {
            _schedules.Add(new ScheduledCallback(selector, delay, true));
        }

        internal void StepSchedules(float dt)
        {
            foreach (var schedule in _schedules.ToArray())
            {
                if (!_schedules.Contains(schedule))
                {
                    continue;
                }
                schedule.Elapsed += dt;
                // A small margin, so a 1/60 s schedule fires on every 1/60 s frame despite rounding.
                if (schedule.Elapsed + 0.0001f < schedule.Interval)
                {
                    continue;
                }
                float elapsed = schedule.Elapsed;
                schedule.Elapsed = 0;
                if (schedule.Once)
                {
                    _schedules.Remove(schedule);
                }
                schedule.Selector(elapsed);
            }
        }

        /// <summary>
        /// A callback run every interval, or once after it, while the node's scene runs.
        /// </summary>
        private class ScheduledCallback
        {
            public ScheduledCallback(Action<float> selector, float interval, bool once)
            {
                Selector = selector;
                Interval = interval;
                Once = once;
            }

            public Action<float> Selector { get; }
            public float Interval { get; }
            public bool Once { get; }
            public float Elapsed { get; set; }
        }

        #endregion

        #region Touches

        /// <summary>
        /// The listener hears touches while the given node is in the running scene.
        /// </summary>
        public void AddEventListener(CCEventListener listener, CCNode node)
        {
            node._listeners.Add(listener);
        }

        /// <summary>
        /// Each node's listeners in drawing order: children below zero first, then the node, then
        /// the rest of its children.
        /// </summary>
        internal void CollectListenersInDrawOrder(List<(CCNode, CCEventListener)> into)
        {
            var children = Children;
            int i = 0;
            for (; i < children.Count && children[i].ZOrder < 0; i++)
            {
                children[i].CollectListenersInDrawOrder(into);
            }
            foreach (var listener in _listeners)
            {
                into.Add((this, listener));
            }
            for (; i < children.Count; i++)
            {
                children[i].CollectListenersInDrawOrder(into);
            }
        }

        #endregion
    }
}
