using System.Globalization;

namespace Gallevan.Mobile.Core.Services
{
    /// <summary>
    /// Contract for the injected localization service
    /// </summary>
    public interface ILocalizeService
    {
        /// <summary>
        /// Returns a CultureInfo that callers can pass straight to formatting and parsing.
        /// </summary>
        CultureInfo GetCurrentCultureInfo();
    }
}
