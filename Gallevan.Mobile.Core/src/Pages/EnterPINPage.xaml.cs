/*
 * Provides a four-box PIN entry screen shown with no navigation bar and no history entry. The
 * constructor builds the controls, wires one TextChanged handler per box and focuses the first
 * box. Each handler moves focus forward when its box gains text and back when it is emptied, then
 * rewrites the view model's PIN as the four boxes joined in order.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Gallevan.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gallevan.Mobile.Core.CustomRenderers;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
     [MvxContentPagePresentation(NoHistory = true)]
    public partial class EnterPINPage : MvxContentPage<EnterPINViewModel>
    {
        public EnterPINViewModel PinViewModel => ViewModel;
        public EnterPINPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // These subscriptions come after InitializeComponent, which creates Pin1 to Pin4;
            // before that call those fields would still be null.
            Pin1.TextChanged += Pin1_TextChanged;
            Pin2.TextChanged += Pin2_TextChanged;
            Pin3.TextChanged += Pin3_TextChanged;
            Pin4.TextChanged += Pin4_TextChanged;
            // The view model may not be attached yet while the page is being constructed, so the
            // reset is skipped in that case.
            if (PinViewModel != null)
            {
                PinViewModel.PIN = string.Empty;
            }

            Pin1.Focus();


        }

        /// <summary>
        /// The last box has no box after it, so filling it drops focus instead of moving on.
        /// </summary>
        void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (Pin4.Text.Length > 0)
            {
                Pin4.Unfocus();
            }
            else
            {
                Pin3.Focus();
            }
            if (PinViewModel != null)
            {
                // PIN is rebuilt from all four boxes on every edit, so boxes holding "1", "2", ""
                // and "" give a PIN of "12".
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
           
        }

        void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (Pin3.Text.Length > 0)
            {
                Pin4.Focus();
            }
            else
            {
                Pin2.Focus();
            }
            if (PinViewModel != null)
            {
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
          
        }

        void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (Pin2.Text.Length > 0)
            {
                Pin3.Focus();
            }
            else
            {
                Pin1.Focus();
            }
            if (PinViewModel != null)
            {
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
            
        }

        /// <summary>
        /// No box comes before Pin1, so clearing it leaves focus where it is.
        /// </summary>
        void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (Pin1.Text.Length > 0)
            {
                Pin2.Focus();
            }
            if (PinViewModel != null)
            {
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
            }
            
        }
    }
}
