/*
 * Root application object of an MvvmCross Forms app, with its setup in paired XAML markup.
 */
namespace Gallevan.Mobile.Core {
    
    
    /// <summary>
    ///  The root class. 
    /// </summary>
    public partial class FormsApp : global::MvvmCross.Forms.Core.MvxFormsApplication {
        
        public FormsApp() {
            // Applies the paired XAML file's markup to this instance.
            this.InitializeComponent();
        }
    }
}
