/*
 * A Button subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace RenroFen
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
        }
    }
}
