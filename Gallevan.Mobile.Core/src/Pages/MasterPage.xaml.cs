/*
 * MvvmCross shows this page in the master pane of a master-detail layout, with its content built
 * from compiled XAML.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace Gallevan.Mobile.Core.Pages
{
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class MasterPage : MvxContentPage
	{
		public MasterPage()
		{
			// Builds the elements declared in the XAML; without this call the page stays empty.
			InitializeComponent();
		}
	}
}
