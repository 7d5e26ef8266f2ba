/*
 * Holds menu entry data: a title, icon, target URL and visibility flags, plus colors and font
 * weight that raise PropertyChanged so bound cells restyle. SetColors switches an item between its
 * selected and normal look, and RootPage calls it as the selection moves. Colors are read from
 * application resources, so those resources must be loaded before any item is created.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace RenroFen
{
    public class MenuItem : INotifyPropertyChanged
    {
        Color _backgroundColor = (Color)Application.Current.Resources["MenuBackgroundColor"];
        Color _textColor = (Color)Application.Current.Resources["MenuTextColor"];
        FontAttributes _fontAttribute;

        public string Title { get; set; }
        public string IconSource { get; set; }
        public string TargetUrl { get; set; }
        public bool ShowInHome { get; set; }
        public bool Hidden { get; set; }
        public object[] Args { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColor"));
                }
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("TextColor"));
                }
            }
        }

        public FontAttributes FontAttribute
        {
            get => _fontAttribute;
            set
            {
                _fontAttribute = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("FontAttribute"));
                }
            }
        }

        /// <summary>
        /// When selected, the text becomes PrimaryColor and, on iOS only, bold; the background is
        /// left as it was. When unselected, background, text color and weight all return to the
        /// menu defaults.
        /// </summary>
        public void SetColors(bool isSelected)
        {
            if (isSelected)
            {
                TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                if (Device.RuntimePlatform == Device.iOS)
                {
                    FontAttribute = FontAttributes.Bold;
                }
            }
            else
            {
                BackgroundColor = (Color)Application.Current.Resources["MenuBackgroundColor"];
                TextColor = (Color)Application.Current.Resources["MenuTextColor"];
                FontAttribute = FontAttributes.None;
            }
        }
    }
}
