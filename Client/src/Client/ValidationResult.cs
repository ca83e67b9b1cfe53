/*
 * Carries a validation outcome: a mutable Success flag plus a ValidationAction. The action starts
 * as Error even when Success is true, so callers must set it explicitly for other outcomes.
 */
using Daldevel.RemoteDesktopManager;

namespace Client
{
    public class ValidationResult
    {
        private bool valid;
        private ValidationAction validationAction;

        public ValidationResult(bool success)
        {
            Success = success;
            ValidationAction = ValidationAction.Error;
        }

        public bool Success
        {
            get { return valid; }
            set { valid = value; }
        }

        public ValidationAction ValidationAction
        {
            get { return validationAction; }
            set { validationAction = value; }
        }
    }
}
