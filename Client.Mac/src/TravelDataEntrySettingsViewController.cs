/*
 * Provides the settings editor for travel entries: a view subclass, and a controller that exposes
 * it through a typed View property. On OK, base validation runs only when the entry has a
 * TravelInsurance type.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TravelDataEntrySettingsView")]
	public class TravelDataEntrySettingsView : BaseView
	{
		public TravelDataEntrySettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TravelDataEntrySettingsView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("TravelDataEntrySettingsViewController")]
	public class TravelDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		public TravelDataEntrySettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TravelDataEntrySettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public TravelDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ConnectionTypeStatic.Travel, NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// The base view must be a TravelDataEntrySettingsView, or the cast throws.
		/// </summary>
		public new TravelDataEntrySettingsView View => (TravelDataEntrySettingsView)base.View;

		public override bool OnBeforeOKClick()
		{
			// With no TravelInsurance type info, OK proceeds without base validation.
			if (!ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.Any(x => x.DataEntryConnectionType == DataEntryConnectionType.TravelInsurance))
				return true;

			return base.OnBeforeOKClick();
		}
	}
}
