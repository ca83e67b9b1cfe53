/*
 * Web connection preset for an iLO login page that chooses the form, field and button IDs by iLO
 * version. Each ID getter returns its matching Override property when that is non-empty, and
 * otherwise falls back to a per-version default. This lets a page with different IDs be handled
 * without code changes. Credentials are taken only for the Ilo connection type, and the class
 * reports auto-fill as unsupported.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	public partial class ILOConnection : WebConnection
	{
		public ILOConnection()
		{
			this.ClearPassword();
			this.UserName = string.Empty;
			this.AutoFillLogin = true;
			this.Url = string.Empty;
			this.Version = ILOVersion.Default;
			this.OverrideFormId = string.Empty;
			this.OverrideUsernameControlId = string.Empty;
			this.OverridePasswordControlId = string.Empty;
			this.OverrideSubmitControlId = string.Empty;
		}

		public override string FormId
		{
			get
			{
                if (!string.IsNullOrEmpty(OverrideFormId))
				{
					return OverrideFormId;
				}
				// Only Version5 has a known form ID ("nm_frm"). Every other version yields an
				// empty string unless OverrideFormId is set.
				switch (Version)
				{
					case ILOVersion.Version5:
						return "nm_frm";
				}
				return string.Empty;
			}
		}

        [DefaultValue("")]
        public string OverrideFormId { get; set; }

        [DefaultValue("")]
        public string OverridePasswordControlId { get; set; }

        [DefaultValue("")]
        public string OverrideSubmitControlId { get; set; }

        [DefaultValue("")]
        public string OverrideUsernameControlId { get; set; }

		public override string PasswordControlId
		{
			get
			{
                if (!string.IsNullOrEmpty(OverridePasswordControlId))
				{
					return OverridePasswordControlId;
				}
				// For example, Version2 gives "LPassword", and Default and Version4 share
				// "hidden_password". A version not listed here falls through to "Password".
				switch (Version)
				{
					case ILOVersion.Version5:
						return "pass";

					case ILOVersion.Version2:
						return "LPassword";

					case ILOVersion.Default:
					case ILOVersion.Version4:
						return "hidden_password";
				}
				return "Password";
			}
		}

		public override string SubmitControlId
		{
			get
			{
                if (!string.IsNullOrEmpty(OverrideSubmitControlId))
				{
					return OverrideSubmitControlId;
				}
				// Version2 gives "hlogbutton", and Default, Version4 and Version5 share
				// "fakebutton". Any other version gets "loginButton".
				switch (Version)
				{
					case ILOVersion.Version2:
						return "hlogbutton";

					case ILOVersion.Default:
					case ILOVersion.Version4:
					case ILOVersion.Version5:
						return "fakebutton";
				}
				return "loginButton";
			}
		}

		[DefaultValue("")]
		public string Url { get; set; }

		/// <summary>
		/// Fixed to False for every version; it is not configurable per connection.
		/// </summary>
		public override DefaultBoolean UseLegacyClick
		{
			get { return DefaultBoolean.False; }
		}

		public override string UserNameControlId
		{
			get
			{
                if (!string.IsNullOrEmpty(OverrideUsernameControlId))
				{
					return OverrideUsernameControlId;
				}
				// Mirrors the password table: Version5 gives "user", Version2 gives "LUsername",
				// and Default and Version4 give "user_login". Unlisted versions get "Username".
				switch (Version)
				{
					case ILOVersion.Version5:
						return "user";

					case ILOVersion.Version2:
						return "LUsername";

					case ILOVersion.Default:
					case ILOVersion.Version4:
						return "user_login";
				}
				return "Username";
			}
		}

		[DefaultValue(ILOVersion.Default)]
		public ILOVersion Version { get; set; }

		[DefaultValue(WebBrowserApplication.Default)]
		public WebBrowserApplication WebBrowserApplication { get; set; }

		public override void ResetData()
		{
			base.ResetData();
			this.UserName = string.Empty;
			this.Domain = string.Empty;
		}

		public override void ResetPassword()
		{
			base.ResetPassword();
			this.Password = string.Empty;
		}

        public ILOConnection SerializationClone()
        {
            var retval = this.MemberwiseClone() as ILOConnection;

            return retval;
        }

		public override bool IsAutoFillSupported()
		{
			return false;
		}

		/// <summary>
		/// Returns false for any type other than Ilo or for a null credential. Otherwise it stores
		/// the credential as Password and succeeds, accepting empty strings.
		/// </summary>
		protected internal override bool IsCredentialValid(Connection connection, ConnectionType connectionType,
			string control, string credential)
		{
			if (connectionType != ConnectionType.Ilo || credential == null)
			{
				return false;
			}

			this.Password = credential;
			return true;
		}

		protected internal override bool IsUserNameValid(Connection connection, ConnectionType connectionType,
			string control, string credential)
		{
			if (connectionType != ConnectionType.Ilo || credential == null)
			{
				return false;
			}

			this.UserName = credential;
			return true;
		}

		protected override bool IsValidAutoFillPassword()
		{
			return false;
		}

		private void ClearPassword()
		{
			this.Password = string.Empty;
		}
	}
}
