/*
 * Shows an appliance list bound to a page model taken from the app's service container. Tapping an
 * entry opens a content page built from that entry's content file, name and toast message.
 */
#pragma warning disable
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ListView = Xamarin.Forms.ListView;

namespace App.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppliancePage
    {
        public AppliancePage()
        {
            InitializeComponent();
            BindingContext = App.GetService<Code.Models.AppliancePageModel>();
        }

        async void InfoItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // While a push is being awaited, IsBusy drops further taps so that one item cannot
            // open two pages.
            if (IsBusy)
                return;
            
            IsBusy = true;
            
            if (e.Item is Code.Models.ApplianceListModel item)
            {
                await Navigation.PushAsync(new ApplianceProductContentPage(new Code.HtmlContent(item.ContentFile), item.Name, item.DisplayToastMessage));
            }
            
            // Clearing the selection lets the same row be tapped again. This runs even when the
            // tapped item is not an ApplianceListModel.
            applianceItems.SelectedItem = null;
            IsBusy = false;
        }
    }
}
