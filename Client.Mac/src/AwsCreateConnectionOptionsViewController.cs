/*
 * Builds the list of AWS host types a user can pick from, and keeps the text that goes with the
 * chosen type. The constructor that takes the list stores the pairs and calls SetAvailableHosts.
 * That method publishes the permitted types through HostTypes and selects the one with value 0.
 * The selection's setter then calls SetHostFormText, which stores the matching string in
 * textValue, and SelectedHost reads it back. Each exported setter wraps its assignment in
 * WillChangeValue and DidChangeValue so key-value observers see the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsCreateConnectionOptionsViewController")]
	public partial class AwsCreateConnectionOptionsViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// Pairs each allowed host type with its text. It is null when the handle or coder
		/// constructors are used, and then both SetAvailableHosts and SetHostFormText return at
		/// once.
		/// </summary>
		private readonly List<KeyValuePair<AwsHostType, string>> availableHostTypes;
		private NSArray hostTypes;
		private EnumValueModel selectedHostType;
		private string textValue;

		#endregion

		#region Properties

		[Outlet]
		private HeaderView headerView { get; set; }

		[Export ("hostTypes")]
		public NSArray HostTypes {
			get { return hostTypes; }
			set {
				WillChangeValue ("hostTypes");
				hostTypes = value;
				DidChangeValue ("hostTypes");
			}
		}

		public string SelectedHost { get { return this.textValue; } }

		[Export ("selectedHostType")]
		private EnumValueModel SelectedHostType {
			get { return this.selectedHostType; }
			set {
				WillChangeValue ("selectedHostType");
				this.selectedHostType = value;
				// Runs between the change notifications, so the text is refreshed, with its own
				// textValue notifications, before observers hear that the selection changed.
				this.SetHostFormText ();
				DidChangeValue ("selectedHostType");
			}
		}

		[Export ("textValue")]
		private string textValueProp {
			get { return this.textValue; }
			set {
				WillChangeValue ("textValue");
				this.textValue = value;
				DidChangeValue ("textValue");
			}
		}

		public new AwsCreateConnectionOptionsView View { get { return (AwsCreateConnectionOptionsView)base.View; } }

		#endregion

		#region Constructors

		public AwsCreateConnectionOptionsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsCreateConnectionOptionsViewController (NSCoder coder) : base (coder)
		{
		}

		public AwsCreateConnectionOptionsViewController (List<KeyValuePair<AwsHostType, string>> availableHostTypes) : base("AwsCreateConnectionOptionsViewController", NSBundle.MainBundle)
		{
			this.availableHostTypes = availableHostTypes;
			SetAvailableHosts ();
		}

		#endregion

		#region Private Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = UIResources.FrmAwsCreateConnectionOptions_WizardTitle;
			headerView.Image = ImageResources.RibbonQuickConnectLarge;
		}

		public void SetAvailableHosts()
		{
			if (this.availableHostTypes == null) {
				return;
			}

			List<AwsHostType> hiddenOptions = new List<AwsHostType>();

			// Any enum member with no pair in availableHostTypes is hidden; for example, pairs for
			// just two members leave every other member in hiddenOptions.
			foreach (AwsHostType value in Enum.GetValues (typeof(AwsHostType))) {
				if (this.availableHostTypes.Any (x => x.Key == value) == false) {
					hiddenOptions.Add (value);
				}
			}
			
			this.HostTypes = NSArray.FromObjects (UIHelper.GetEnumValues<AwsHostType>().ToManagedArray<EnumValueModel>().Where (x => hiddenOptions.Contains ((AwsHostType)x.Value) == false).ToArray ());
			// If no remaining type has value 0, or nothing remains, FirstOrDefault gives null and
			// the selection is cleared.
			this.SelectedHostType = this.HostTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == 0);
		}
		
		#endregion

		#region Action

		private void SetHostFormText ()
		{
			if (this.availableHostTypes == null) {
				return;
			}

			// When nothing matches, including a null selection, FirstOrDefault returns a default
			// pair whose Value is null, and that null is passed to StringUtils.NullToEmpty before
			// being stored.
			this.textValueProp = StringUtils.NullToEmpty (this.availableHostTypes.FirstOrDefault (p => this.SelectedHostType != null && (int)p.Key == this.SelectedHostType.Value).Value);
		}

		#endregion
	}
}
