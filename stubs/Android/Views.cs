// Stands in for Android's views, layouts, animations, graphics, window manager and display (Xamarin.Android), as
// AlertCenter uses them. Nothing is drawn: what a device would show a person is written on the console (each text a
// TextView is given; a view in the window shown or hidden). PostDelayed runs its work on the UI thread after the
// delay asked. The display is a phone's: 480x800 pixels at density 1.5 (240 dpi).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.Animations;

namespace Android
{
    public static class Resource
    {
        public static class Animation
        {
            public const int SlideInLeft = 17432578;
            public const int SlideOutRight = 17432579;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        Top = 48
    }

    public enum WindowManagerTypes
    {
        SystemAlert = 2003
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 8,
        NotTouchModal = 32
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class View : Java.Lang.Object
    {
        ViewStates visibility = ViewStates.Visible;
        IOnTouchListener touchListener;
        internal bool inWindow;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public View(Context context)
        {
        }

        public int Id { get; set; }

        public ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                if (inWindow && value != visibility)
                    Console.WriteLine("[Window] " + GetType().Name + (value == ViewStates.Visible ? " shown" : " hidden"));
                visibility = value;
            }
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        // A finger on the view: its touch listener gets the event.
        public bool DispatchTouchEvent(MotionEvent e)
        {
            // Only the touch listener is asked; when it returns false nothing else gets the event,
            // whereas Android then passes it to the view's own OnTouchEvent.
            return touchListener != null && touchListener.OnTouch(this, e);
        }

        public void SetBackgroundDrawable(Drawable d)
        {
        }

        /// <summary>
        /// Nothing moves and no animation ever ends in this stub.
        /// </summary>
        public void StartAnimation(Animation animation)
        {
        }

        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis)
        {
            Android.OS.Looper.Post(action.Run, delayMillis);
            return true;
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
            }
        }

        /// <summary>
        /// The child is not kept, so it never counts as in the window and its visibility changes
        /// are not printed; Android keeps children and shows them with their parent.
        /// </summary>
        public void AddView(View child)
        {
        }

        public void AddView(View child, LayoutParams @params)
        {
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams(int w, int h, WindowManagerTypes _type, WindowManagerFlags _flags, Format _format) : base(w, h)
        {
        }

        public GravityFlags Gravity { get; set; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 480;
            outMetrics.HeightPixels = 800;
            outMetrics.Density = 1.5f;
            outMetrics.Xdpi = 240f;
            outMetrics.Ydpi = 240f;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
        void AddView(View view, ViewGroup.LayoutParams @params);
    }

    // The window service of Context.GetSystemService.
    class WindowManagerService : Java.Lang.Object, IWindowManager
    {
        internal static WindowManagerService Instance = new WindowManagerService();

        public Display DefaultDisplay { get; } = new Display();

        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            view.inWindow = true;
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// Any id gives a new empty animation here; Android throws Resources.NotFoundException for
        /// an id it does not know.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            return new Animation();
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public enum LayoutRules
    {
        RightOf = 1,
        Below = 3,
        AlignBottom = 8
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h)
            {
            }

            public void AddRule(LayoutRules verb, int subject)
            {
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public void SetImageResource(int resId)
        {
        }
    }

    public class TextView : View
    {
        string text;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Console.WriteLine("[TextView] " + value);
            }
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public int A, R, G, B;

        public Color(int r, int g, int b, int a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
    }

    public class Typeface : Java.Lang.Object
    {
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    public enum Format
    {
        Translucent = -3
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class PaintDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();

        public void SetCornerRadius(float radius)
        {
        }
    }
}
