/*
 * Adjusts the pay tab's layout once, on its first appearance: the balance and header labels get
 * font sizes scaled by ScreenSizeFontSizeConverter, and the header margin is cleared on narrow
 * screens. A private flag records that this has been done so later appearances leave the layout
 * alone.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Gallevan.Mobile.Core.Converters;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false, NoHistory = true)]
    public partial class PayPage
    {
        public PayPage()
        {
            InitializeComponent();
        }

        #region Properties

        private bool fontSized = false;
        private bool FontSized
        {
            get { return fontSized; }
            set
            {
                if (fontSized == value)
                    return;

                fontSized = value;
                OnPropertyChanged(nameof(FontSized));
            }
        }

        #endregion

        #region OnAppearing

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Without this guard, every return to the tab would convert the already converted
            // sizes again, compounding the scaling.
            if (!FontSized)
            {
                // Resize Font Sizes in order to display in
                // different screens much more effiently.
                lblBalance.FontSize = ScreenSizeFontSizeConverter.Convert(lblBalance.FontSize);
                lblHeader.FontSize = ScreenSizeFontSizeConverter.Convert(lblHeader.FontSize);

                FontSized = true;

                // Find Small Devices and remove Header Margin
                if (Device.Info.PixelScreenSize.Width < 800)
                {
                    slHeader.Margin = 0;
                }
            }
        }

        #endregion
    }
}
