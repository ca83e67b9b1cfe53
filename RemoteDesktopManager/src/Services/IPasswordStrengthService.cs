/*
 * Maps an integer password score, or an already computed PasswordQualityEstimator, to a quality,
 * display colour and text.
 */
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordStrengthService : IService
    {
        PasswordQualityEstimator GetQuality(int score);
        Color GetQualityColor(int score);
        Color GetQualityColor(PasswordQualityEstimator passwordQuality);
        string GetQualityText(int score);
        string GetQualityText(PasswordQualityEstimator passwordQuality);
    }

}
