// Stand-in for PanCardView: a carousel of items, one shown at a time from ItemTemplate at SelectedIndex.
using System.Collections;
using Xamarin.Forms;

namespace PanCardView
{
    /// <summary>
    /// Draws nothing and cannot be swiped, so SelectedIndex changes only when code or a binding
    /// sets it, while PanCardView's carousel moves on swipes.
    /// </summary>
    public class CarouselView : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselView),
                propertyChanged: (b, o, n) => ((CarouselView)b).SelectedIndex = ((CarouselView)b).SelectedIndex);
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
                coerceValue: (b, v) => Clamp((int)v, ((CarouselView)b).ItemsSource));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView));

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        static int Clamp(int index, IList items) =>
            index < 0 ? 0 : items != null && items.Count > 0 && index >= items.Count ? items.Count - 1 : index;
    }
}
