// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity that hosts the Forms application.
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        public static int ToolbarResource { get; set; }

        /// <summary>The application this activity shows.</summary>
        public Application Application { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ToolbarResource != 0)
                SetContentView(LayoutInflater.Inflate(ToolbarResource, null));
        }

        /// <summary>
        /// Only records the application; the real one also renders its main page.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            Application = application;
        }
    }
}
