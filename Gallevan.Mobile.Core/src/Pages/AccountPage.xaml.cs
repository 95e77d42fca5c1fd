/*
 * Account tab page that, on its first appearance, scales three labels' font sizes for the screen.
 * On screens narrower than 800 pixels it also removes margins from the header and three images and
 * makes those images fill their bounds. The FontSized flag keeps all of this to a single run.
 */
using System;
using Gallevan.Mobile.Core.Converters;
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false, NoHistory = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountPage : MvxContentPage<AccountViewModel>
	{
        private bool fontSized;
        
	    public AccountPage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// Assigning the value it already holds raises no PropertyChanged notification.
        /// </summary>
        private bool FontSized
        {
            set
            {
                if (fontSized == value)
                {
                    return;
                }

                fontSized = value;
                OnPropertyChanged("FontSized");
            }
            get
            {
                return fontSized;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The converter takes each label's current size as input, so running it on every
            // appearance would compound the scaling.
            if (!FontSized)
            {
                lblBalance.FontSize = ScreenSizeFontSizeConverter.Convert(lblBalance.FontSize);
                lblHeader.FontSize = ScreenSizeFontSizeConverter.Convert(lblHeader.FontSize);
                lblHeaderaccount.FontSize = ScreenSizeFontSizeConverter.Convert(lblHeaderaccount.FontSize);
                // The narrow-screen layout below sits inside this guard, so it too is applied only
                // on the first appearance.
                FontSized = true;

                // PixelScreenSize is measured in physical pixels, not device-independent units.
                if (Device.Info.PixelScreenSize.Width < 800)
                {
                    slHeader.Margin = new Thickness(0);
                    img5.Margin = new Thickness(0);
                    img5.Aspect = Aspect.AspectFill;
                    img6.Margin = new Thickness(0);
                    img6.Aspect = Aspect.AspectFill;
                    img7.Margin = new Thickness(0);
                    img7.Aspect = Aspect.AspectFill;
                }
            }
        }
	}
}
