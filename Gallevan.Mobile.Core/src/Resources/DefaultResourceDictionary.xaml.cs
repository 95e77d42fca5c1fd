using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Resources
{
    /// <summary>
    /// XAML Code-Behind Class for <see cref="DefaultResourceDictionary"/>
    /// </summary>
    public partial class DefaultResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// <see cref="DefaultResourceDictionary"/> constructor.
        /// </summary>
        public DefaultResourceDictionary()
        {
            // Loads the resources defined in the XAML file; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
