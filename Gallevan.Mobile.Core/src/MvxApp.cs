/*
 * Configures the MvvmCross IoC container at startup and chooses the first screen. Services and
 * repositories are registered as lazy singletons by naming convention. Settings, the JSON
 * converter, the file store, dialogs and a shared API client follow. The localize service is
 * resolved during this method to set the resource culture, so it must already be registrable
 * through the convention step. The start screen depends on whether a user name is stored in
 * settings.
 */
using Acr.UserDialogs;
using Gallevan.Mobile.Common;
using Gallevan.Mobile.Core.Resources;
using Gallevan.Mobile.Core.Services;
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Json;
using MvvmCross.ViewModels;

namespace Gallevan.Mobile.Core
{
    public class MvxApp : MvvmCross.ViewModels.MvxApplication
    {
        public override void Initialize()
        {
            //Create Singletons
            this.RegisterAsLazySingleton(CreatableTypes().EndingWith("Service").AsInterfaces());
            // Repository types are registered as their concrete types, not as their interfaces.
            this.RegisterAsLazySingleton(CreatableTypes().EndingWith("Repository").AsTypes());
            var appSettings = new Services.AppSettings();
            // The same instance is captured, so the UserNameStored check below reads the object
            // the container hands out.
            Mvx.IoCProvider.RegisterSingleton<IAppSettings>(() => appSettings);

            // register json converter - for automatic serialisation and deserialisation
            Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvxJsonConverter>();

            // register file store - for standard .Net file storage
            Mvx.IoCProvider.RegisterSingleton<IMvxFileStore>(new MvxIoFileStoreBase(false, ""));

            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
            AppResources.Culture = Mvx.IoCProvider.Resolve<ILocalizeService>().GetCurrentCultureInfo();

            // The API base address comes from the GALLEVAN_API_URL environment variable, with a
            // fixed fallback when it is unset.
            var client = new ServiceClient(System.Environment.GetEnvironmentVariable("GALLEVAN_API_URL") ?? "https://api.example/api/");
            Mvx.IoCProvider.RegisterSingleton<IServiceClient>(client);

            // A stored user name sends a returning user to login; a null or empty one opens the
            // start screen.
            if (!string.IsNullOrEmpty(appSettings.UserNameStored))
                RegisterAppStart<LoginViewModel>();
            else
                RegisterAppStart<StartViewModel>();
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return base.CreateDefaultViewModelLocator();
        }

    }
}
