// Stand-in for CocosSharp's actions, written for this project. An action only describes a change;
// each run of it, on any node, gets its own CCActionState, so one action object may run on
// several nodes, and again later.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CocosSharp
{
    /// <summary>
    /// A change that a node runs over time.
    /// </summary>
    public abstract class CCAction
    {
        protected CCAction()
        {
            Tag = CCNode.TagInvalid;
        }

        public int Tag { get; set; }

        protected internal abstract CCActionState StartAction(CCNode target);
    }

    /// <summary>
    /// One run of an action on one node.
    /// </summary>
    public abstract class CCActionState
    {
        protected CCActionState(CCAction action, CCNode target)
        {
            Action = action;
            Target = target;
        }

        public CCAction Action { get; }
        public CCNode Target { get; }
        public abstract bool IsDone { get; }

        internal bool Paused { get; set; }
        internal Action Completed { get; set; }

        protected internal abstract void Step(float dt);
    }

    /// <summary>
    /// An action with an end, after Duration seconds.
    /// </summary>
    public abstract class CCFiniteTimeAction : CCAction
    {
        protected CCFiniteTimeAction(float duration)
        {
            Duration = duration;
        }

        public float Duration { get; }

        internal CCFiniteTimeActionState Start(CCNode target)
        {
            return (CCFiniteTimeActionState)StartAction(target);
        }
    }

    /// <summary>
    /// A run of a finite action; Update takes the share of the duration that has passed, 0 to 1.
    /// </summary>
    public abstract class CCFiniteTimeActionState : CCActionState
    {
        private float _elapsed;
        private bool _done;

        protected CCFiniteTimeActionState(CCFiniteTimeAction action, CCNode target) : base(action, target)
        {
        }

        public override bool IsDone => _done;

        protected internal override void Step(float dt)
        {
            _elapsed += dt;
            float duration = ((CCFiniteTimeAction)Action).Duration;
            float time = duration > 0 ? Math.Min(1f, _elapsed / duration) : 1f;
            Update(time);
            _done = time >= 1f;
        }

        public abstract void Update(float time);
    }

    /// <summary>
    /// A run of an action that sets its end at once.
    /// </summary>
    internal class InstantActionState : CCFiniteTimeActionState
    {
        private readonly Action<CCNode> _apply;
        private bool _applied;

        public InstantActionState(CCFiniteTimeAction action, CCNode target, Action<CCNode> apply) : base(action, target)
        {
            _apply = apply;
        }

        public override void Update(float time)
        {
            if (time >= 1f && !_applied)
            {
                _applied = true;
                _apply(Target);
            }
        }
    }

    /// <summary>
    /// A run of an action that moves a value of the node from where it was to an end.
    /// </summary>
    internal class TweenActionState : CCFiniteTimeActionState
    {
        private readonly Action<CCNode, float> _update;

        public TweenActionState(CCFiniteTimeAction action, CCNode target, Action<CCNode, float> update) : base(action, target)
        {
            _update = update;
        }

        public override void Update(float time)
        {
            _update(Target, time);
        }
    }

    /// <summary>
    /// Calls a delegate.
    /// </summary>
    public class CCCallFunc : CCFiniteTimeAction
    {
        private readonly Action _function;

        public CCCallFunc(Action function) : base(0)
        {
            _function = function;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new InstantActionState(this, target, node => _function());
        }
    }

    /// <summary>
    /// Removes its node from its parent.
    /// </summary>
    public class CCRemoveSelf : CCFiniteTimeAction
    {
        private readonly bool _cleanup;

        public CCRemoveSelf(bool cleanup = true) : base(0)
        {
            _cleanup = cleanup;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new InstantActionState(this, target, node => node.RemoveFromParent(_cleanup));
        }
    }

    /// <summary>
    /// Waits.
    /// </summary>
    public class CCDelayTime : CCFiniteTimeAction
    {
        public CCDelayTime(float duration) : base(duration)
        {
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new TweenActionState(this, target, (node, time) => { });
        }
    }

    /// <summary>
    /// Moves the node by an offset. Moves stack: a move made by another action meanwhile is kept.
    /// </summary>
    public class CCMoveBy : CCFiniteTimeAction
    {
        private readonly CCPoint _delta;

        public CCMoveBy(float duration, CCPoint delta) : base(duration)
        {
            _delta = delta;
        }

        public CCMoveBy Reverse()
        {
            return new CCMoveBy(Duration, -_delta);
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new MoveState(this, target, _delta);
        }

        /// <summary>
        /// A run of a move, which carries along what else moved the node since its last step.
        /// </summary>
        internal class MoveState : CCFiniteTimeActionState
        {
            private readonly CCPoint _delta;
            private CCPoint _start;
            private CCPoint _previous;

            public MoveState(CCFiniteTimeAction action, CCNode target, CCPoint delta) : base(action, target)
            {
                _delta = delta;
                _start = _previous = target.Position;
            }

            public override void Update(float time)
            {
                _start += Target.Position - _previous;
                _previous = _start + _delta * time;
                Target.Position = _previous;
            }
        }
    }

    /// <summary>
    /// Moves the node to a point.
    /// </summary>
    public class CCMoveTo : CCFiniteTimeAction
    {
        private readonly CCPoint _end;

        public CCMoveTo(float duration, CCPoint position) : base(duration)
        {
            _end = position;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCMoveBy.MoveState(this, target, _end - target.Position);
        }
    }

    /// <summary>
    /// Multiplies the node's scale.
    /// </summary>
    public class CCScaleBy : CCFiniteTimeAction
    {
        private readonly float _scale;

        public CCScaleBy(float duration, float scale) : base(duration)
        {
            _scale = scale;
        }

        public CCScaleBy Reverse()
        {
            return new CCScaleBy(Duration, 1 / _scale);
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return ScaleState(this, target, target.ScaleX * _scale, target.ScaleY * _scale);
        }

        internal static CCActionState ScaleState(CCFiniteTimeAction action, CCNode target, float endX, float endY)
        {
            float startX = target.ScaleX;
            float startY = target.ScaleY;
            return new TweenActionState(action, target, (node, time) =>
            {
                node.ScaleX = startX + (endX - startX) * time;
                node.ScaleY = startY + (endY - startY) * time;
            });
        }
    }

    /// <summary>
    /// Scales the node to a scale.
    /// </summary>
    public class CCScaleTo : CCFiniteTimeAction
    {
        private readonly float _scale;

        public CCScaleTo(float duration, float scale) : base(duration)
        {
            _scale = scale;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return CCScaleBy.ScaleState(this, target, _scale, _scale);
        }
    }

    /// <summary>
    /// Turns the node clockwise by an angle in degrees.
    /// </summary>
    public class CCRotateBy : CCFiniteTimeAction
    {
        private readonly float _angle;

        public CCRotateBy(float duration, float angle) : base(duration)
        {
            _angle = angle;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            float start = target.Rotation;
            return new TweenActionState(this, target, (node, time) => node.Rotation = start + _angle * time);
        }
    }

    /// <summary>
    /// Fades the node's opacity to a value.
    /// </summary>
    public class CCFadeTo : CCFiniteTimeAction
    {
        private readonly byte _opacity;

        public CCFadeTo(float duration, byte opacity) : base(duration)
        {
            _opacity = opacity;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            float start = target.Opacity;
            return new TweenActionState(this, target, (node, time) => node.Opacity = (byte)Math.Round(start + (_opacity - start) * time));
        }
    }

    /// <summary>
    /// Fades the node out.
    /// </summary>
    public class CCFadeOut : CCFadeTo
    {
        public CCFadeOut(float duration) : base(duration, 0)
        {
        }
    }

    /// <summary>
    /// Fades the node in.
    /// </summary>
    public class CCFadeIn : CCFadeTo
    {
        public CCFadeIn(float duration) : base(duration, 255)
        {
        }
    }

    /// <summary>
    /// Shows a sprite's frames in turn.
    /// </summary>
    public class CCAnimate : CCFiniteTimeAction
    {
        public CCAnimate(CCAnimation animation) : base(animation.Duration)
        {
            Animation = animation;
        }

        public CCAnimation Animation { get; }

        public CCAnimate Reverse()
        {
            return new CCAnimate(new CCAnimation(Animation.Frames.Select(f => f.SpriteFrame).Reverse().ToList(), Animation.DelayPerUnit));
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            var frames = Animation.Frames;
            return new TweenActionState(this, target, (node, time) =>
            {
                var sprite = node as CCSprite;
                if (sprite != null && frames.Count > 0)
                {
                    sprite.SpriteFrame = frames[Math.Min(frames.Count - 1, (int)(time * frames.Count))].SpriteFrame;
                }
            });
        }
    }

    /// <summary>
    /// Runs an action with its time eased in: slow at first.
    /// </summary>
    public class CCEaseIn : CCFiniteTimeAction
    {
        private readonly CCFiniteTimeAction _inner;
        private readonly float _rate;

        public CCEaseIn(CCFiniteTimeAction action, float rate) : base(action.Duration)
        {
            _inner = action;
            _rate = rate;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            var inner = _inner.Start(target);
            return new TweenActionState(this, target, (node, time) => inner.Update((float)Math.Pow(time, _rate)));
        }
    }

    /// <summary>
    /// Runs an action with its time eased out: slow at the end.
    /// </summary>
    public class CCEaseOut : CCFiniteTimeAction
    {
        private readonly CCFiniteTimeAction _inner;
        private readonly float _rate;

        public CCEaseOut(CCFiniteTimeAction action, float rate) : base(action.Duration)
        {
            _inner = action;
            _rate = rate;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            var inner = _inner.Start(target);
            return new TweenActionState(this, target, (node, time) => inner.Update((float)Math.Pow(time, 1 / _rate)));
        }
    }

    /// <summary>
    /// Runs actions one after another; each starts from where the one before left the node.
    /// </summary>
    public class CCSequence : CCFiniteTimeAction
    {
        private readonly CCFiniteTimeAction[] _actions;

        public CCSequence(params CCFiniteTimeAction[] actions) : base(actions.Sum(a => a.Duration))
        {
            _actions = actions;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            int index = 0;
            float startTime = 0;
            CCFiniteTimeActionState current = null;
            return new TweenActionState(this, target, (node, time) =>
            {
                float now = time * Duration;
                while (index < _actions.Length)
                {
                    var action = _actions[index];
                    current = current ?? action.Start(node);
                    float local = action.Duration > 0 ? (now - startTime) / action.Duration : (now >= startTime ? 1f : 0f);
                    if (local < 1f && time < 1f)
                    {
                        current.Update(Math.Max(0f, local));
                        return;
                    }
                    current.Update(1f);
                    startTime += action.Duration;
                    current = null;
                    index++;
                }
            });
        }
    }

    /// <summary>
    /// Runs actions side by side; it lasts as long as the longest.
    /// </summary>
    public class CCParallel : CCFiniteTimeAction
    {
        private readonly CCFiniteTimeAction[] _actions;

        public CCParallel(params CCFiniteTimeAction[] actions) : base(actions.Max(a => a.Duration))
        {
            _actions = actions;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            var states = _actions.Select(a => a.Start(target)).ToArray();
            var finished = new bool[states.Length];
            return new TweenActionState(this, target, (node, time) =>
            {
                float now = time * Duration;
                for (int i = 0; i < states.Length; i++)
                {
                    if (finished[i])
                    {
                        continue;
                    }
                    float duration = _actions[i].Duration;
                    float local = duration > 0 && time < 1f ? Math.Min(1f, now / duration) : 1f;
                    states[i].Update(local);
                    finished[i] = local >= 1f;
                }
            });
        }
    }

    /// <summary>
    /// Runs an action a number of times, each run starting from where the last left the node.
    /// </summary>
    public class CCRepeat : CCFiniteTimeAction
    {
        private readonly CCFiniteTimeAction _inner;
        private readonly uint _times;

        public CCRepeat(CCFiniteTimeAction action, uint times) : base(action.Duration * times)
        {
            _inner = action;
            _times = times;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            uint completed = 0;
            var current = _inner.Start(target);
            return new TweenActionState(this, target, (node, time) =>
            {
                float total = time * _times;
                while (completed < _times && (total >= completed + 1 || time >= 1f))
                {
                    current.Update(1f);
                    completed++;
                    if (completed < _times)
                    {
                        current = _inner.Start(node);
                    }
                }
                if (completed < _times)
                {
                    current.Update(total - completed);
                }
            });
        }
    }

    /// <summary>
    /// Runs an action, or a sequence of actions, again and again; it never ends.
    /// </summary>
    public class CCRepeatForever : CCFiniteTimeAction
    {
        private readonly CCFiniteTimeAction _inner;

        public CCRepeatForever(params CCFiniteTimeAction[] actions) : base(float.PositiveInfinity)
        {
            _inner = actions.Length == 1 ? actions[0] : new CCSequence(actions);
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new RepeatForeverState(this, target, _inner);
        }

        /// <summary>
        /// A run that restarts its inner action each time it ends.
        /// </summary>
        private class RepeatForeverState : CCActionState
        {
            private readonly CCFiniteTimeAction _inner;
            private CCFiniteTimeActionState _current;
            private float _elapsed;

            public RepeatForeverState(CCAction action, CCNode target, CCFiniteTimeAction inner) : base(action, target)
            {
                _inner = inner;
                _current = inner.Start(target);
            }

            public override bool IsDone => false;

            protected internal override void Step(float dt)
            {
                _elapsed += dt;
                float duration = _inner.Duration;
                while (duration > 0 && _elapsed >= duration)
                {
                    _current.Update(1f);
                    _elapsed -= duration;
                    _current = _inner.Start(Target);
                }
                _current.Update(duration > 0 ? _elapsed / duration : 1f);
            }
        }
    }
}
