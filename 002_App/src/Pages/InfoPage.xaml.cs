/*
 * Lists info entries from the info provider sorted by name, and opens a content page built from a
 * tapped entry's content file, titled with its name.
 */
using App.Code;
using App.Code.Extensions;
using App.Code.Models;
using App.Code.Providers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : global::App.Code.Base.ContentPage
    {
        public InfoPage()
        {
            InitializeComponent();

            var infoProvider = App.GetService<InfoProvider>();
            BindingContext = new InfoPageModel
            {
                InfoListItems = infoProvider.GetAll().OrderBy(item => item.Name).ToList()
            };
        }

        private async void InfoItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps arriving while an earlier tap is still awaiting navigation are ignored, so a
            // quick double tap opens one page.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            if (e.Item is InfoModel item)
            {
                await Navigation.PushDistinctAsync(new InfoContentPage(new HtmlContent(item.ContentFile), item.Name));
            }

            // Clearing the selection lets the same row be tapped again.
            infoItems.SelectedItem = null;
            IsBusy = false;
        }
    }
}
