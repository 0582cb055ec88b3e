// Stand-in for Android's views, view container and activity window (Android.Views), written for this project.
using System.Collections.Generic;
using System;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// A thing on screen. The stand-in draws nothing; it keeps its id, visibility and system UI flags.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; }

        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;

        public StatusBarVisibility SystemUiVisibility { get; set; }

#pragma warning disable CS0067 // Only the system changes its bars, and nothing here does.
        public event EventHandler<SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange;
#pragma warning restore CS0067

        /// <summary>
        /// This view, or the view with the id below it.
        /// </summary>
        internal virtual View FindById(int id) => Id == id ? this : null;

        /// <summary>
        /// What the system bars show after a change.
        /// </summary>
        public class SystemUiVisibilityChangeEventArgs : EventArgs
        {
            public SystemUiVisibilityChangeEventArgs(StatusBarVisibility visibility)
            {
                Visibility = visibility;
            }

            public StatusBarVisibility Visibility { get; }
        }
    }

    /// <summary>
    /// An activity's window; its decor view carries the system UI flags.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new View(context);
        }

        public View DecorView { get; }
    }

    /// <summary>
    /// A view that holds child views.
    /// </summary>
    public abstract class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        internal void AddView(View child) => _children.Add(child);

        internal override View FindById(int id)
        {
            if (Id == id)
            {
                return this;
            }

            foreach (View child in _children)
            {
                View found = child.FindById(id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
