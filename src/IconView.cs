




/*
 * Declares a view with two bindable properties, a foreground colour and a source string. Each has
 * a CLR wrapper that reads and writes the bindable value, so both can be set from XAML or by data
 * binding.
 */
using Xamarin.Forms;




namespace RenroFen



{
    public class IconView: View

    {
        /// <summary>
        /// An unset Foreground reads back as default(Color), the zero-valued struct, which is not
        /// the same value as Color.Default.
        /// </summary>
        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create(propertyName: "Foreground",
           returnType: typeof(Color), declaringType: typeof(IconView), defaultValue: default(Color));



        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }


        /// <summary>
        /// No default value is given, so an unset Source reads back as null.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(propertyName: "Source",
           returnType: typeof(string), declaringType: typeof(IconView));

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }



}
