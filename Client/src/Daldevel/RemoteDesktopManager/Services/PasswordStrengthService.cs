/*
 * Adapts the static PasswordStrengthManager to IPasswordStrengthService, turning a numeric score
 * or a quality estimate into a quality level, display text or color; every call forwards directly
 * and keeps no state.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	using Daldevel.Drawing;
	using Daldevel.RemoteDesktopManager.Managers;


	public class PasswordStrengthService : IPasswordStrengthService
	{
		#region Constructors

		public PasswordStrengthService()
		{
		}

		#endregion Constructors

		#region Properties

		public string ServiceName => "Password Strength";

		#endregion Properties

		#region Methods

		public PasswordQualityEstimator GetQuality(int score)
		{
			return PasswordStrengthManager.GetQuality(score);
		}

		/// <summary>
		/// Unwraps the manager's color to its native value; the as-cast with ?. yields null instead
		/// of throwing when the result is not an NSColorWrapper.
		/// </summary>
		public Color GetQualityColor(int score)
		{
			return (PasswordStrengthManager.GetQualityColor(score) as global::Client.NSColorWrapper)?.NativeColor;
		}

		public Color GetQualityColor(PasswordQualityEstimator passwordQuality)
		{
			return (PasswordStrengthManager.GetQualityColor(passwordQuality) as global::Client.NSColorWrapper)?.NativeColor;
		}

		public string GetQualityText(int score)
		{
			return PasswordStrengthManager.GetQualityText(score);
		}

		public string GetQualityText(PasswordQualityEstimator passwordQuality)
		{
			return PasswordStrengthManager.GetQualityText(passwordQuality);
		}

		#endregion Methods
	}
}
