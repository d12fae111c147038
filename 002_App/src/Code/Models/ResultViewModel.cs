/*
 * Bindable result of a reverberation measurement: measured and target T60 and A values, room
 * volume, raw samples and suggested products. The setters for the measured and target values also
 * announce the derived percentage or difference that depends on them. Replacing the suggestion
 * list announces its emptiness flag and its list height.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace App.Code.Models
{
    public class ResultViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public double BackgroundNoiseLevel { get; set; }

        /// <summary>
        /// Plain property with no change notification.
        /// </summary>
        public List<float> RawSamples { get; set; }

        double _t60ist;
        public double T60ist
        {
            get
            {
                return _t60ist;
            }
            set
            {
                _t60ist = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(T60ist)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(T60percent)));
            }
        }

        double _t60soll;
        public double T60soll
        {
            get
            {
                return _t60soll;
            }
            set
            {
                _t60soll = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(T60soll)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(T60percent)));
            }
        }

        /// <summary>
        /// Gives the measured time as a percentage of the target; for example, T60ist 0.9 and
        /// T60soll 0.6 give 150. A T60soll of 0 gives Infinity, or NaN when T60ist is also 0.
        /// </summary>
        public double T60percent => (T60ist / T60soll) * 100;

        double _aist;
        public double Aist
        {
            get
            {
                return _aist;
            }
            set
            {
                _aist = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Aist)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Adiff)));
            }
        }

        double _asoll;
        public double Asoll
        {
            get
            {
                return _asoll;
            }
            set
            {
                _asoll = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Asoll)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Adiff)));
            }
        }

        /// <summary>
        /// Target minus measured, so a positive result means the measured value is below the
        /// target; for example, Asoll 20 and Aist 12 give 8.
        /// </summary>
        public double Adiff => Asoll - Aist;

        /// <summary>
        /// Only code inside this assembly can set the volume, and setting it sends no change
        /// notification.
        /// </summary>
        public double Volume { get; internal set; }

        ObservableCollection<ProductSuggestionListItem> _productSuggestions;

        public ObservableCollection<ProductSuggestionListItem> ProductSuggestions
        {
            get { return _productSuggestions; }
            set
            {
                _productSuggestions = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProductSuggestions)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasProductSuggestions)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProductSuggestionsListHeight)));
            }
        }

        public bool HasProductSuggestions => ProductSuggestions != null && ProductSuggestions.Count > 0;

        /// <summary>
        /// Allows 60 per row plus 40, so three suggestions give 220, and gives 0 when the list is
        /// null or empty. Only assigning a new collection raises the change event, so items added
        /// to the existing collection don't refresh this height.
        /// </summary>
        public double ProductSuggestionsListHeight => HasProductSuggestions ? ProductSuggestions.Count * 60 + 40 : 0;
    }
}
