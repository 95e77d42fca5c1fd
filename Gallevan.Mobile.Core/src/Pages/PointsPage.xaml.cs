/*
 * Code-behind for the points tab: it forwards tapped offer tiles to the view model and, on the
 * first appearance, rescales a fixed set of label and button fonts and trims header margins on
 * narrow screens. The FontSized flag limits this rescaling to one pass, because OnAppearing runs
 * again each time the tab is shown.
 */
using System;
using System.Text;

namespace Gallevan.Mobile.Core.Pages
{
    using Gallevan.Mobile.Core.Converters;
    using Gallevan.Mobile.Common.MobileApiModels;
    using Gallevan.Mobile.Core.CustomRenderers;

    using MvvmCross.Forms.Presenters.Attributes;

    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointsPage : MvvmCross.Forms.Views.MvxContentPage<PointsViewModel>
    {
        public PointsViewModel Viewmodel => ViewModel;

        public PointsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tapped items are cast with as, so an item that is not an AwardDetail reaches
        /// NavigateConfirm as null.
        /// </summary>
        private void OffersTilelistView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Viewmodel.NavigateConfirm(e.Item as AwardDetail);
        }

        bool fontSized = false;

        private bool FontSized
        {
            get
            {
                return this.fontSized;
            }

            set
            {
                // Skips the change notification when the value does not change.
                if (this.fontSized == value)
                {
                    return;
                }

                this.fontSized = value;
                this.OnPropertyChanged("FontSized");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Without this guard, each reappearance would feed the already converted sizes back
            // through the converter.
            if (!FontSized)
            {
                this.lblBalance.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblBalance.FontSize);
                this.lblHeader.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblHeader.FontSize);
                this.lblHeaderAdvantage.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblHeaderAdvantage.FontSize);
                this.lblHeaderjoin.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblHeaderjoin.FontSize);
                this.lblJoin.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblJoin.FontSize);
                this.lblmember.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblmember.FontSize);
                this.lblOffers.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblOffers.FontSize);
                this.lblYes.FontSize = ScreenSizeFontSizeConverter.Convert(this.lblYes.FontSize);

                this.btnmember.FontSize = ScreenSizeFontSizeConverter.Convert(this.btnmember.FontSize);

                // The flag is set inside the guarded block, so the margin step below also runs at
                // most once per page instance.
                FontSized = true;

                // Adjust the view if the screen is too small
                if (Device.Info.PixelScreenSize.Width < 800)
                {
                    // Screens narrower than 800 physical pixels drop both header margins to zero
                    // on all sides.
                    this.slHeader.Margin = 0;
                    this.slHeaderJoin.Margin = 0;
                }
            }
        }
    }
}
