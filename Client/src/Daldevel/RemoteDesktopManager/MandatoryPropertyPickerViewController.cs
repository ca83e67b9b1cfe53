/*
 * Shows a searchable table of mandatory properties for one connection type and returns the one the
 * user picks. AwakeFromNib starts from every MandatoryProperty value and removes two kinds of
 * entries: those already excluded by the caller, apart from the entry being edited, and those that
 * do not apply to the connection type. It then fills the array controller through BuildTable. Each
 * change to the bound search value refilters the allowed list and rebuilds the table. A choice is
 * stored in Property either by OK or by a row double-click, which closes the dialog host itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Foundation;
using Newtonsoft.Json;
using ObjCRuntime;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager;

[Register("MandatoryPropertyPickerViewController")]
public class MandatoryPropertyPickerViewController : Client.BaseViewController
{
    /// <summary>
    /// Allowed entities, filled once in AwakeFromNib and only read afterwards, serving as the
    /// source that every search filters.
    /// </summary>
    private readonly List<MandatoryPropertyEntity> loadedProperties = [];
    /// <summary>
    /// Entities currently shown in the table; after an empty search this is the same list instance
    /// as loadedProperties.
    /// </summary>
    private List<MandatoryPropertyEntity> filteredProperties = [];
    /// <summary>
    /// Properties already in use; set only by the engine constructor and iterated in AwakeFromNib,
    /// so it must be non-null by then.
    /// </summary>
    private readonly MandatoryPropertyEntity[] excludedProperties;
    /// <summary>
    /// Entity being edited, if any; its own property stays selectable even though it appears in
    /// excludedProperties.
    /// </summary>
    private readonly MandatoryPropertyEntity property;

    private string searchValue;
    private readonly ConnectionType type;

    public MandatoryPropertyPickerViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export ("initWithCoder:")]
    public MandatoryPropertyPickerViewController (NSCoder coder) : base (coder)
    {
    }

    /// <summary>
    /// Loads the "MandatoryPropertyPickerView" nib; a null property means a new entry rather than
    /// an edit.
    /// </summary>
    public MandatoryPropertyPickerViewController(ConnectionEngine engine, MandatoryPropertyEntity[] excludedProperties, ConnectionType connectionType, MandatoryPropertyEntity property = null) : base(engine, "MandatoryPropertyPickerView", NSBundle.MainBundle)
    {
        this.excludedProperties = excludedProperties;
        this.type = connectionType;
        this.property = property;
    }

    /// <summary>
    /// Picked entity, null until OK succeeds or a row is double-clicked.
    /// </summary>
    public MandatoryPropertyEntity Property { get; private set; } = null;

    public new MandatoryPropertyPickerView View => (MandatoryPropertyPickerView)base.View;

    /// <summary>
    /// Key-value-coded so the search field can bind to it; the change notifications let bindings
    /// refresh before the table is refiltered.
    /// </summary>
    [Export("searchValue")]
    string SearchValue
    {
        get => searchValue;
        set
        {
            WillChangeValue("searchValue");
            searchValue = value;
            DidChangeValue("searchValue");

            FilterLoadedProperties();
        }
    }

    [Outlet]
    NSArrayController acProperties { get; set; }

    [Outlet]
    NSTableView tvProperties { get; set; }

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();

        var invalidChoices = new List<MandatoryProperty>();
        foreach (var entity in excludedProperties)
        {
            // Example: editing ProtocolPort while excludedProperties holds ProtocolPort skips it
            // here, but for SSH the switch below still adds ProtocolPort, so it is not offered.
            if (property != null && entity.Property == property.Property)
                continue;

            invalidChoices.Add(entity.Property);
        }

        // Connection types not listed add nothing more, so all non-excluded properties are
        // offered.
        switch (type)
        {
            // Terminal-style connections cannot use domain or port properties.
            case ConnectionType.SSH:
            case ConnectionType.Telnet:
            case ConnectionType.Rlogin:
            case ConnectionType.SshShell:
            case ConnectionType.Wallix:
                invalidChoices.Add(MandatoryProperty.ProtocolDomain);
                invalidChoices.Add(MandatoryProperty.ProtocolPort);
                break;
            // Web and vault style entries drop domain, port, JSON and regex, along with every
            // username, password, MFA and submit-button variant listed here.
            case ConnectionType.WebBrowser:
            case ConnectionType.RemoteDesktopVault:
            case ConnectionType.UsernameJSONEntry:
                invalidChoices.Add(MandatoryProperty.ProtocolDomain);
                invalidChoices.Add(MandatoryProperty.ProtocolJSON);
                invalidChoices.Add(MandatoryProperty.ProtocolRegex);
                invalidChoices.Add(MandatoryProperty.ProtocolUsername);
                invalidChoices.Add(MandatoryProperty.ProtocolUsernameField);
                invalidChoices.Add(MandatoryProperty.ProtocolUsernameRegex);
                invalidChoices.Add(MandatoryProperty.ProtocolUsernameJSON);
                invalidChoices.Add(MandatoryProperty.ProtocolPassword);
                invalidChoices.Add(MandatoryProperty.ProtocolPasswordField);
                invalidChoices.Add(MandatoryProperty.ProtocolPasswordRegex);
                invalidChoices.Add(MandatoryProperty.ProtocolPasswordJSON);
                invalidChoices.Add(MandatoryProperty.ProtocolMFA);
                invalidChoices.Add(MandatoryProperty.ProtocolMFACodeField);
                invalidChoices.Add(MandatoryProperty.ProtocolMFACodeRegex);
                invalidChoices.Add(MandatoryProperty.ProtocolMFACodeJSON);
                invalidChoices.Add(MandatoryProperty.ProtocolSubmitButton);
                invalidChoices.Add(MandatoryProperty.ProtocolSubmitButtonField);
                invalidChoices.Add(MandatoryProperty.ProtocolSubmitButtonRegex);
                invalidChoices.Add(MandatoryProperty.ProtocolSubmitButtonJSON);
                invalidChoices.Add(MandatoryProperty.ProtocolPort);
                break;
        }

        // Separate entity instances go into each list, so the two lists start distinct until the
        // first empty search makes them one.
        foreach (MandatoryProperty mProperty in Enum.GetValues(typeof(MandatoryProperty)))
        {
            if (invalidChoices.Contains(mProperty))
                continue;

            loadedProperties.Add(new MandatoryPropertyEntity(mProperty));
            filteredProperties.Add(new MandatoryPropertyEntity(mProperty));
        }

        // Detached again in Release to avoid a dangling handler on the table.
        tvProperties.DoubleClick += tvProperties_DoubleClick;

        BuildTable();
    }

    /// <summary>
    /// Returning false keeps the dialog open when nothing usable is selected.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
            return false;

        if (acProperties.SelectedObjects == null || acProperties.SelectedObjects.Length == 0)
            return false;

        // Only the first selected object counts; anything that is not a
        // MandatoryPropertyEntityModel is rejected.
        var model = acProperties.SelectedObjects[0] as MandatoryPropertyEntityModel;
        if (model == null)
            return false;

        Property = model.MandatoryPropertyEntity;
        return true;
    }

    public override bool Release()
    {
        if (!base.Release())
            return false;

        tvProperties.DoubleClick -= tvProperties_DoubleClick;

        return true;
    }

    /// <summary>
    /// Replaces the controller's whole content with a fresh array that wraps each filtered entity
    /// in a new model bound to Engine.
    /// </summary>
    void BuildTable()
    {
        var propertiesArray = new NSMutableArray();
        foreach (var entity in filteredProperties)
            propertiesArray.Add(new MandatoryPropertyEntityModel(Engine, entity));

        acProperties.Content = propertiesArray;
    }

    void FilterLoadedProperties()
    {
        // Case-insensitive substring match on the enum name; searching "PORT" lowercases to "port"
        // and keeps ProtocolPort, while a null or empty search shows everything.
        filteredProperties = string.IsNullOrEmpty (SearchValue) ? loadedProperties : loadedProperties.Where (entity => entity.Property.ToString().ToLower().Contains(SearchValue.ToLower())).ToList();

        BuildTable();
    }

    void tvProperties_DoubleClick(object sender, EventArgs e)
    {
        // Without a dialog host there is nothing to close, so the double-click is ignored.
        if (DialogHost == null)
            return;

        if (acProperties.SelectedObjects == null || acProperties.SelectedObjects.Length == 0)
            return;

        var model = acProperties.SelectedObjects[0] as MandatoryPropertyEntityModel;
        if (model == null)
            return;

        Property = model.MandatoryPropertyEntity;
        DialogHost.Close(DialogResult.OK);
    }

    /// <summary>
    /// Disposes the nib outlets and nulls them so no later access reaches a disposed native object.
    /// </summary>
    private void ReleaseDesignerOutlets()
    {
        if (acProperties is not null)
        {
            acProperties.Dispose();
            acProperties = null!;
        }

        if (tvProperties is not null)
        {
            tvProperties.Dispose();
            tvProperties = null!;
        }
    }
}
