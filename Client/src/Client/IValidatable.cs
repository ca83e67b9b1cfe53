/*
 * Contract for objects that check their own data and return a ValidationResult.
 */
namespace Client
{
    #region IValidatable
    public interface IValidatable
    {
        ValidationResult ValidateData();
    }
    #endregion IValidatable
}
