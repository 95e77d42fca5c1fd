/*
 * Drives a Xamarin.Forms page for changing a PIN, made of three rows of four one-character
 * entries: the current PIN, the new PIN and its confirmation. The constructor builds the XAML,
 * shows a back button, recolours the app's main navigation bar and then wires a TextChanged
 * handler to every entry. Each handler moves focus forward when its box gains text and back one
 * box when it is emptied, and the last box of a row drops focus instead. Each handler then joins
 * its row's four boxes into PIN, NewPIN or ConfirmPIN on the view model, but only when the view
 * model is a ChangePinViewModel.
 */
using Gallevan.Mobile.Core.ViewModels;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ChangePinPage : MvxContentPage
    {
        /// <summary>
        /// Uses an `as` cast, so this is null when no view model is set or it has another type,
        /// which is why every write below is guarded.
        /// </summary>
        public ChangePinViewModel PinViewModel
            => ViewModel as ChangePinViewModel;
        public ChangePinPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);

            // The direct cast throws InvalidCastException unless the app's MainPage is a
            // NavigationPage. The colours are set on that shared navigation page, not on this
            // page, so they stay in effect after leaving here until something else changes them.
            var navigationPage = (NavigationPage)Application.Current.MainPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#F4890F");
            navigationPage.BarTextColor = Color.White;

            // Runs inside the constructor, so if the view model is not attached yet, the resets of
            // PIN, NewPIN and ConfirmPIN in this method are skipped.
            StartTextChangeEvents();
        }
        void StartTextChangeEvents()
        {
            //enable pin enty
            Pin1.TextChanged += Pin1_TextChanged; ;
            Pin2.TextChanged += Pin2_TextChanged; ;
            Pin3.TextChanged += Pin3_TextChanged; ;
            Pin4.TextChanged += Pin4_TextChanged;
            // Starts the current PIN empty instead of keeping whatever value the view model
            // already held.
            if (PinViewModel != null)
                PinViewModel.PIN = string.Empty;

            //enable new pin entry
            NewPin1.TextChanged += NewPin1_TextChanged;
            NewPin2.TextChanged += NewPin2_TextChanged;
            NewPin3.TextChanged += NewPin3_TextChanged;
            NewPin4.TextChanged += NewPin4_TextChanged;
            if (PinViewModel != null)
                PinViewModel.NewPIN = string.Empty;

            //enable confirm pin entry
            ConfirmPin1.TextChanged += ConfirmPin1_TextChanged;
            ConfirmPin2.TextChanged += ConfirmPin2_TextChanged;
            ConfirmPin3.TextChanged += ConfirmPin3_TextChanged;
            ConfirmPin4.TextChanged += ConfirmPin4_TextChanged;
            if (PinViewModel != null)
                PinViewModel.ConfirmPIN = string.Empty;
        }

        /// <summary>
        /// A character in the last box ends entry for the row by dropping focus, and emptying it
        /// sends the cursor back to Pin3.
        /// </summary>
        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            // IsNullOrEmpty already rules out length zero, so this branch is taken for any
            // non-empty text, including more than one character.
            if (!string.IsNullOrEmpty(Pin4.Text) && Pin4.Text.Length > 0)
            {
                //loose focus
                Pin4.Unfocus();
            }
            else //backspacing
            {
                Pin3.Focus();
            }
            // Null Text joins as an empty string, so with boxes "1", "2", null and null, PIN
            // becomes "12". Its length matches the number of filled boxes only while each box
            // holds one character.
            if (PinViewModel != null)
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
        }

        /// <summary>
        /// Middle boxes step forward on input and backward on clearing, which gives
        /// one-box-at-a-time typing and backspacing across the row.
        /// </summary>
        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Pin3.Text) && Pin3.Text.Length > 0)
            {
                Pin4.Focus();
            }
            else //backspacing
            {
                Pin2.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
        }

        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Pin2.Text) && Pin2.Text.Length > 0)
            {
                Pin3.Focus();
            }
            else //backspacing
            {
                Pin1.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
        }

        /// <summary>
        /// The first box has no backward step because there is no earlier box, so clearing it only
        /// updates PIN.
        /// </summary>
        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            //next box
            if (!string.IsNullOrEmpty(Pin1.Text) && Pin1.Text.Length > 0)
                Pin2.Focus();

            if (PinViewModel != null)
                PinViewModel.PIN = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text;
        }

        /// <summary>
        /// Same focus and joining rules as the current-PIN row, writing NewPIN from the NewPin
        /// boxes.
        /// </summary>
        private void NewPin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(NewPin4.Text) && NewPin4.Text.Length > 0)
            {
                //loose focus
                NewPin4.Unfocus();
            }
            else //backspacing
            {
                NewPin3.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.NewPIN = NewPin1.Text + NewPin2.Text + NewPin3.Text + NewPin4.Text;
        }

        private void NewPin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(NewPin3.Text) && NewPin3.Text.Length > 0)
            {
                NewPin4.Focus();
            }
            else //backspacing
            {
                NewPin2.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.NewPIN = NewPin1.Text + NewPin2.Text + NewPin3.Text + NewPin4.Text;
        }

        private void NewPin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(NewPin2.Text) && NewPin2.Text.Length > 0)
            {
                NewPin3.Focus();
            }
            else //backspacing
            {
                NewPin1.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.NewPIN = NewPin1.Text + NewPin2.Text + NewPin3.Text + NewPin4.Text;
        }

        /// <summary>
        /// Clearing the first new-PIN box leaves focus where it is, and typing moves it to NewPin2.
        /// </summary>
        private void NewPin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            //next box
            if (!string.IsNullOrEmpty(NewPin1.Text) && NewPin1.Text.Length > 0)
                NewPin2.Focus();

            if (PinViewModel != null)
                PinViewModel.NewPIN = NewPin1.Text + NewPin2.Text + NewPin3.Text + NewPin4.Text;
        }

        /// <summary>
        /// Same focus and joining rules again, writing ConfirmPIN from the ConfirmPin boxes.
        /// </summary>
        private void ConfirmPin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ConfirmPin4.Text) && ConfirmPin4.Text.Length > 0)
            {
                //loose focus
                ConfirmPin4.Unfocus();
            }
            else //backspacing
            {
                ConfirmPin3.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.ConfirmPIN = ConfirmPin1.Text + ConfirmPin2.Text + ConfirmPin3.Text + ConfirmPin4.Text;
        }

        private void ConfirmPin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ConfirmPin3.Text) && ConfirmPin3.Text.Length > 0)
            {
                ConfirmPin4.Focus();
            }
            else //backspacing
            {
                ConfirmPin2.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.ConfirmPIN = ConfirmPin1.Text + ConfirmPin2.Text + ConfirmPin3.Text + ConfirmPin4.Text;
        }

        private void ConfirmPin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ConfirmPin2.Text) && ConfirmPin2.Text.Length > 0)
            {
                ConfirmPin3.Focus();
            }
            else //backspacing
            {
                ConfirmPin1.Focus();
            }
            if (PinViewModel != null)
                PinViewModel.ConfirmPIN = ConfirmPin1.Text + ConfirmPin2.Text + ConfirmPin3.Text + ConfirmPin4.Text;
        }

        /// <summary>
        /// Typing moves focus to ConfirmPin2, and clearing only refreshes ConfirmPIN.
        /// </summary>
        private void ConfirmPin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            //next box
            if (!string.IsNullOrEmpty(ConfirmPin1.Text) && ConfirmPin1.Text.Length > 0)
                ConfirmPin2.Focus();

            if (PinViewModel != null)
                PinViewModel.ConfirmPIN = ConfirmPin1.Text + ConfirmPin2.Text + ConfirmPin3.Text + ConfirmPin4.Text;
        }
    }
}
