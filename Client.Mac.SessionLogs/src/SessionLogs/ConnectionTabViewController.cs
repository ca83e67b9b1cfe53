/*
 * Controls the connection settings tab. A button opens the gateway credentials dialog, but only
 * once a gateway host name is set. Two observable flags, EditGatewayInBatch and GatewayEnabled,
 * are exported for bindings. In batch edit GatewayEnabled mirrors EditGatewayInBatch, and
 * otherwise it is forced to true. AwakeFromNib applies this rule once at load, and each
 * EditGatewayInBatch assignment applies it again.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

    [Register("RemoteDesktopConnectionConnectionTabViewController")]
	public sealed class ConnectionTabViewController : SettingsControllerBase
	{
		#region Constructors

		public ConnectionTabViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionTabViewController (NSCoder coder) : base (coder)
		{
		}

		public ConnectionTabViewController(ControllerContext main) : 
			base(main, LocalizedStrings.GetLocalizedString(2148), NSBundle.MainBundle)
		{
		}

		#endregion

		#region Actions

		[Action("butGatewayCredentialsClick:")]
		private void ButGatewayCredentialsClick(NSObject sender)
		{
			// Without a gateway host name the dialog never opens; an error is shown and the
			// settings are left as they were.
			if (string.IsNullOrEmpty(base.Model.RdpSettings.GatewayHostname))
			{
				ApplicationServices.MessageDialogs.ShowError(MessageResources.GatewayServerRequired);
				return;
			}

			var result = DialogPresenter.ShowDialog(new GatewayCredentialsViewController(base.Model.RdpSettings));
		}

		#endregion

		#region Methods

		private void ReleaseDesignerOutlets()
		{
		}

		#endregion

		#region Properties

		[Export("editGatewayInBatch")]
		public bool EditGatewayInBatch
		{
			get
			{
				return this.editGatewayInBatch;
			}
			set
			{
				// The WillChangeValue/DidChangeValue pair brackets the change so observers and
				// bindings of this key are notified; the key string comes from the localized
				// table.
				this.WillChangeValue(LocalizedStrings.GetLocalizedString(2082));

				this.editGatewayInBatch = value;

				// Setting GatewayEnabled sends its own change notifications, nested inside this
				// property's pair.
				this.GatewayEnabled = this.IsBatchEdit ? this.EditGatewayInBatch : true;

				this.DidChangeValue(LocalizedStrings.GetLocalizedString(2082));
			}
		}

		private bool editGatewayInBatch;

		[Export("gatewayEnabled")]
		public bool GatewayEnabled 
		{
			get
			{
				return this.gatewayEnabled;
			}
			set
			{
				this.WillChangeValue(LocalizedStrings.GetLocalizedString(2119));

				this.gatewayEnabled = value;

				this.DidChangeValue(LocalizedStrings.GetLocalizedString(2119));
			}
		}

		/// <summary>
		/// Starts true, so GatewayEnabled reads true before AwakeFromNib applies the batch rule.
		/// </summary>
		private bool gatewayEnabled = true;

		public SessionLogs.ConnectionTabView TypedView
		{
			get
			{
				return (SessionLogs.ConnectionTabView)(object)base.TypedView;
			}
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Needed because the EditGatewayInBatch setter may never run. Outside batch edit this
			// gives true; in batch edit it copies the flag, which is false unless it was set.
			this.GatewayEnabled = this.IsBatchEdit ? this.EditGatewayInBatch : true;
		}
	}
}
