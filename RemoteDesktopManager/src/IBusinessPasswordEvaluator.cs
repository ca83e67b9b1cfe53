using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Rates passwords (strength, breach list) for the password analyzer and the security reports.
/// </summary>
public interface IBusinessPasswordEvaluator
{
    PasswordPwnedResult GetPasswordPwned(string password);

    string GetPasswordQualityString(int password);

    int? GetPasswordStrength(string password);

    int? GetPasswordStrength(string password, PasswordStrengthCalculator passwordStrengthCalculatorItem);

    Image GetSmallConnectionImage(Connection connection);
}
