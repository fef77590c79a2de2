// Stand-in for the Android platform: the Android.Views, Android.Widget, Android.Graphics and Android.Util members that
// PhoneListener.Droid calls. A toast shows as the line "TOAST <text>".
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(-1);
    }

    public class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5,
        }
    }

    public class Bitmap
    {
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The id is ignored in this stub and an empty bitmap comes back, whereas Android decodes
        /// the resource's image.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2,
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
    }

    public class View
    {
        public Drawable Background { get; } = new Drawable();
    }

    public class ViewGroup : View
    {
        readonly View[] children;

        internal ViewGroup(params View[] children)
        {
            this.children = children;
        }

        public int ChildCount => children.Length;

        public View GetChildAt(int index) => children[index];
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class TextView : View
    {
        internal TextView(string text)
        {
            Text = text;
        }

        internal string Text { get; }

        /// <summary>
        /// Text size and colour are ignored in this stub; on Android they change how the text is
        /// drawn.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        public void SetTextColor(Color color)
        {
        }
    }

    public class Toast
    {
        readonly TextView text;

        Toast(TextView text)
        {
            this.text = text;
            View = new ViewGroup(text);
        }

        public View View { get; }

        /// <summary>
        /// As on Android, a toast can only be made on a thread that has a looper.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) =>
            Looper.MyLooper() != null ? new Toast(new TextView(text)) : throw new InvalidOperationException("Can't toast on a thread that has not called Looper.prepare()");

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show() => Phone.Print("TOAST " + text.Text);
    }
}
