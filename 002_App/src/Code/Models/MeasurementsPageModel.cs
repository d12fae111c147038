/*
 * Builds the measurement list lazily. The first Items access scans the measurement files through
 * MeasurementProvider, wraps each one with Construct, sorts the list newest first and caches the
 * collection.
 */
using App.Code.Models.Extensions;
using App.Code.Providers;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace App.Code.Models
{
    public class MeasurementsPageModel
    {
        private ObservableCollection<MeasurementListItem> _items;

        public ObservableCollection<MeasurementListItem> Items
        {
            get
            {
                // Loaded once per instance; files saved later appear only in a new
                // MeasurementsPageModel or if callers add them to the collection.
                if (_items == null)
                {
                    var provider = new MeasurementProvider();
                    List<MeasurementListItem> result = new List<MeasurementListItem>();

                    foreach (var measurementFilePath in provider.GetAll())
                    {
                        result.Add(new MeasurementListItem().Construct(measurementFilePath));
                    }

                    this._items = new ObservableCollection<MeasurementListItem>(result.OrderByDescending(item => item.Measurement.DateCreated).ToList());
                }

                return this._items;
            }
        }

        public bool HasItems
        {
            // Reading HasItems or NoItems also triggers the initial load.
            get => Items.Count > 0;
        }

        public bool NoItems
        {
            get => !HasItems;
        }
    }
}
