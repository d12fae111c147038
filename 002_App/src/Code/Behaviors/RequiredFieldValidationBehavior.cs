/*
 * Marks a view invalid when its named property is null or an empty string, and shows or hides an
 * error label to match. It joins its ValidationGroupBehavoir on attach. Property changes and loss
 * of focus then make the group revalidate every member before the label is refreshed.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Code.Behaviors
{
    public class RequiredFieldValidationBehavior : Behavior<View>, IValidationBehavior
    {
        private View _view;

        public Label ErrorLabel { get; set; }
        public string ErrorText { get; set; } = null;
        public string PropertyName { get; set; }
        public bool IsValid { get; private set; } = true;

        public ValidationGroupBehavoir Group { get; set; }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            _view = bindable as View;
            _view.PropertyChanged += View_PropertyChanged;
            _view.Unfocused += View_Unfocused;
            Group?.Add(this);
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            _view.PropertyChanged -= View_PropertyChanged;
            _view.Unfocused -= View_Unfocused;
            Group?.Remove(this);
            base.OnDetachingFrom(bindable);
        }

        private void View_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == this.PropertyName)
            {
                Group?.Update();
                // The label reflects the result that the group's Update has just computed through
                // Validate.
                UpdateErrorLabel();
            }
        }

        private void View_Unfocused(object sender, FocusEventArgs e)
        {
            Group?.Update();
            UpdateErrorLabel();
        }

        private void UpdateErrorLabel()
        {
            if(!IsValid)
            {
                ErrorLabel.Text = ErrorText;
                ErrorLabel.IsVisible = true;
            } else
            {
                ErrorLabel.IsVisible = false;
            }
        }

        public bool Validate()
        {
            IsValid = true;
            // Read through reflection, so PropertyName must name a public property of the view's
            // type.
            var value = _view.GetType().GetProperty(PropertyName).GetValue(_view);
            IsValid = IsValid && (value != null);

            string valueStr = value as string;

            // Only strings are checked for emptiness. Any other non-null value, such as 0 or
            // false, counts as present.
            if (valueStr != null) 
            {
                IsValid = IsValid && !String.IsNullOrEmpty(valueStr);
            }

            return IsValid;
        }
    }
}
