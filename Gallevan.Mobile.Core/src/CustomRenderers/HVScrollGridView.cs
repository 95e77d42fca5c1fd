/*
 * Shows one tile per item in a StackLayout inside a ScrollView, building every tile again from
 * scratch whenever the list may have changed. A rebuild runs when ItemsSource is assigned, when
 * ItemTemplate changes, and when an observed collection raises CollectionChanged. The ItemsSource
 * rebuild runs inside the property's coerce callback. Each tile's tap sets the two-way
 * SelectedItem before it runs SelectedCommand, so a bound view model sees the new selection inside
 * the command. ListOrientation and Spacing are passed on to the inner stack.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.CustomRenderers
{
    /// <summary>
    /// A scrolling row (or column) of tiles made from ItemTemplate, one per item. Tapping a tile makes
    /// its item the SelectedItem and then runs SelectedCommand.
    /// </summary>
    public class HVScrollGridView : ScrollView
    {
        /// <summary>
        /// Rebuild returns the list it was given, so the coercion leaves the stored value
        /// unchanged.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HVScrollGridView),
                coerceValue: (b, value) => ((HVScrollGridView)b).Rebuild((IEnumerable)value));

        /// <summary>
        /// Two-way by default, so a bound view model property receives the tapped item.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HVScrollGridView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedCommandProperty =
            BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(HVScrollGridView));

        /// <summary>
        /// Setting the template after the list still fills the tiles, since this rebuilds from the
        /// current ItemsSource; the two can be set in either order.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HVScrollGridView),
                propertyChanged: (b, o, n) => ((HVScrollGridView)b).Rebuild(((HVScrollGridView)b).ItemsSource));

        /// <summary>
        /// The callback runs only on a change, so the Horizontal default reaches the stack through
        /// _stack's own initializer, not through this property.
        /// </summary>
        public static readonly BindableProperty ListOrientationProperty =
            BindableProperty.Create(nameof(ListOrientation), typeof(StackOrientation), typeof(HVScrollGridView), StackOrientation.Horizontal,
                propertyChanged: (b, o, n) => ((HVScrollGridView)b)._stack.Orientation = (StackOrientation)n);

        /// <summary>
        /// The default of 6 is never pushed to _stack, which keeps its own spacing until Spacing is
        /// set.
        /// </summary>
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(HVScrollGridView), 6d,
                propertyChanged: (b, o, n) => ((HVScrollGridView)b)._stack.Spacing = (double)n);

        private readonly StackLayout _stack = new StackLayout { Orientation = StackOrientation.Horizontal };
        /// <summary>
        /// The one collection subscribed to; each rebuild drops it and takes the new list's, if
        /// that list raises change events.
        /// </summary>
        private INotifyCollectionChanged _observed;

        public HVScrollGridView()
        {
            // Scrolls both ways whatever ListOrientation is.
            Orientation = ScrollOrientation.Both;
            Content = _stack;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public StackOrientation ListOrientation
        {
            get => (StackOrientation)GetValue(ListOrientationProperty);
            set => SetValue(ListOrientationProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        /// <summary>
        /// Runs on every assignment of ItemsSource, also of the same list, since a view model may
        /// fill its list before raising it again.
        /// </summary>
        private IEnumerable Rebuild(IEnumerable items)
        {
            // Unsubscribing first keeps the handler from being attached twice when the same list
            // is assigned again.
            if (_observed != null)
                _observed.CollectionChanged -= OnCollectionChanged;
            _observed = items as INotifyCollectionChanged;
            if (_observed != null)
                _observed.CollectionChanged += OnCollectionChanged;

            _stack.Children.Clear();
            // With no list or no template the tiles stay cleared, but the subscription above is
            // kept, so a later change still rebuilds.
            if (items == null || ItemTemplate == null)
                return items;

            foreach (var item in items)
            {
                // The template must produce a View; a template that makes a cell fails this cast.
                var tile = (View)ItemTemplate.CreateContent();
                tile.BindingContext = item;
                var tapped = item;
                tile.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        SelectedItem = tapped;
                        // Runs the command with a null parameter, so the command learns the tapped
                        // item through SelectedItem, set one line earlier.
                        if (SelectedCommand?.CanExecute(null) ?? false)
                            SelectedCommand.Execute(null);
                    })
                });
                _stack.Children.Add(tile);
            }
            return items;
        }

        /// <summary>
        /// Any change (add, remove or reset) rebuilds every tile and subscribes to the same list
        /// again.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild(ItemsSource);
    }
}
