// Stand-in for Mono.Android's Android.Graphics.Drawables: the drawable base.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; set; } = new Rect(0, 0, 0, 0);

        public abstract void Draw(Canvas canvas);
    }
}
