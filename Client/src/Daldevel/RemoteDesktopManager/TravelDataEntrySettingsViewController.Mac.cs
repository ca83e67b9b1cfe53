/*
 * Controls the travel information data entry settings page. Its constructor gives the base
 * controller the descriptor, the nib name and the main bundle, and View casts the loaded view to
 * its concrete type. On OK, validation is skipped when the entry has no travel information type.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using System;
using System.Linq;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TravelDataEntrySettingsViewController")]
    public class TravelDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        #region Constructors

        public TravelDataEntrySettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
        public TravelDataEntrySettingsViewController(NSCoder coder) : base(coder)
		{
		}

        public TravelDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "TravelDataEntrySettingsViewControllerView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// The cast throws InvalidCastException if the nib's view is not a
        /// TravelDataEntrySettingsView.
        /// </summary>
        public new TravelDataEntrySettingsView View
		{
			get
            {
				return (TravelDataEntrySettingsView)base.View;
            }
		}

		#endregion

		#region Methods
        /// <summary>
        /// If no ConnectionTypeInfos item is TravelInformation, this returns true at once and the
        /// base checks never run; otherwise the base decides whether OK goes ahead.
        /// </summary>
        public override bool OnBeforeOKClick()
		{
			var type = this.ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.TravelInformation);

			if (type == null)
			{
				return true;
			}

			return base.OnBeforeOKClick();
		}
        #endregion
    }
}
