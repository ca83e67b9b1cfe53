/*
 * Backs a dialog that edits one PortKnock's port and protocol through key-value bindings. The
 * bound port and protocolType properties write straight into the held PortKnock, so a caller that
 * passes its own instance sees the edits on that object. Each write also re-evaluates whether the
 * host's OK button may be enabled.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditPortKnockViewController")]
	public class EditPortKnockViewController : BaseViewController
	{
		NSArray availablePortKnownProtocolTypes;
		/// <summary>
		/// Replaced by the constructor argument when one is given; otherwise the dialog fills this
		/// fresh instance.
		/// </summary>
		readonly PortKnock portKnock = new PortKnock();

		public EditPortKnockViewController(IntPtr handle) : base(handle)
		{
			
		}

        [Export("initWithCoder:")]
		public EditPortKnockViewController (NSCoder coder) : base(coder)
		{

		}

		public EditPortKnockViewController(PortKnock portKnock = null) : base("EditPortKnockView", NSBundle.MainBundle)
		{
			if (portKnock != null)
			{
				this.portKnock = portKnock;
			}
		}

		public PortKnock PortKnock => portKnock;

		public new EditPortKnockView View => (EditPortKnockView)base.View;

		[Outlet]
		private HeaderView headerView { get; set; }

		[Export("availableProtocolTypes")]
		private NSArray AvailableProtocolTypes
		{
			get
			{
				// Built once on first read and cached, so the popup's list and the selected-item
				// lookup share the same model objects.
				if (availablePortKnownProtocolTypes == null)
				{
					availablePortKnownProtocolTypes = Client.UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.PortKnockProtocolType>();
				}
				return availablePortKnownProtocolTypes;
			}
		}

		[Export("port")]
		private int Port
		{
			get => portKnock.Port;
			set
			{
				// The change notifications around the write let bound controls refresh, and the OK
				// check runs afterwards so it sees the new value.
				WillChangeValue("port");
				portKnock.Port = value;
				DidChangeValue("port");
				UpdateOkButton();
			}
		}

		[Export("protocolType")]
		private EnumValueModel PortKnockProtocolType
		{
			// Returns the listed model whose Value equals the stored protocol, or null when none
			// matches.
			get => NSArray.FromArray<EnumValueModel>(AvailableProtocolTypes).FirstOrDefault(IsSelectedProtocolType);
			set
			{
				WillChangeValue("protocolType");
				// A null selection, or a number that is not a member of the enum, falls back to 0.
				if (value != null && Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.PortKnockProtocolType), value.Value))
				{
					portKnock.ProtocolType = (Daldevel.RemoteDesktopManager.PortKnockProtocolType)value.Value;
				}
				else
				{
					portKnock.ProtocolType = 0;
				}
				DidChangeValue("protocolType");
				UpdateOkButton();
			}
		}

		bool IsSelectedProtocolType(Client.Scaffolds.EnumValueModel enumValueModel) => enumValueModel.Value == (int)portKnock.ProtocolType;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			headerView.Title = UIResources.gbEditPortKnock;

			if (DialogHost != null)
			{
				// Starts disabled, so the dialog can't be accepted until a bound property is set
				// and passes UpdateOkButton.
				DialogHost.OKButton.Enabled = false;
			}
		}

		private void UpdateOkButton()
		{
			// For example, port 0 or 70000 disables OK, and so does a stored protocol that has no
			// matching listed model.
			DialogHost.OKButton.Enabled = Port > 0
										&& Port <= 65535
										&& PortKnockProtocolType != null;
		}

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
