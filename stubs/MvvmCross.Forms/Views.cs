// Stand-in for MvvmCross.Forms' application and page base classes: a page holds its view model as
// its binding context and passes its appearing and disappearing on to it.
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }
}

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public class MvxContentPage : ContentPage, IMvxPage
    {
        private IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            ViewModel?.ViewDisappearing();
            base.OnDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxTabbedPage : TabbedPage, IMvxPage
    {
        private IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            ViewModel?.ViewDisappearing();
            base.OnDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    /// <summary>
    /// Empty in this stub, so a cell has only Forms' own BindingContext and lacks the view model
    /// and data context members of MvvmCross's MvxViewCell.
    /// </summary>
    public class MvxViewCell : ViewCell
    {
    }
}

namespace MvvmCross.Forms.Presenters.Attributes
{
    using System;

    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public bool Animated { get; set; } = true;
        public bool WrapInNavigationPage { get; set; } = true;
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxContentPagePresentationAttribute : MvxBasePresentationAttribute
    {
    }

    public enum TabbedPosition
    {
        Root,
        Tab
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxTabbedPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxTabbedPagePresentationAttribute(TabbedPosition position = TabbedPosition.Tab)
        {
            Position = position;
        }

        public TabbedPosition Position { get; }
    }

    public enum MasterDetailPosition
    {
        Root,
        Master,
        Detail
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxMasterDetailPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; }
    }
}
