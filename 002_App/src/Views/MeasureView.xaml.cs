/*
 * Pairs a title label with a stepper and shows the stepper's value as text with one decimal place
 * in the current culture; the Value and Title properties read and write those controls directly.
 */
using App.Code.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasureView : ContentView
    {
        public MeasureView()
        {
            InitializeComponent();
        }

        public double Value
        {
            get => ValueStepper.Value;
            set => ValueStepper.Value = value;
        }

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        private void ValueStepper_OnValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The "F1" format rounds to one decimal, so 2.46 shows as "2.5", or "2,5" in cultures
            // that use a comma separator.
            ValueLabel.Text = ValueStepper.Value.ToString("F1", DependencyService.Get<ILocalize>().GetCurrentCultureInfo()) ?? "";
        }
    }
}
