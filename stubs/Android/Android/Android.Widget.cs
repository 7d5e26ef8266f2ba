// Stand-in for Mono.Android's Android.Widget: the image view.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }
}
