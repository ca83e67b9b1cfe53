using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Aws create connection options view controller.
	/// </summary>
	[Register("AwsCreateConnectionOptionsViewController")]
	public partial class AwsCreateConnectionOptionsViewController : BaseViewController
	{
		#region Lifetime

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsCreateConnectionOptionsViewController"/>
		/// class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public AwsCreateConnectionOptionsViewController(IntPtr handle)
			: base(handle)
		{
		}



		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsCreateConnectionOptionsViewController"/>
		/// class.
		/// </summary>
		/// <param name="coder">Coder.</param>
		[Export("initWithCoder:")]
		// ReSharper disable once UnusedMember.Global
		public AwsCreateConnectionOptionsViewController(NSCoder coder)
			: base(coder)
		{
		}



		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsCreateConnectionOptionsViewController"/>
		/// class.
		/// </summary>
		/// <param name="availableHostTypes">Allowed host types to be selected (if all allowed, pass null).</param>
		public AwsCreateConnectionOptionsViewController(List< KeyValuePair<AwsHostType, string>> availableHostTypes)
			: base(AwsCreateConnectionOptionsView.NibName, NSBundle.MainBundle)
		{
			_availableHostTypes = availableHostTypes;

			SetAvailableHosts();
		}

		#endregion

		#region Variables

		readonly List < KeyValuePair<AwsHostType, string> > _availableHostTypes;

		#endregion

		#region Properties

		[Export("hostTypes")]
		public NSArray HostTypes {
			get {
				return _hostTypes;
			}
			set {
				WillChangeValue("hostTypes");

				_hostTypes = value;

				DidChangeValue("hostTypes");
			}
		}

		/// <summary>
		/// Setting the host type also recomputes TextValue, nested inside this property's own
		/// change notification, so observers see both values change together.
		/// </summary>
		[Export("selectedHostType")]
		EnumValueModel SelectedHostType {
			get {
				return _selectedHostType;
			}
			set {
				WillChangeValue("selectedHostType");

				_selectedHostType = value;
				this.UpdateSelectedHost ();

				DidChangeValue("selectedHostType");
			}
		}

		/// <summary>
		/// Holds the address text bound to the field; SelectedHost returns whatever it holds at the
		/// moment it is read.
		/// </summary>
		[Export("textValue")]
		string TextValue {
			get {
				return _selectedHost;
			}
			set {
				WillChangeValue("textValue");

				_selectedHost = value;

				DidChangeValue("textValue");
			}
		}

		public string SelectedHost {
			get {
				return TextValue;
			}
		}

		public new AwsCreateConnectionOptionsView View {
			get {
				return (AwsCreateConnectionOptionsView)base.View;
			}
		}

		[Outlet]
		HeaderView headerView { get; set; }
		NSArray _hostTypes;
		EnumValueModel _selectedHostType;
		string _selectedHost;

		#endregion

		#region Lifecycle Events

		/// <summary>
		/// The header outlet exists only once the nib is loaded, so title and image are set here
		/// and not in the constructor.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmAwsCreateConnectionOptions_WizardTitle;
			this.headerView.Image = Managers.ImageResources.RibbonQuickConnectLarge;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Does nothing when no host list was given, which leaves the text unchanged.
		/// </summary>
		void UpdateSelectedHost()
		{
			if (_availableHostTypes == null)
			{
				return;
			}

			// find first line associated to this host
			var line = _availableHostTypes.FirstOrDefault(m => SelectedHostType != null && (int)m.Key == SelectedHostType.Value);

			// store associated value
			TextValue = StringUtils.NullToEmpty(line.Value);
		}

		#endregion

		#region Designer

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion
	}
}
