/*
 * Combines several validation behaviors into one bindable IsValid flag that the page can bind to.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace App.Code.Behaviors
{
    public class ValidationGroupBehavoir : Behavior<View>
    {
        /// <summary>
        /// Stays false until the first Update, so a form starts out invalid.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create("IsValid", typeof(bool), typeof(ValidationGroupBehavoir), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        private IList<IValidationBehavior> _validationBehaviors;

        public ValidationGroupBehavoir()
        {
            _validationBehaviors = new List<IValidationBehavior>();
        }

        public void Add(IValidationBehavior validationBehavior)
        {
            _validationBehaviors.Add(validationBehavior);
        }

        public void Remove(IValidationBehavior validationBehavoir)
        {
            _validationBehaviors.Remove(validationBehavoir);
        }

        public void Update()
        {
            bool valid = true;
            foreach (var validationBehavior in _validationBehaviors)
            {
                // Validate is called before the &&, so every member is revalidated and refreshes
                // its own IsValid, even after an earlier member has failed.
                valid = validationBehavior.Validate() && valid;
            }
            IsValid = valid;
        }
    }
}
