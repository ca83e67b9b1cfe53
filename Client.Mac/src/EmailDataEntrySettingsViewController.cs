/*
 * Settings editor for email account entries, registered as the editor for its connection type
 * descriptor. It shows General, POP3, IMAP and SMTP tabs. The constructor builds each tab's child
 * controller from the same descriptor. LoadView adds one tab item per page and binds each child's
 * Connection and isEditable to this controller, so the children follow its values. OnBeforeOKClick
 * runs the base check only when the entry has a send-email connection type.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.EmailDataEntrySettings;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptorAttribute(typeof(DataEntryEmailAccountConnectionTypeDescriptor))]
	[Register("EmailDataEntrySettingsViewController")]
	public class EmailDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		[Outlet]
		private NSTabView tvSettingsDetails { get; set; }

		/// <summary>
		/// The array order sets the order of the tabs in the tab view.
		/// </summary>
		private readonly TabPage<BaseSettingsViewController>[] tabList;

		public EmailDataEntrySettingsViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EmailDataEntrySettingsViewController(NSCoder coder) : base(coder) { }

		public EmailDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Constants.EmailDataEntrySettingsView, NSBundle.MainBundle)
		{
			tabList = new[]
			{
				new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new GeneralTabViewController(ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(UIResources.gbPOP3, new POP3TabViewController(ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(UIResources.gbIMAP, new IMAPTabViewController(ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(UIResources.gbSMTP, new SMTPTabViewController(ConnectionTypeDescriptor))
			};
		}

		public new EmailDataEntrySettingsView View
		{
			get { return (EmailDataEntrySettingsView)base.View; }
		}

		public override void LoadView()
		{
			base.LoadView();

			// This runs after base.LoadView, so the tab view outlet has been loaded before items
			// are added to it.
			tabList.ForEach(tabPage =>
			{
				var newTabViewController = new NSTabViewItem();
				newTabViewController.Label = tabPage.Label;
				// A page without a controller still gets a labelled tab item, but that item has no
				// view.
				if (tabPage.ViewController != null)
				{
					tabPage.ViewController.Bind("Connection".ToNSString(), this, "Connection", ObjectHelper.NSDictionaryEmpty);
					tabPage.ViewController.Bind("isEditable".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
					newTabViewController.View = tabPage.ViewController.View;
				}
				tvSettingsDetails.Add(newTabViewController);
			});
		}

		public override bool OnBeforeOKClick()
		{
			// FirstOrDefault returns null when no type info has the EmailSendEmail connection
			// type.
			var info = ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo =>
			{
				return typeInfo.DataEntryConnectionType == DataEntryConnectionType.EmailSendEmail;
			});

			// Without a send-email type, OK is accepted at once and the base check is skipped.
			if (info == null)
			{
				return true;
			}
			return base.OnBeforeOKClick();
		}
	}
}
