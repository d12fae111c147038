/*
 * Checks that a view's text property holds an e-mail address and shows or hides an error label to
 * match. On attach it joins its ValidationGroupBehavoir and listens both for changes of the named
 * property and for loss of focus. Each such event makes the group revalidate all its members,
 * which calls Validate here, and the label is then updated from that result.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Code.Behaviors
{
    public class EmailFieldValidationBehavior : Behavior<View>, IValidationBehavior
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
            // Group must already be set when the behavior is attached; otherwise the behavior
            // never joins a group.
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
            if (e.PropertyName == this.PropertyName)
            {
                Group?.Update();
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
            if (!IsValid)
            {
                // ErrorLabel must be set before validation can fail, because it is used here
                // without a null check.
                ErrorLabel.Text = ErrorText;
                ErrorLabel.IsVisible = true;
            }
            else
            {
                ErrorLabel.IsVisible = false;
            }
        }

        public bool Validate()
        {
            IsValid = true;
            // Reads the property named by PropertyName through reflection. The property must exist
            // on the view's type, and a value that is not a string becomes null.
            string value = _view.GetType().GetProperty(PropertyName).GetValue(_view) as string;
            // Null or empty input counts as valid, so an empty field passes here, and whether the
            // field is required is left to other behaviors.
            if (value != null && !String.IsNullOrEmpty(value))
            {
                try
                {
                    // The 250 ms timeout caps the matching time, and a timeout counts as invalid.
                    IsValid = Regex.IsMatch(value, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                }
                catch (RegexMatchTimeoutException)
                {
                    IsValid = false;
                }
            }
            return IsValid;
        }
    }
}
