/*
 * Builds a name-sorted list of appliance entries from every product group the provider returns and
 * rebuilds it whenever the data upgrader reports new data. The constructor fills the list once and
 * subscribes to the upgrader's event. The handler then replaces the whole list and raises a change
 * notification for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using App.Code.Localization;
using App.Code.Providers;
using App.Code.Services;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class AppliancePageModel : INotifyPropertyChanged
    {
        private readonly ProductGroupProvider _productGroupProvider;

        public AppliancePageModel(ProductGroupProvider productGroupProvider, IAppDataUpgrader appDataUpgrader)
        {
            _productGroupProvider = productGroupProvider;
            // The subscription keeps this model referenced by the upgrader for as long as the
            // upgrader lives.
            appDataUpgrader.DataUpdated += AppDataUpgrader_DataUpdated;

            ApplianceListItems = _productGroupProvider
                .GetAll()
                .Select(item => new ApplianceListModel(item))
                .OrderBy(item => item.Name)
                .ToList();
        }

        private void AppDataUpgrader_DataUpdated(object sender, EventArgs e)
        {
            ApplianceListItems = _productGroupProvider
                .GetAll()
                .Select(item => new ApplianceListModel(item))
                .OrderBy(item => item.Name)
                .ToList();
            // Needed because the property setter raises nothing, so bound views would keep showing
            // the old list.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ApplianceListItems)));
        }

        public ICollection<ApplianceListModel> ApplianceListItems { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
