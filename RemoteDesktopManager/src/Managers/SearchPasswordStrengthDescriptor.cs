/*
 * Lets a search match connections by password strength. GetText rates the connection's password
 * with the evaluator chosen in the data source settings and hands back its strength label, which
 * the base class compares against the filter value. GetPasswordStrengthItems supplies the
 * selectable labels, from popular password up to very strong.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers;

public class SearchPasswordStrengthDescriptor : SearchTextDescriptor
{
    public SearchPasswordStrengthDescriptor()
    {
        this.SearchItemType = SearchItemType.PasswordStrength;
    }

    public static string[] GetPasswordStrengthItems()
    {
        string[] passwordStrength = [
            BusinessResources.PasswordQualityEstimator_PopularPassword,
            BusinessResources.PasswordQualityEstimator_VeryWeak,
            BusinessResources.PasswordQualityEstimator_Weak,
            BusinessResources.PasswordQualityEstimator_Good,
            BusinessResources.PasswordQualityEstimator_Strong,
            BusinessResources.PasswordQualityEstimator_VeryStrong
        ];

        return passwordStrength;
    }

    protected override string GetText(Connection connection)
    {
        // A new evaluator is built on every call, so each match reads the current strength method
        // setting.
        var passwordEvaluator = new BusinessPasswordEvaluator(ConnectionManager.DataSourceSettings.PasswordStrengthMethod);
        var passwordStrengthInfo = new PasswordAnalyzeInfo(
            connection,
            connection.GetNameFormatted(),
            passwordEvaluator);

        // The returned label is what every text operator of the base class is applied to, so an
        // exact match needs the same wording as one of the items listed above.
        return passwordStrengthInfo.PasswordStrength;
    }
}
