/*
 * Supplies a carousel of appliance entries built from every product group and sorted by name, and
 * rebuilds it whenever the app data upgrader reports new data.
 */
using App.Code.Extensions;
using App.Code.Localization;
using App.Code.Providers;
using App.Code.Services;
using App.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class ReverberantPageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly ProductGroupProvider _productGroupProvider;

        public ReverberantPageModel(ProductGroupProvider productGroupProvider, IAppDataUpgrader appDataUpgrader)
        {
            appDataUpgrader.DataUpdated += AppDataUpgrader_DataUpdated;
            _productGroupProvider = productGroupProvider;

            // The list is built before any view can subscribe, so no PropertyChanged is raised
            // here.
            CarouselItems = _productGroupProvider.GetAll().Select(item => new ApplianceListModel(item)).OrderBy(item => item.Name).ToList();
        }

        void AppDataUpgrader_DataUpdated(object sender, EventArgs e)
        {
            CarouselItems = _productGroupProvider.GetAll().Select(item => new ApplianceListModel(item)).OrderBy(item => item.Name).ToList();
            // The auto-property setter sends no notification, so this explicit event is what lets
            // bound carousels pick up the rebuilt list.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CarouselItems)));
        }

        public ICollection<ApplianceListModel> CarouselItems { get; set; }
    }
}
