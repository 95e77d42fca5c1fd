/*
 * Keeps the injected navigation service in a private field and exposes no commands or properties
 * of its own.
 */
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Gallevan.Mobile.Core.ViewModels
{
	public class MasterViewModel : MvxViewModel
	{
		private readonly IMvxNavigationService navigationService;

		public MasterViewModel(IMvxNavigationService navigationService)
		{
			this.navigationService = navigationService;
		}
	}
}
