// The BRAROVAN PAM credential editor's settings (CredentialResolverBRAROVANPamSettingsViewController binds them),
// written like the other pieces' members over the same credentials.
using Foundation;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel
	{
		[Foundation.Export("dPSUseActiveDatasource")]
		public bool DPSUseActiveDatasource
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DPSUseActiveDatasource;
			set
			{
				if (_credentialsConnection.DPSUseActiveDatasource != value)
				{
					WillChangeValue("dPSUseActiveDatasource");
					_credentialsConnection.DPSUseActiveDatasource = value;
					DidChangeValue("dPSUseActiveDatasource");
					OnPropertyChanged("DPSUseActiveDatasource");
				}
			}
		}

		[Foundation.Export("dPSPamAlwaysPromptWithList")]
		public bool DPSPamAlwaysPromptWithList
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DPSPamAlwaysPromptWithList;
			set
			{
				if (_credentialsConnection.DPSPamAlwaysPromptWithList != value)
				{
					WillChangeValue("dPSPamAlwaysPromptWithList");
					_credentialsConnection.DPSPamAlwaysPromptWithList = value;
					DidChangeValue("dPSPamAlwaysPromptWithList");
					OnPropertyChanged("DPSPamAlwaysPromptWithList");
				}
			}
		}

		[Foundation.Export("allowOTPRetrieval")]
		public bool AllowOTPRetrieval
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.AllowOTPRetrieval;
			set
			{
				if (_credentialsConnection.AllowOTPRetrieval != value)
				{
					WillChangeValue("allowOTPRetrieval");
					_credentialsConnection.AllowOTPRetrieval = value;
					DidChangeValue("allowOTPRetrieval");
					OnPropertyChanged("AllowOTPRetrieval");
				}
			}
		}
	}
}
