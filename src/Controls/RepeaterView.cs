/*
 * A StackLayout that rebuilds its children whenever ItemsSource or ItemTemplate is set, creating
 * one templated view per item and binding it to that item.
 */
using System.Collections;
using Xamarin.Forms;

namespace DorroLix.Controls
{
    /// <summary>A stack that shows the view of its ItemTemplate's ViewCell once per item of ItemsSource.</summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null, propertyChanged: Refresh);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null, propertyChanged: Refresh);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Both properties share this handler, so setting either one clears and rebuilds every
        /// child; only a new ItemsSource value triggers it, not changes inside the same collection.
        /// </summary>
        static void Refresh(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            repeater.Children.Clear();
            // Until both are set there is nothing to build, so the stack stays empty.
            if (repeater.ItemsSource == null || repeater.ItemTemplate == null)
                return;
            foreach (var item in repeater.ItemsSource)
            {
                // The template must produce a ViewCell, whose View is the child that gets added.
                var view = ((ViewCell)repeater.ItemTemplate.CreateContent()).View;
                view.BindingContext = item;
                repeater.Children.Add(view);
            }
        }
    }
}
