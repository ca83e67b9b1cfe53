using System;
using Foundation;

namespace Client
{
	/// <summary>
	/// Base of the credential selector view (CredentialSelector): the binding name under which an entry page binds the
	/// selector's credential information to its own model.
	/// </summary>
	public abstract class BaseCredentialSelector : BaseView
	{
		public const string CredentialInformationKey = "credentialInformation";

		protected BaseCredentialSelector(IntPtr handle) : base(handle)
		{
		}

		protected BaseCredentialSelector(NSCoder coder) : base(coder)
		{
		}
	}
}
