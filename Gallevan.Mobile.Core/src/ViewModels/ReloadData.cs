/*
 * Plain data record for one reload entry: its keyed ID, a description, the amount kept as text,
 * and a background color for display.
 */
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class ReloadData
    {
        [Key]
        public int ID { get; set; }
        public string Description { get; set; }
        public string Amount { get; set; }
        public Color BgColor { get; set; }
    }
}
