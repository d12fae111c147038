/*
 * Shows a live noise reading next to the same reading shifted by a user offset, mirroring the
 * parent page model's value changes. It subscribes to the parent on construction and must be
 * disposed to unsubscribe. Each change to the parent's Value re-raises notifications for both
 * display strings, and setting Offset notifies both the raw number and its formatted text.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using App.Code.Localization;
using Xamarin.Forms;

namespace App.Code.Models
{
    public class CalibrateViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly NoiseLevelPageModel _parentModel;
        private double _offset;

        public CalibrateViewModel(NoiseLevelPageModel parentModel)
        {
            _parentModel = parentModel;
            _parentModel.PropertyChanged += ParentModel_PropertyChanged;
            // The starting offset comes from the stored user setting, not from the parent model.
            Offset = UserSettings.DbOffset;
        }

        private void ParentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes matter, because both display strings depend on nothing else from
            // the parent.
            if (e.PropertyName == nameof(_parentModel.Value))
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentValue)));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentUserValue)));
            }
        }

        public void Dispose()
        {
            // Without this the parent keeps a handler pointing here and keeps raising events into
            // a discarded model.
            _parentModel.PropertyChanged -= ParentModel_PropertyChanged;
        }

        public string CurrentValue
        { get { return String.Format("{0:N0}", _parentModel.Value); } }

        public string CurrentUserValue
        { get { return String.Format("{0:N0}", _parentModel.Value + _offset); } }

        public double Offset
        {
            get
            { return _offset; }

            set
            {
                _offset = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Offset)));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayOffset)));
            }
        }

        public string DisplayOffset
        {
            get
            {
                // The two-section format puts a plus on positive numbers and zero and a minus on
                // negatives: 3 gives "(+3)", 0 gives "(+0)", -2 gives "(-2)".
                return "(" + Offset.ToString("+0;-#", DependencyService.Get<ILocalize>(DependencyFetchTarget.GlobalInstance).GetCurrentCultureInfo()) + ")";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
