/*
 * Starts the shared app. The constructor fills a static service container, makes sure the
 * Measurements folder exists, and builds three tabs, each a navigation page. Static GetService
 * gives any code access to that container, so it works only once an App has been built. On start
 * the app asks the updater for a newer version and shows a popup if one exists.
 */
using System;
using System.IO;

using App.Code;
using App.Code.Extensions;
using App.Code.Providers;
using App.Code.Services;
using App.Pages;
using App.Views;

using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;

using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace App
{
    public partial class App : Application
    {
        private static IServiceProvider _services;

        public App()
        {
            InitializeComponent();

            var services = new ServiceCollection();
            // GetLogger returns ILogger, so the instance is registered under ILogger, which
            // HandleException resolves.
            services.AddSingleton(DependencyService.Get<ILogManager>().GetLogger(nameof(App)));
            services.AddSingleton<ToastMessageProvider>();
            services.AddSingleton<ProductGroupProvider>();
            services.AddSingleton<ProductProvider>();
            // Transient, so each request builds a new instance, while the singletons are shared.
            services.AddTransient<InfoProvider>();
            services.AddSingleton<IAppDataUpgrader, AppDataUpgrader>();
            services.AddSingleton<Code.Models.AppliancePageModel>();
            services.AddSingleton<Code.Models.ReverberantPageModel>();
            // OnStart resolves this instance as IPopupNavigation.
            services.AddSingleton(PopupNavigation.Instance);
            services.AddTransient<UpdateNotifyView>();
            _services = services.BuildServiceProvider();

            // This does nothing when the folder already exists.
            Directory.CreateDirectory(Path.Combine(AppSettings.DataPath, "Measurements"));

            var tabbedPage = new TabbedPage
            {
                Children =
                {
                    new Code.Base.NavigationPage(new ReverberantPage()) { Title = this.GetResourceString("TitleReverberation") },
                    new Code.Base.NavigationPage(new NoiseLevelPage()) { Title = this.GetResourceString("TitleNoiseLevel") },
                    new Code.Base.NavigationPage(new AppliancePage()) { Title = this.GetResourceString("TitleAppliances") }
                }
            };

            if (!AppSettings.IsiOS)
            {
                // Android shows the hint of the page in a tab when the tab is shown.
                tabbedPage.Appearing += (sender, e) => ShowAppearingToastMessage(tabbedPage);
                // Together with Appearing, this makes every tab switch show the hint of the new
                // tab's root page.
                tabbedPage.CurrentPageChanged += (sender, e) => ShowAppearingToastMessage(tabbedPage);
            }

            MainPage = tabbedPage;
        }

        public static bool IsShowingErrorActionSheet { get; set; }

        /// <summary>
        /// An unregistered reference type yields null here.
        /// </summary>
        public static T GetService<T>()
        {
            return (T)_services.GetService(typeof(T));
        }

        public static void HandleException(string source, Exception ex)
        {
            Crashes.TrackError(ex);
            GetService<ILogger>().Error(source + ": " + ex.Message, ex);
        }

        /// <summary>
        /// A result without a response, such as one that only carries LastError, shows no popup.
        /// </summary>
        protected override async void OnStart()
        {
            var result = await GetService<IAppDataUpgrader>().CheckUpdateAvailableAsync();

            if (result.Response != null && !result.Response.IsCurrent)
            {
                var view = GetService<UpdateNotifyView>();
                view.SetModel(result);
                await GetService<IPopupNavigation>().PushAsync(view);
            }
        }

        private static void ShowAppearingToastMessage(TabbedPage tabbedPage)
        {
            // Tabs whose root page is not a Code.Base.ContentPage show nothing.
            if ((tabbedPage.CurrentPage as Xamarin.Forms.NavigationPage)?.RootPage is Code.Base.ContentPage page)
            {
                page.ShowAppearingToastMessage();
            }
        }
    }
}
