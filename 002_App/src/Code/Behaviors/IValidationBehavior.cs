/*
 * Contract of a validation behavior: a Validate method that returns a bool and an IsValid
 * property.
 */
namespace App.Code.Behaviors
{
    public interface IValidationBehavior
    {
        bool IsValid { get; }

        bool Validate();
    }
}
