// Stand-in for Mono.Android's Android.Graphics: colours, paints, rectangles and a canvas that records what is drawn.
using System.Collections.Generic;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public float TextSize { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class Bitmap : Java.Lang.Object
    {
    }

    /// <summary>Records each drawing as a line, e.g. "circle #FF0000", "text 3 #FFFFFF".</summary>
    public class Canvas : Java.Lang.Object
    {
        public List<string> Drawn { get; } = new List<string>();

        /// <summary>
        /// This and DrawText record only text and colour, dropping coordinates, radius and size,
        /// unlike Android's Canvas, which paints pixels into its bitmap.
        /// </summary>
        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Drawn.Add($"circle {paint.Color}");

        public void DrawText(string text, float x, float y, Paint paint) => Drawn.Add($"text {text} {paint.Color}");
    }
}
