/*
 * Switches the button's style between two resource keys: StyleId while enabled and DisabledStyleId
 * while disabled. The switch runs on every IsEnabled change and again on each size allocation.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Rensatia.Acoustic.App.Code.Controls
{
    public class Button : Xamarin.Forms.Button
    {
        public static readonly BindableProperty DisabledStyleIdProperty = BindableProperty.Create(
            "DisabledStyleId",
            typeof(string),
            typeof(Button),
            default(string),
            BindingMode.TwoWay,
            null,
            (obj, oldValue, newValue) =>
            {
            });

        public string DisabledStyleId
        {
            get => (string)GetValue(DisabledStyleIdProperty);
            set => SetValue(DisabledStyleIdProperty, value);
        }
        
        private void UpdateStyle()
        {
            // SetDynamicResource ties Style to the resource with that key, so later edits to that
            // resource still apply. For example, a disabled button with DisabledStyleId "Dim"
            // takes the style stored under "Dim".
            SetDynamicResource(StyleProperty, IsEnabled ? StyleId : DisabledStyleId);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only IsEnabled triggers a restyle here, so setting DisabledStyleId alone takes
            // effect at the next IsEnabled change or layout pass.
            if (propertyName == nameof(IsEnabled))
            {
                UpdateStyle();
            }
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeats the UpdateStyle choice on each layout, so a button whose IsEnabled never
            // changes still gets its style.
            SetDynamicResource(StyleProperty, IsEnabled ? StyleId : DisabledStyleId);
        }
    }
}
