using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes one PasswordAnalyzeInfo to Cocoa bindings (the password analyzer reports' array controllers hold
	/// these; the strength cells bind to passwordStrengthValue and QualityLabel).
	/// </summary>
	public class PasswordAnalyzeInfoModel : NSObject
	{
		public PasswordAnalyzeInfoModel(PasswordAnalyzeInfo passwordAnalyzeInfo)
		{
			PasswordAnalyzeInfo = passwordAnalyzeInfo;
		}

		public PasswordAnalyzeInfoModel(ConnectionEngine engine, PasswordAnalyzeInfo passwordAnalyzeInfo) : this(passwordAnalyzeInfo)
		{
			Engine = engine;
		}

		public ConnectionEngine Engine { get; }

		public PasswordAnalyzeInfo PasswordAnalyzeInfo { get; }

		public bool IsPasswordEmpty => PasswordAnalyzeInfo.IsPasswordEmpty;

		[Export("passwordStrengthValue")]
		public int PasswordStrengthValue => PasswordAnalyzeInfo.PasswordStrengthValue ?? 0;

		[Export("QualityLabel")]
		public string QualityLabel => PasswordAnalyzeInfo.PasswordStrength;
	}
}
