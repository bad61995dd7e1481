// Stand-in for the Android views the custom renderers style: View, TextView, EditText, Button and
// SearchView, with the drawables, colours and flags they set.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        public static Color Transparent => new Color(0);

        public static implicit operator int(Color color) => color.ToArgb;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb)
        {
            Color = argb;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// The id of a named resource, the same on every call; 0 when no name is given.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id))
                    ids[name] = id = 0x01020000 + ids.Count;
                return id;
            }
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        CenterVertical = 16,
        Center = 17
    }

    public enum TextAlignment
    {
        Inherit,
        Gravity
    }

    public class View
    {
        readonly Dictionary<int, View> children = new Dictionary<int, View>();

        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public int BackgroundColor { get; private set; }
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public TextAlignment TextAlignment { get; set; }
        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            BackgroundColor = color;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            Padding = (left, top, right, bottom);
        }

        /// <summary>
        /// The child view with that id; a view inflated from the platform layout has them all.
        /// </summary>
        public View FindViewById(int id)
        {
            if (!children.TryGetValue(id, out var view))
                children[id] = view = new View();
            return view;
        }
    }
}

namespace Android.Text
{
    public enum JustificationMode
    {
        None,
        InterWord
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
        public string Hint { get; set; }
        public float TextSize { get; set; } = 14;
        public Android.Views.GravityFlags Gravity { get; set; }
        public Android.Text.JustificationMode JustificationMode { get; set; }
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class SearchView : Android.Views.View
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Resource ids are fixed at build time here, so there is nothing to refresh.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
