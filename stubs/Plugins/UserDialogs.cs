// Stand-in for Acr.UserDialogs: a loading dialog whose state and title the phone's screen shows.
namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        UserDialogs() { }

        public static IUserDialogs Instance { get; } = new UserDialogs();
        public static bool IsLoading { get; private set; }
        public static string LoadingTitle { get; private set; }

        public static void Init(object activity) { }

        /// <summary>
        /// Only records the title and sets IsLoading, ignoring maskType; the library shows a
        /// progress dialog on screen.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingTitle = title;
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
        }
    }
}
