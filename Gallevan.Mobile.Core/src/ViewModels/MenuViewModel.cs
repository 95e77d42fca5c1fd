using MvvmCross.ViewModels;

namespace Gallevan.Mobile.Core.ViewModels
{
    /// <summary>
    /// The menu tab's view model; the menu holds no commands yet.
    /// </summary>
    public class MenuViewModel : MvxViewModel
    {
    }
}
