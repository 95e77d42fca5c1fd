using System.Collections.Generic;

namespace Gallevan.Mobile.Core.Helpers
{
    public static class ThresholdPickerHelper
    {
        /// <summary>
        /// Balances in dollars at which auto-reload charges the card; ReloadViewModel parses the
        /// chosen one as a number.
        /// </summary>
        public static List<string> GetThresholdList => new List<string> { "5", "10", "15", "20", "25" };
    }
}
