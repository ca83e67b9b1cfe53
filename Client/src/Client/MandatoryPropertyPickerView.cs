/*
 * Lets the user pick one mandatory property, drawn from the MandatoryProperty enum, in a dialog.
 * Values already in use and values that the connection type rules out are left out of the list.
 * AwakeFromNib builds the candidate list once. Each change to the bound searchValue filters that
 * list by a case-insensitive substring of the enum name and rebuilds the array controller's
 * content. The choice is copied into Property either when OK is accepted through OnBeforeOKClick
 * or on a double click, which closes the dialog host with OK. Release detaches the double-click
 * handler that AwakeFromNib attached.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Client
{
	[Register ("MandatoryPropertyPickerView")]
	public class MandatoryPropertyPickerView : BaseView
    {
        /// <summary>
        /// Used by the runtime when it wraps an existing native view object.
        /// </summary>
        public MandatoryPropertyPickerView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public MandatoryPropertyPickerView(NSCoder coder) : base(coder)
        {
        }
    }
    
    [Register("MandatoryPropertyPickerViewController")]
    public class MandatoryPropertyPickerViewController : BaseViewController
    {
	    [Outlet]
	    private NSArrayController acProperties { get; set; }
        
        [Outlet]
        private NSTableView tvProperties { get; set; }

		/// <summary>
		/// Every candidate entity, filled once in AwakeFromNib and not changed after that.
		/// </summary>
		private readonly List<MandatoryPropertyEntity> loadedProperties = new List<MandatoryPropertyEntity>();
		/// <summary>
		/// Entries already in use. The one matching `property` is still offered, so the entry being
		/// edited keeps its current value in the list.
		/// </summary>
		private MandatoryPropertyEntity[] excludedProperties;
		/// <summary>
		/// Rows currently shown. While the search is empty this is the same list instance as
		/// loadedProperties; otherwise it is a new filtered list.
		/// </summary>
		private List<MandatoryPropertyEntity> filteredProperties = new List<MandatoryPropertyEntity>();
		private string searchValue;
		/// <summary>
		/// The entry being edited, or null when a new one is being added.
		/// </summary>
		private MandatoryPropertyEntity property;
		private ConnectionType type;

		public MandatoryPropertyPickerViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MandatoryPropertyPickerViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "MandatoryPropertyPickerView" nib from the main bundle. The arguments are only
        /// stored here; AwakeFromNib reads them once the view has loaded.
        /// </summary>
        public MandatoryPropertyPickerViewController(MandatoryPropertyEntity[] excludedProperties, ConnectionType connectionType, MandatoryPropertyEntity property = null) : base("MandatoryPropertyPickerView", NSBundle.MainBundle)
        {
	        this.excludedProperties = excludedProperties;
	        this.type = connectionType;
	        this.property = property;
        }
        
        public new MandatoryPropertyPickerView View => (MandatoryPropertyPickerView)base.View;

        /// <summary>
        /// The selected property
        /// </summary>
        public MandatoryPropertyEntity Property { get; private set; }
        
        /// <summary>
        /// The search string
        /// </summary>
        [Export("searchValue")]
        private string SearchValue
        {
	        get { return this.searchValue; }
	        set
	        {
		        // The Will/DidChange pair tells key-value observers such as a bound search field
		        // about the change. Filtering runs after the new value is stored, so it reads that
		        // value.
		        WillChangeValue("searchValue");
		        this.searchValue = value;
		        DidChangeValue("searchValue");
		        FilterLoadedProperties();
	        }
        }

        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();

	        // Collects the enum values to hide.
	        var props = new List<MandatoryProperty>();

	        foreach (var p in this.excludedProperties)
	        {
		        // When editing, the edited value is not hidden. For example, editing Host with
		        // excluded entries [Host, Username] hides only Username.
		        if (this.property == null || p.Property != this.property.Property)
		        {
			        props.Add(p.Property);
		        }
	        }

	        // Adds the values that the connection type makes unavailable. VNC, Custom, Telnet and
	        // any type not listed hide nothing more.
	        switch (this.type)
	        {
		        case ConnectionType.SSHTunnel:
		        case ConnectionType.HyperVVmConnect:
		        case ConnectionType.VMwareVsphere:
		        case ConnectionType.VMwareHorizon:
		        case ConnectionType.FileTransferProtocol:
				{
			        props.Add(MandatoryProperty.Host);
			        props.Add(MandatoryProperty.EnvironmentProxyServer);
			        break;
		        }
		        case ConnectionType.BuiltInSSHTerminal:
		        case ConnectionType.ExternalSSHTerminal:
		        {
                    props.Add(MandatoryProperty.Host);

                    props.Add(MandatoryProperty.Username);
                    props.Add(MandatoryProperty.PasswordAccessId);
                    props.Add(MandatoryProperty.Password);
                    
                    props.Add(MandatoryProperty.KeyPhrasePasswordAccessId);
                    props.Add(MandatoryProperty.KeyPhrasePassword);

                    props.Add(MandatoryProperty.Domain);
                    props.Add(MandatoryProperty.PrivateKeyPath);
                    props.Add(MandatoryProperty.EncodingFontName);
                    props.Add(MandatoryProperty.EncodingFontSize);
                    props.Add(MandatoryProperty.EncodingColorName);
                    props.Add(MandatoryProperty.EnvironmentProxyUser);
                    props.Add(MandatoryProperty.EnvironmentProxyPasswordAccessId);
                    props.Add(MandatoryProperty.EnvironmentProxyPassword);
                    props.Add(MandatoryProperty.EnvironmentProxyDomain);
                    props.Add(MandatoryProperty.EnvironmentProxyPort);
                    props.Add(MandatoryProperty.EnvironmentProxyType);
                    props.Add(MandatoryProperty.EnvironmentProxyPrivateKeyPath);
                    props.Add(MandatoryProperty.EnvironmentProxyKeyPhrasePassword);
                    props.Add(MandatoryProperty.EnvironmentProxyServer);

                    break;
		        }
		        case ConnectionType.VNC:
		        case ConnectionType.Custom:
		        case ConnectionType.TelnetTerminal:
		        {
			        break;
		        }
	        }

	        // Every enum value not in props becomes a candidate. Each gets two separate entity
	        // objects, one in the full list and one in the shown list, so both start with the same
	        // content but not the same objects.
	        foreach (MandatoryProperty mp in Enum.GetValues(typeof(MandatoryProperty)))
	        {
		        if (!props.Contains(mp))
		        {
			        this.loadedProperties.Add(new MandatoryPropertyEntity(mp));
			        this.filteredProperties.Add(new MandatoryPropertyEntity(mp));
		        }
	        }
	        
	        // Detached again in Release.
	        this.tvProperties.DoubleClick += this.tvProperties_DoubleClick;

	        BuildTable();
        }

        /// <summary>
        /// Returning false keeps the dialog open: when the base refuses, when no row is selected,
        /// or when the selection is not a MandatoryPropertyEntityModel. Only the first selected
        /// object is used.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
	        if (!base.OnBeforeOKClick())
	        {
		        return false;
	        }

	        if (this.acProperties.SelectedObjects == null || this.acProperties.SelectedObjects.Length == 0)
	        {
		        return false;
	        }

	        if (!(this.acProperties.SelectedObjects[0] is Scaffolds.MandatoryPropertyEntityModel model))
	        {
		        return false;
	        }
	        
	        this.Property = model.MandatoryPropertyEntity;
	        
	        return true;
        }

        public override bool Release()
        {
	        // The handler is detached only when the base release succeeds.
	        if (!base.Release())
	        {
		        return false;
	        }

	        this.tvProperties.DoubleClick -= tvProperties_DoubleClick;
	        
	        return true;
        }

        /// <summary>
        /// Wraps each shown entity in a MandatoryPropertyEntityModel and replaces the array
        /// controller's whole content, which replaces the table rows.
        /// </summary>
        private void BuildTable()
        {
	        var properties = new NSMutableArray();

	        foreach (var p in this.filteredProperties)
	        {
		        properties.Add(new Scaffolds.MandatoryPropertyEntityModel(p));
	        }
	        
	        this.acProperties.Content = properties;
        }

        private void FilterLoadedProperties()
        {
	        // Matching is a case-insensitive substring test on the enum name. For example, "proxy"
	        // keeps EnvironmentProxyServer and EnvironmentProxyPort. A null or empty search shows
	        // the full list again.
	        this.filteredProperties = string.IsNullOrEmpty(this.SearchValue) ? this.loadedProperties : this.loadedProperties.Where(entity => entity.Property.ToString().ToLower().Contains(this.SearchValue.ToLower())).ToList();
	        BuildTable();
        }
        
        /// <summary>
        /// Handles the table double click
        /// </summary>
        private void tvProperties_DoubleClick(object sender, EventArgs e)
        {
	        // A double click acts only when the controller is hosted in a dialog.
	        if (this.DialogHost == null)
	        {
		        return;
	        }

	        if (acProperties.SelectedObjects == null || acProperties.SelectedObjects.Length == 0)
	        {
		        return;
	        }

	        if (!(this.acProperties.SelectedObjects[0] is Scaffolds.MandatoryPropertyEntityModel model))
	        {
		        return;
	        }

	        // Stored before closing so the caller can read Property once the dialog returns OK.
	        this.Property = model.MandatoryPropertyEntity;
	        
	        this.DialogHost.Close(DialogResult.OK);
        }

        /// <summary>
        /// Disposes each outlet that is set and clears it, so a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
	        if (this.acProperties != null)
	        {
		        this.acProperties.Dispose();
		        this.acProperties = null;
	        }

	        if (this.tvProperties != null)
	        {
		        this.tvProperties.Dispose();
		        this.tvProperties = null;
	        }
        }
    }
}
