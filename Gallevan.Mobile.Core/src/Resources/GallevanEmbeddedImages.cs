/*
 * Holds the embedded resource names of the app's images for use with Xamarin.Forms. Each name is
 * the assembly namespace, then the Resources.Images folder path, then the file name, all joined by
 * dots. If an image file is renamed or moved, its string here must change to match. A wrong name
 * is not caught at compile time.
 */
namespace Gallevan.Mobile.Core.Resources
{
    /// <summary>
    /// Constant variables containing URIs for all embedded images used in Xamarin.Forms
    /// </summary>
    public static class GallevanEmbeddedImages
    {
        public const string BACKGROUND_SOURCE = "Gallevan.Mobile.Core.Resources.Images.launch_background.png";
        public const string LOGO_SOURCE = "Gallevan.Mobile.Core.Resources.Images.logo.png";
        public const string EMAIL_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.email_icon.png";
        public const string PASSWORD_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.password_icon.png";
        public const string PAY_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.ic_pay_button.png";
        public const string OFFERS_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.ic_offers_button.png";
        public const string HOME_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.ic_home.png";
        public const string POINTS_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.ic_points.png";

        /// <summary>
        /// This is the green variant of the reload button icon and follows the same naming pattern
        /// as the constants above.
        /// </summary>
        public const string RELOAD_ICON_SOURCE = "Gallevan.Mobile.Core.Resources.Images.ic_reload_button_green.png";
    }
}
