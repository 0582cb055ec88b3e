// Stand-in for Android's relative layout container (Android.Widget), written for this project.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// A layout container; the stand-in only holds its children.
    /// </summary>
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}
