/*
 * Code-behind for a page that lists saved measurements. Tapping an entry opens a detail page built
 * from that item. A context-menu delete removes the entry's files and its list row. The measure
 * button closes the modal. UpdateUI switches between the list and an empty-state view.
 */
using App.Code;
using App.Code.Models;
using App.Code.Models.Extensions;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentPage = App.Code.Base.ContentPage;
using MeasurementPageModel = App.Code.Models.MeasurementPageModel;

namespace App.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementsPage : ContentPage
    {
        public MeasurementsPage()
        {
            // The binding context is set before InitializeComponent so the XAML bindings find the
            // page model as soon as the elements are built.
            BindingContext = new MeasurementsPageModel();

            InitializeComponent();
        }

        async void MeasurementItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as MeasurementListItem;

            if (item != null)
            {
                await Navigation.PushAsync(new MeasurementPage(new MeasurementPageModel().Construct(item)));
            }
        }

        async void DeleteMenuItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                var mi = (MenuItem)sender;

                // This matches every file named with the id followed by a dot and any extension.
                // For example, id "abc" matches "abc.x" and "abc.y".
                var files = Directory.GetFiles(Path.Combine(AppSettings.DataPath, "Measurements"), $"{mi.CommandParameter}.*");

                foreach (var fileName in files)
                {
                    File.Delete(fileName);
                }

                var list = (ObservableCollection<MeasurementListItem>)MeasurementItems.ItemsSource;

                // Single throws if no row matches the id, compared case-insensitively, or if
                // several do. The catch then reports the error, but the files have already been
                // deleted.
                list.Remove(list.Single((item)
                    => string.Equals(item.UniqueId, mi.CommandParameter.ToString(), StringComparison.OrdinalIgnoreCase)));

                UpdateUI();
            }
            catch (Exception ex)
            {
                await HandleException(nameof(DeleteMenuItem_Clicked), ex);
            }
        }

        async void MeasureButton_Clicked(object sender, EventArgs e)
        {
            // This guard stops a repeated tap from popping the modal twice while the first pop is
            // still running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            await Navigation.PopModalAsync();

            IsBusy = false;
        }

        void UpdateUI()
        {
            // The empty-state view shows when there is no source or the source is empty, and the
            // list's visibility is always the opposite.
            NoData.IsVisible = MeasurementItems.ItemsSource == null || !((ObservableCollection<MeasurementListItem>)MeasurementItems.ItemsSource).Any();
            MeasurementItems.IsVisible = !NoData.IsVisible;
        }

    }
}
