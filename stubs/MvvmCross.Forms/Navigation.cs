// Stand-in for MvvmCross.Forms' navigation service, presenter and setup. A view model is built by
// the locator (constructor injection), prepared, started with Initialize, and shown in its page
// (XxxViewModel -> Pages.XxxPage) as the page's presentation attribute says. All page work runs on
// the main thread, and the pages that come into view or leave it get their appearing and
// disappearing calls, as a platform's renderers would send them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLocator _locator;
        private List<Page> _shown = new List<Page>();

        public MvxFormsNavigationService(IMvxViewModelLocator locator)
        {
            _locator = locator;
        }

        private static NavigationPage Root => (NavigationPage)Application.Current.MainPage;

        public Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Show(typeof(TViewModel), vm => vm.Prepare());
        }

        public Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            return Show(typeof(TViewModel), vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                foreach (var tabbed in Root.Navigation.NavigationStack.OfType<TabbedPage>())
                {
                    var tab = tabbed.Children.FirstOrDefault(p => (p as IMvxPage)?.ViewModel == viewModel);
                    if (tab != null)
                    {
                        tabbed.Children.Remove(tab);
                        UpdateShown();
                        return true;
                    }
                }

                var page = Root.Navigation.NavigationStack.FirstOrDefault(p => (p as IMvxPage)?.ViewModel == viewModel);
                if (page == null)
                    return false;
                if (page == Root.CurrentPage && Root.Navigation.NavigationStack.Count > 1)
                    await Root.PopAsync(false);
                else if (page != Root.CurrentPage)
                    Root.Navigation.RemovePage(page);
                UpdateShown();
                return true;
            });
        }

        private Task Show(Type viewModelType, Action<IMvxViewModel> prepare)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var viewModel = _locator.Load(viewModelType);
                prepare(viewModel);
                MvxNotifyTask.Create(viewModel.Initialize);

                var page = (Page)Activator.CreateInstance(FindPageType(viewModelType));
                ((IMvxPage)page).ViewModel = viewModel;
                await Present(page);
                UpdateShown();
            });
        }

        private static Type FindPageType(Type viewModelType)
        {
            var name = viewModelType.Name.Substring(0, viewModelType.Name.Length - "ViewModel".Length) + "Page";
            // Unlike MvvmCross's own view lookup, this stub searches only the view model's
            // assembly, and only for a page type whose namespace ends in ".Pages"; a page anywhere
            // else throws.
            return viewModelType.Assembly.GetTypes().FirstOrDefault(t => t.Name == name && (t.Namespace ?? "").EndsWith(".Pages"))
                ?? throw new InvalidOperationException($"No page {name} for {viewModelType.Name}");
        }

        private async Task Present(Page page)
        {
            var attribute = page.GetType().GetCustomAttribute<MvxBasePresentationAttribute>(true);
            // Only the Tab position of a tabbed attribute gets special handling here; a page with
            // a master-detail attribute, which MvvmCross's presenter would place as master or
            // detail, falls through to a plain push.
            if (attribute is MvxTabbedPagePresentationAttribute tabbed && tabbed.Position == TabbedPosition.Tab)
            {
                var host = Root.Navigation.NavigationStack.OfType<TabbedPage>().LastOrDefault()
                    ?? throw new InvalidOperationException($"No tabbed page to hold {page.GetType().Name}");
                host.Children.Add(page);
                return;
            }

            if (page is TabbedPage tabbedPage)
                tabbedPage.CurrentPageChanged += (s, e) => UpdateShown();

            // Always pushes without animation, and ignores the attribute's Animated and
            // WrapInNavigationPage values, both of which MvvmCross's Forms presenter honours.
            await Root.PushAsync(page, false);
            var isRoot = attribute is MvxTabbedPagePresentationAttribute || (attribute?.NoHistory ?? false);
            if (isRoot)
            {
                foreach (var old in Root.Navigation.NavigationStack.Where(p => p != page).ToList())
                    Root.Navigation.RemovePage(old);
            }
        }

        /// <summary>
        /// The pages in view are the top page and, for a tabbed page, its current tab.
        /// </summary>
        private void UpdateShown()
        {
            var shown = new List<Page>();
            var top = Root.CurrentPage;
            if (top != null)
                shown.Add(top);
            if (top is TabbedPage tabbed && tabbed.CurrentPage != null)
                shown.Add(tabbed.CurrentPage);

            var leaving = _shown.Where(p => !shown.Contains(p)).Reverse().ToList();
            var coming = shown.Where(p => !_shown.Contains(p)).ToList();
            _shown = shown;
            foreach (var page in leaving)
                page.SendDisappearing();
            foreach (var page in coming)
                page.SendAppearing();
        }

        /// <summary>
        /// The back button: the top page goes, or, at the root, nothing happens.
        /// </summary>
        public async Task<bool> GoBack()
        {
            if (Root.Navigation.NavigationStack.Count < 2)
                return false;
            await Root.PopAsync(false);
            UpdateShown();
            return true;
        }
    }

    /// <summary>
    /// What a platform head's setup does once its own services are registered.
    /// </summary>
    public static class MvxFormsSetup
    {
        public static void InitializeFramework(MvxApplication app)
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxFormsNavigationService(app.ViewModelLocator));
            app.Initialize();
        }

        public static Task Start(Application formsApplication)
        {
            formsApplication.MainPage = new NavigationPage();
            return Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
        }
    }
}
