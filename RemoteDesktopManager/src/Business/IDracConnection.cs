/*
 * Web connection preset for an iDRAC login page. It supplies the username, password and submit
 * control IDs, switchable between two naming sets, and turns on auto-fill and auto-submit by
 * default. Username and password are accepted only when the caller's connection type is IDrac.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	public partial class IDracConnection : WebConnection
	{
		public IDracConnection()
		{
			this.ClearPassword();
			this.UserName = string.Empty;
			this.AutoFillLogin = true;
			this.AutoSubmit = true;
			this.Url = string.Empty;
			// Matches the DefaultValue(1000) attribute, so an untouched value is not written out.
			// UseAutoFillTimer stays false unless set.
			this.AutoFillTimer = 1000;
		}

		[DefaultValue(1000)]
		public int AutoFillTimer { get; set; }

		public override string PasswordControlId
		{
			get
			{
				// Legacy mode swaps the page field names from "pass"/"user" to
				// "Password"/"Username". The submit ID stays "loginButton" either way.
				if (this.UseLegacyControlIDs)
				{
					return "Password";
				}
				return "pass";
			}
		}

		[DefaultValue("")]
		public string Url { get; set; }

		[DefaultValue(false)]
		public bool UseAutoFillTimer { get; set; }

		[DefaultValue(false)]
		public bool UseLegacyControlIDs { get; set; }

		public override string UserNameControlId
		{
			get
			{
                if (this.UseLegacyControlIDs)
				{
					return "Username";
				}
				return "user";
			}
		}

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

        public IDracConnection SerializationClone()
        {
            // MemberwiseClone is shallow: reference-typed members are shared with the original
            // rather than copied.
            var retval = this.MemberwiseClone() as IDracConnection;

            return retval;
        }

		/// <summary>
		/// Rejects any connection type other than IDrac, and rejects a null credential. Otherwise
		/// it stores the credential as Password and reports success, so an empty string is
		/// accepted. The connection and control arguments are not consulted.
		/// </summary>
		protected internal override bool IsCredentialValid(Connection connection, ConnectionType connectionType,
			string control, string credential)
		{
			if (connectionType != ConnectionType.IDrac || credential == null)
			{
				return false;
			}

			this.Password = credential;
			return true;
		}

		/// <summary>
		/// Same rule as IsCredentialValid, except the credential is stored as UserName.
		/// </summary>
		protected internal override bool IsUserNameValid(Connection connection, ConnectionType connectionType,
			string control, string credential)
		{
			if (connectionType != ConnectionType.IDrac || credential == null)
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

		public override string SubmitControlId
		{
			get { return "loginButton"; }
		}
	}
}
