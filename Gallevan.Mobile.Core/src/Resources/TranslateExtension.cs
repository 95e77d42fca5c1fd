using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Resources
{
    /// <summary>
    /// {res:Translate Key}: the AppResources string for Key in the app's culture.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text == null ? string.Empty : AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
        }
    }
}
