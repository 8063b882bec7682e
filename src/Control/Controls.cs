/*
 * Three controls: a WebView and an Entry subclass that add no members of their own, and a Grid
 * that builds its children from bound data. RepeaterView has no incremental updates: whenever
 * ItemsSource, ItemTemplate or NoOfColumns gets a new value, Populate throws away every child and
 * creates them all again from the template.
 */
using System.Collections;
using Xamarin.Forms;

namespace QuanoVio.Control
{
    /// <summary>
    /// The web view of the information pages.
    /// </summary>
    public class ExtendedWebView : WebView
    {
    }

    /// <summary>
    /// An entry drawn without its border.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }

    /// <summary>
    /// Lays out one view from ItemTemplate for each item of ItemsSource, NoOfColumns to a row.
    /// </summary>
    public class RepeaterView : Grid
    {
        /// <summary>
        /// Each property calls Populate when its value changes, so setting all three in turn can
        /// rebuild the grid up to three times. Only assigning a different collection triggers a
        /// rebuild; adding items to the current collection does not.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());
        public static readonly BindableProperty NoOfColumnsProperty = BindableProperty.Create(nameof(NoOfColumns), typeof(int), typeof(RepeaterView), 1, propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public int NoOfColumns
        {
            get { return (int)GetValue(NoOfColumnsProperty); }
            set { SetValue(NoOfColumnsProperty, value); }
        }

        void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            int i = 0;
            foreach (var item in ItemsSource)
            {
                // The template's root must be a View, or the cast throws.
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                // Items fill rows left to right: with NoOfColumns 3, the item at index 4 goes to
                // column 4 % 3 = 1 of row 4 / 3 = 1.
                Children.Add(view, i % NoOfColumns, i / NoOfColumns);
                i++;
            }
        }
    }
}
