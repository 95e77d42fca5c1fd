using Xamarin.Forms;

namespace Gallevan.Mobile.Core.CustomRenderers
{
    /// <summary>
    /// An entry whose platform renderer draws no border.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }

    /// <summary>
    /// The sign-in screens' entry, styled by its platform renderer.
    /// </summary>
    public class GallevanTextEntry : Entry
    {
    }

    /// <summary>
    /// The form screens' entry, styled by its platform renderer.
    /// </summary>
    public class GallevanInputTextEntry : Entry
    {
    }

    /// <summary>
    /// A web view that opens Url by posting Field (form-encoded) to it; the post is its platform
    /// renderer's work.
    /// </summary>
    public class GallevanWebView : WebView
    {
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(GallevanWebView));

        public static readonly BindableProperty FieldProperty =
            BindableProperty.Create(nameof(Field), typeof(string), typeof(GallevanWebView));

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public string Field
        {
            get => (string)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }
    }

    /// <summary>
    /// A stack layout whose platform renderer paints a gradient from StartColor to EndColor.
    /// </summary>
    public class GradientStackLayout : StackLayout
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientStackLayout), Color.Default);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientStackLayout), Color.Default);

        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }
    }

    /// <summary>
    /// The offers and rewards list, drawn as tiles by its platform renderer.
    /// </summary>
    public class OffersTilelistView : ListView
    {
    }

    /// <summary>
    /// The tabbed page whose tab bar the platform renderer restyles.
    /// </summary>
    public class ExtendedTabbedPage : MvvmCross.Forms.Views.MvxTabbedPage
    {
    }

    /// <summary>
    /// A form cell: the Field label beside an entry bound to Text, the label taking
    /// LabelWidthPercent of the row.
    /// </summary>
    public class PasswordEntryCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PasswordEntryCell), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(PasswordEntryCell), false);

        public static readonly BindableProperty FieldProperty =
            BindableProperty.Create(nameof(Field), typeof(string), typeof(PasswordEntryCell));

        public static readonly BindableProperty LabelWidthPercentProperty =
            BindableProperty.Create(nameof(LabelWidthPercent), typeof(double), typeof(PasswordEntryCell), 0.3d,
                propertyChanged: (b, o, n) => ((PasswordEntryCell)b).SetColumns());

        private readonly Grid _grid;

        public PasswordEntryCell()
        {
            var label = new Label { VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 0, 0, 0) };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Field), source: this));
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Field), source: this));

            _grid = new Grid();
            SetColumns();
            _grid.Children.Add(label, 0, 0);
            _grid.Children.Add(entry, 1, 0);
            View = _grid;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public string Field
        {
            get => (string)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        public double LabelWidthPercent
        {
            get => (double)GetValue(LabelWidthPercentProperty);
            set => SetValue(LabelWidthPercentProperty, value);
        }

        private void SetColumns()
        {
            if (_grid == null)
                return;
            _grid.ColumnDefinitions.Clear();
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(LabelWidthPercent, GridUnitType.Star) });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1 - LabelWidthPercent, GridUnitType.Star) });
        }
    }
}
