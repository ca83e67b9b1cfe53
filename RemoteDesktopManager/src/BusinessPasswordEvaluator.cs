using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Rates password strength, checks passwords against the breach list and supplies connection
/// images.
/// </summary>
public sealed class BusinessPasswordEvaluator : IBusinessPasswordEvaluator
{
    readonly PasswordStrengthCalculator passwordStrengthCalculator;

    /// <summary>
    /// Reads the calculator from the current data source settings once. The value type is copied
    /// into a readonly field, so later setting changes do not affect this instance.
    /// </summary>
    public BusinessPasswordEvaluator()
    {
        passwordStrengthCalculator = ConnectionManager.DataSourceSettings.PasswordStrengthMethod;
    }

    public BusinessPasswordEvaluator(PasswordStrengthCalculator passwordStrengthCalculator)
    {
        this.passwordStrengthCalculator = passwordStrengthCalculator;
    }

    /// <summary>
    /// This method check the password if it found in haveibeenpwned database
    /// </summary>
    /// <param name="password">The password to check</param>
    /// <returns>The result of the check</returns>
    public PasswordPwnedResult GetPasswordPwned(string password)
    {
        // The breach check is delegated entirely to PwnedManager.
        PasswordPwnedResult passwordPwnedResult = PwnedManager.IsPasswordPwned(password);

        return passwordPwnedResult;
    }

    /// <summary>
    /// Get the text of the password quality
    /// </summary>
    /// <param name="password">The password</param>
    /// <returns>The text of the password quality</returns>
    public string GetPasswordQualityString(int password)
    {
        return PasswordStrengthManager.GetQualityText(password);
    }

    /// <summary>
    /// Estimate the strength of a password.
    /// </summary>
    /// <param name="password">The password</param>
    /// <returns>The estimated strength</returns>
    public int? GetPasswordStrength(string password)
    {
        // EstimatePassword returns a plain int, so this overload never returns null.
        int result = PasswordQualityHelper.EstimatePassword(password, passwordStrengthCalculator);

        return result;
    }

    /// <summary>
    /// Estimate the strength of a password.
    /// </summary>
    /// <param name="password">The password</param>
    /// <param name="passwordStrengthCalculatorItem">Type of calculator to use</param>
    /// <returns>The estimated strength</returns>
    public int? GetPasswordStrength(string password, PasswordStrengthCalculator passwordStrengthCalculatorItem)
    {
        int result = PasswordQualityHelper.EstimatePassword(password, passwordStrengthCalculatorItem);

        return result;
    }

    /// <summary>
    /// Returns the image of a Connection.
    /// </summary>
    /// <param name="connection">The connection</param>
    /// <returns>The small image</returns>
    public Image GetSmallConnectionImage(Connection connection)
    {
        // A null connection gives a null image instead of throwing.
        if (connection == null)
        {
            return null;
        }

        return connection.GetSmallImage();
    }

    /// <summary>
    /// An explicit calculator takes precedence. A null argument falls back to the data source
    /// setting.
    /// </summary>
    internal static IBusinessPasswordEvaluator Instance(PasswordStrengthCalculator? passwordStrengthCalculator = null)
    {
        if (passwordStrengthCalculator.HasValue)
        {
            return new BusinessPasswordEvaluator(passwordStrengthCalculator.Value);
        }

        return new BusinessPasswordEvaluator();
    }
}
