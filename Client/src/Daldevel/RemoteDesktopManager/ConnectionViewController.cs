/*
 * Backs the general settings page of a connection editor on macOS. It exposes key-value-coded
 * properties that the nib's bindings read, and keeps those properties and the visibility of
 * several outlets in step with ConnectionModel. AwakeFromNib seeds the credential-mode flags from
 * the model, registers observers on five model key paths and hooks the view's window event.
 * Release removes those same five observers and the event before disposing the outlets, so the two
 * lists must stay matched. ObserveValue reruns the Update helpers whenever a credential or display
 * key changes, and the button actions open pickers or dialogs that write their results back into
 * ConnectionModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Client.Scaffolds;
using Client.Resources;
using Client.Helpers;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
  // This controller handle the generic parameter of a connection
  [Register("ConnectionViewController")]
  public partial class ConnectionViewController : BaseConnectionViewController
  {
    /// <summary>
    /// Each constructor ends with UpdateDisplay so the display flags are taken from the model
    /// before any binding reads them; that method writes the backing fields directly, so no change
    /// notification is raised at construction.
    /// </summary>
    public ConnectionViewController(IntPtr handle) : base(handle)
    {
      UpdateDisplay();
    }

    [Export("initWithCoder:")]
    public ConnectionViewController(NSCoder coder) : base(coder)
    {
      UpdateDisplay();
    }

    /// <summary>
    /// Builds the controller around the given connection, loading the ConnectionView nib from the
    /// main bundle.
    /// </summary>
    public ConnectionViewController(Connection connection) : base(connection, "ConnectionView", NSBundle.MainBundle)
    {
      UpdateDisplay();
    }

    /// <summary>
    /// Each exported name is also the key passed to WillChangeValue and DidChangeValue; a binding
    /// only refreshes when the exported name and the notified key are identical, so rename both
    /// together.
    /// </summary>
    const string ExportNameAvailableDisplayModes = "availableDisplayModes";
    /// <summary>
    /// Starts as an empty array, so a binding that reads the list before one is assigned gets an
    /// empty list rather than null.
    /// </summary>
    NSArray _availableDisplayModes = new NSArray();
    [Export(ExportNameAvailableDisplayModes)]
    public NSArray AvailableDisplayModes
    {
      get
      {
        return _availableDisplayModes;
      }
      set
      {
        // The will/did pair brackets the write so bindings and observers see the new value;
        // assigning the backing field directly skips that notification.
        WillChangeValue(ExportNameAvailableDisplayModes);
        _availableDisplayModes = value;
        DidChangeValue(ExportNameAvailableDisplayModes);
      }
    }

    /// <summary>
    /// Set to true in AwakeFromNib and again after every credential key change in ObserveValue; no
    /// line here sets it to false.
    /// </summary>
    const string ExportNameCanChangeCredentialsMode = "canChangeCredentialsMode";
    bool _canChangeCredentialsMode;
    [Export(ExportNameCanChangeCredentialsMode)]
    public bool CanChangeCredentialsMode
    {
      get
      {
        return _canChangeCredentialsMode;
      }
      set
      {
        WillChangeValue(ExportNameCanChangeCredentialsMode);
        _canChangeCredentialsMode = value;
        DidChangeValue(ExportNameCanChangeCredentialsMode);
      }
    }

    /// <summary>
    /// True unless the connection uses one of the two full-screen display modes; recomputed by
    /// UpdateDisplay and by the Connection.DisplayMode branch of ObserveValue.
    /// </summary>
    const string ExportNameDisplayMonitorEnabled = "displayMonitorEnabled";
    bool _displayMonitorEnabled;
    [Export(ExportNameDisplayMonitorEnabled)]
    public bool DisplayMonitorEnabled
    {
      get
      {
        return _displayMonitorEnabled;
      }
      set
      {
        WillChangeValue(ExportNameDisplayMonitorEnabled);
        _displayMonitorEnabled = value;
        DidChangeValue(ExportNameDisplayMonitorEnabled);
      }
    }

    const string ExportNameIsSecurityGroupAvailable = "isSecurityGroupAvailable";
    [Export(ExportNameIsSecurityGroupAvailable)]
    public bool IsSecurityGroupAvailable
    {
      get
      {
        // Computed with no backing field and no change notification, so bindings only see a new
        // result when they query again; true only for an advanced data source when the editor was
        // not opened from the private vault.
        return Kernel.ConnectionService.DataSource.IsAdvancedDataSource && ConnectionEditMode != ConnectionEditMode.FromPrivateVault;
      }
    }

    const string ExportNameCredentialsVisible2 = "credentialsVisible";
    bool _credentialsVisible;
    /// <summary>
    /// Private in C# but exported, so the nib can still bind to it; UpdateSelectCredential is its
    /// only writer.
    /// </summary>
    [Export(ExportNameCredentialsVisible2)]
    bool credentialsVisible
    {
      get
      {
        return _credentialsVisible;
      }
      set
      {
        WillChangeValue(ExportNameCredentialsVisible2);
        _credentialsVisible = value;
        DidChangeValue(ExportNameCredentialsVisible2);
      }
    }

    const string ExportNameLblNameText = "lblNameText";
    [Export(ExportNameLblNameText)]
    public string LblNameText
    {
      get
      {
        // In template mode the label uses the template-name caption, for example the template-name
        // resource followed by ":", otherwise the plain name caption with the same colon.
        if (IsTemplateMode)
        {
          return UIResources.lblTemplateName + ":";
        }
        return UIResources.lblName + ":";
      }
    }

    const string ExportNameLblNameTextColor = "lblNameTextColor";
    [Export(ExportNameLblNameTextColor)]
    public NSColor LblNameTextColor
    {
      get
      {
        // Template mode greys the name label; every other mode uses the system control text
        // colour.
        if (IsTemplateMode)
        {
          return Client.ColorConstants.HightlightedGray;
        }

        return NSColor.ControlText;
      }
    }

    const string ExportNamePrivateVaultSearch = "privateVaultSearch";
    /// <summary>
    /// This flag, PrivilegedAccount and SessionSpecificCredentials each mirror a different
    /// CredentialSourceModeValue, so at most one of them is true; they are rewritten together in
    /// AwakeFromNib and ObserveValue.
    /// </summary>
    bool _privateVaultSearch;
    [Export(ExportNamePrivateVaultSearch)]
    public bool PrivateVaultSearch
    {
      get
      {
        return _privateVaultSearch;
      }
      set
      {
        WillChangeValue(ExportNamePrivateVaultSearch);
        _privateVaultSearch = value;
        DidChangeValue(ExportNamePrivateVaultSearch);
      }
    }

    const string ExportNamePrivilegedAccount = "privilegedAccount";
    bool _privilegedAccount;
    [Export(ExportNamePrivilegedAccount)]
    public bool PrivilegedAccount
    {
      get
      {
        return _privilegedAccount;
      }
      set
      {
        WillChangeValue(ExportNamePrivilegedAccount);
        _privilegedAccount = value;
        DidChangeValue(ExportNamePrivilegedAccount);
      }
    }

    const string ExportNameSessionSpecificCredentials = "sessionSpecificCredentials";
    /// <summary>
    /// True when the mode value is null or NoneNew, so a model with no mode set is treated as using
    /// session-specific credentials.
    /// </summary>
    bool _sessionSpecificCredentials;
    [Export(ExportNameSessionSpecificCredentials)]
    public bool SessionSpecificCredentials
    {
      get
      {
        return _sessionSpecificCredentials;
      }
      set
      {
        WillChangeValue(ExportNameSessionSpecificCredentials);
        _sessionSpecificCredentials = value;
        DidChangeValue(ExportNameSessionSpecificCredentials);
      }
    }

    /// <summary>
    /// Records whether an embedded credential has been set. It is read only through the two
    /// computed properties below, which also require the Embedded mode, and it is written without
    /// notification, so UpdateEmbeddedCredential must be called to push its effect to the outlets.
    /// </summary>
    bool _showEmbeddedCredential;
    const string ExportNameShowEmbeddedCredential = "showEmbeddedCredential";
    [Export(ExportNameShowEmbeddedCredential)]
    public bool ShowEmbeddedCredential
    {
      get
      {
        // Example: with mode Embedded and the flag true, this returns true and
        // ShowSetEmbededCredential returns false; a null model, a null mode value or any other
        // mode makes both return false.
        if (ConnectionModel != null)
        {
          if (ConnectionModel.CredentialSourceModeValue != null)
          {
            if (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Embedded)
            {
              return _showEmbeddedCredential;
            }
          }
        }
        return false;
      }
    }

    const string ExportNameShowSetEmbeddedCredential = "showSetEmbeddedCredential";
    [Export(ExportNameShowSetEmbeddedCredential)]
    public bool ShowSetEmbededCredential
    {
      get
      {
        if (ConnectionModel != null)
        {
          if (ConnectionModel.CredentialSourceModeValue != null)
          {
            if (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Embedded)
            {
              // Complement of the flag within the Embedded mode, so in that mode exactly one of
              // the change and set buttons is visible, and outside it neither is.
              return !_showEmbeddedCredential;
            }
          }
        }
        return false;
      }
    }

    const string ExportNameSupportEmbedded = "supportEmbedded";
    bool _supportEmbedded;
    [Export(ExportNameSupportEmbedded)]
    public bool SupportEmbedded
    {
      get
      {
        return _supportEmbedded;
      }
      set
      {
        WillChangeValue(ExportNameSupportEmbedded);
        _supportEmbedded = value;
        DidChangeValue(ExportNameSupportEmbedded);
      }
    }

    const string ExportNameSupportExternal = "supportExternal";
    bool _supportExternal;
    [Export(ExportNameSupportExternal)]
    public bool SupportExternal
    {
      get
      {
        return _supportExternal;
      }
      set
      {
        WillChangeValue(ExportNameSupportExternal);
        _supportExternal = value;
        DidChangeValue(ExportNameSupportExternal);
      }
    }

    /// <summary>
    /// Holds the credential connection ID that the current dynamic value was chosen for;
    /// UpdateShowSelectedCredential compares it with the model's ID and clears the dynamic value
    /// and description when they differ.
    /// </summary>
    string CredentialDynamicConnectionID { get; set; }

    [Export("supportHostRepository")]
    bool supportHostRepository
    {
      // False when there is no connection; otherwise ConnectionTypeManager decides from the type
      // and sub-type pair. Computed, so it raises no change notification.
      get
      {
        if (Connection != null)
        {
          return ConnectionTypeManager.SupportHostRepository(Connection.ConnectionType, Connection.ConnectionSubType);
        }

        return false;
      }
    }

    /// <summary>
    /// Every assignment in this class sets it to false: in UpdateDisplay and on each display-mode
    /// change.
    /// </summary>
    bool _unsupportedDisplayMode;
    const string ExportNameUnsupportedDisplayMode = "unsupportedDisplayMode";
    [Export(ExportNameUnsupportedDisplayMode)]
    public bool UnsupportedDisplayMode
    {
      get
      {
        return _unsupportedDisplayMode;
      }
      set
      {
        WillChangeValue(ExportNameUnsupportedDisplayMode);
        _unsupportedDisplayMode = value;
        DidChangeValue(ExportNameUnsupportedDisplayMode);
      }
    }

    public ConnectionView View
    {
      get
      {
        // The cast throws if the nib's root view is not a ConnectionView.
        return (ConnectionView) base.View;
      }
    }

    public override void AwakeFromNib()
    {
      // Runs after the nib's outlets are connected. With no model it returns before any binding or
      // observer is set up, and Release skips observer removal under the same null check.
      base.AwakeFromNib();
      
      if(ConnectionModel == null)
        return;
      
      if (IsTemplateMode)
      {
        // Template mode replaces the model's name with the name the template service reports for
        // the underlying connection.
        ConnectionModel.Name = Kernel.TemplateService.GetTemplateName(ConnectionModel.Connection);
      }

      if (ipImage != null)
      {
        // The picker's image and default image are bound to the model's Image and defaultImage
        // keys, with an empty options dictionary.
        ipImage.Bind(new NSString("image"), ConnectionModel, "Image", ObjectHelper.NSDictionaryEmpty);
        ipImage.Bind(new NSString("defaultImage"), ConnectionModel, "defaultImage", ObjectHelper.NSDictionaryEmpty);
        // Outside the detail pane the picker is given GetImages as a delegate rather than a ready
        // array of images.
        if (ConnectionEditMode != Daldevel.RemoteDesktopManager.ConnectionEditMode.FromDetailPane)
        {
          ipImage.AddDefaultImageList(GetImages);
        }

        // With no image yet, the first entry from GetImages, the plain default image of the type,
        // becomes the picker's image; GetImages returns an empty array when the type has no
        // default, hence the length check.
        if (ConnectionModel.Image == null)
        {
          var rdmImageArray = GetImages();
          if (rdmImageArray.Length > 0)
          {
            this.ipImage.Image = (NSImage)rdmImageArray[0].Image;
          }
        }
      }

      // setup defaults values
      if (Connection != null)
      {
        // Seeds the available display modes from the connection's sub-mode; later VPN sub-type
        // changes call the same method through ObserveValue.
        UpdateDisplayMode(Connection.SubMode);
      }

      if (ConnectionModel.CredentialSourceModeValue != null)
      {
        // A dynamic credential mode whose credential connection cannot be resolved shows a
        // validation message up front.
        if (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.CredentialDynamic)
        {
          if (ConnectionModel.CredentialConnection == null)
          {
            Kernel.UIService.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionThisSettingWillBeLost);
          }
        }
      }
            
      // Set before the observers are added: the Initial option fires ObserveValue at once, and
      // UpdateShowSelectedCredential would otherwise see a mismatched ID and clear the stored
      // dynamic value.
      CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
      SessionSpecificCredentials = ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.NoneNew;
      PrivateVaultSearch = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.PrivateVaultSearch;
      PrivilegedAccount = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Privileged;
      CanChangeCredentialsMode = true;
      // Also set before the observers, so the initial UpdateEmbeddedCredential call shows the
      // right embedded button.
      _showEmbeddedCredential = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Embedded;

      // The first four paths use the Initial option, so ObserveValue runs for each one immediately
      // and applies the credential and display state to the outlets. The VPN sub-type uses only
      // New, so it fires on later changes and carries the new value in the change dictionary.
      // Release removes these same five paths.
      ConnectionModel.AddObserver(this, "CredentialConnection.ConnectionSubType".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
      ConnectionModel.AddObserver(this, "CredentialConnectionID".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
      ConnectionModel.AddObserver(this, "CredentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
      ConnectionModel.AddObserver(this, "Connection.DisplayMode".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
      ConnectionModel.AddObserver(this, "VPN.ApplicationSubType".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

      // Focus goes to the name field once the view joins a window; Release detaches this handler.
      View.DidMoveToWindow += HandleDidMoveToWindow;

      UpdateJumpButton();
    }

    /// <summary>
    /// The preferred size is the header box's current frame, for example a header of 500 by 120
    /// gives 500 by 120; nothing else in the view affects the result.
    /// </summary>
    public override void CalculatePreferredSize()
    {
      var height = bHeader.Frame.Height;
      var width = bHeader.Frame.Width;

      View.PreferredSize = new CGSize(width, height);
    }

    void HandleDidMoveToWindow()
    {
      txtName.BecomeFirstResponder();
    }

    public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
    {
      // Thereis three possible order:
      //    ConnectionSubType, CredentialmodeValue then CredentialConnection
      //    CredentialSourceModeValue, CredentialConnection then ConnectionSubType
      //    CredentialConnection, CredentialSourceModeValue then ConnectionSubType 
      // So when some element is changed, we update all elements
      
      if (keyPath == "CredentialConnection.ConnectionSubType" ||
         keyPath == "CredentialSourceModeValue" ||
         keyPath == "CredentialConnectionID")
      {
        // Only notifications whose object is this controller's ConnectionModel are handled here.
        // Anything else, including a matching key path from another object, falls through to the
        // base implementation.
        if (control == ConnectionModel)
        {
          // UpdateShowSelectedCredential runs while CredentialDynamicConnectionID still holds the
          // previous ID.
          UpdateSelectCredential();
          UpdateEmbeddedCredential();
          UpdateShowSelectedCredential();

          if (keyPath == "CredentialConnectionID")
          {
            // Updated only after UpdateShowSelectedCredential has run, so a change of credential
            // connection is seen as a mismatch and the old dynamic value and description are
            // cleared; moving this line earlier would keep a value that was chosen for the
            // previous credential.
            CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
          }

          UpdateLastPassCredentialValue();
          UpdateMyCredentialValue();

          // Same derivation as in AwakeFromNib; keep the two copies in step.
          SessionSpecificCredentials = ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.NoneNew;
          PrivateVaultSearch = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.PrivateVaultSearch;
          PrivilegedAccount = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Privileged;
          CanChangeCredentialsMode = true;

          return;
        }
      }
      else if (keyPath == "Connection.DisplayMode")
      {
        if (control == ConnectionModel)
        {
          // The same test as UpdateDisplay, but through the property setters, so bound controls
          // refresh.
          DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.MstscFullScreen &&
                                  ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.RdclientFullScreen;

          UnsupportedDisplayMode = false;
          return;
        }
      }
      else if (keyPath == "VPN.ApplicationSubType")
      {
        if (control == ConnectionModel)
        {
          // The new value is present because this path was registered with the New option; a
          // missing or non-numeric value leaves the display modes unchanged.
          var newValue = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as NSNumber;
          if(newValue != null)
          {
            UpdateDisplayMode(newValue.Int32Value);
          }
          return;
        }
      }

      base.ObserveValue(keyPath, control, change, context);
    }

    public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
    {
      // Uses only the first descriptor, and does nothing for a null list, an empty list or a
      // missing model.
      if (selectedTypeDescriptors == null || ConnectionModel == null)
      {
        return;
      }

      var typeDescriptor = selectedTypeDescriptors.FirstOrDefault();
      if (typeDescriptor == null)
      {
        return;
      }

      // A VPN application value sets the VPN settings and writes the sub-type through the model on
      // the VPN.ApplicationSubType path, the same path observed in AwakeFromNib.
      if (typeDescriptor.TypeValue is VPNApplication)
      {
        ConnectionModel.Connection.ConnectionType = ConnectionType.VPN;
        ConnectionModel.Connection.VPN.Application = (VPNApplication)typeDescriptor.TypeValue;
        ConnectionModel.VPN.ApplicationSubType = typeDescriptor.SubType;
        return;
      }

      // A sync type value fills the nested sync settings with the type and its sub-type.
      if (typeDescriptor.TypeValue is SyncConnectionType)
      {
        ConnectionModel.Connection.ConnectionType = ConnectionType.Sync;
        ConnectionModel.Connection.Sync.SyncType = (SyncConnectionType)typeDescriptor.TypeValue;
        ConnectionModel.Connection.Sync.ConnectionSubType = typeDescriptor.SubType;
        return;
      }

      // Any other value is mapped to a connection type by ConnectionTypeDescriptor, and the
      // sub-type is stored on the model.
      ConnectionModel.Connection.ConnectionType = ConnectionTypeDescriptor.ToConnectionType(typeDescriptor.TypeValue);
      ConnectionModel.ConnectionSubType = typeDescriptor.SubType;
    }

    public override bool Release()
    {
      // Tears down only when the base release succeeds; a false result returns early and leaves
      // the observers, the window handler and the outlets in place.
      if (!base.Release())
      {
        return false;
      }

      if (ConnectionModel != null)
      {
        // Observers are removed before the outlets are disposed, because ObserveValue writes to
        // those outlets.
        ConnectionModel.RemoveObserver(this, "CredentialConnection.ConnectionSubType", IntPtr.Zero);
        ConnectionModel.RemoveObserver(this, "CredentialConnectionID", IntPtr.Zero);
        ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
        ConnectionModel.RemoveObserver(this, "Connection.DisplayMode", IntPtr.Zero);
        ConnectionModel.RemoveObserver(this, "VPN.ApplicationSubType", IntPtr.Zero);
      }

      View.DidMoveToWindow -= HandleDidMoveToWindow;

      ReleaseDesignerOutlets();

      return true;
    }

    #region Button Action

    [Action("btnDeleteSelectedLastPass_Click:")]
    void btnDeleteSelectedLastPass_Click(NSObject sender)
    {
      // Clearing the description makes the following UpdateShowSelectedCredential hide this delete
      // button.
      ConnectionModel.CredentialDynamicValue = string.Empty;
      ConnectionModel.CredentialDynamicDescription = string.Empty;

      UpdateShowSelectedCredential();
    }

    [Action("btnSelectFromList_Click:")]
    void btnSelectFromList_Click(NSObject sender)
    {
      // Resolves the credential connection by the model's ID in the data-source engine, then lets
      // CredentialTypeManager browse its dynamic values, passing in the current value and
      // description.
      CredentialDynamicParameterBrowseResult dynamicValue = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(ConnectionModel.CredentialConnectionID), ConnectionModel.CredentialDynamicValue, ConnectionModel.CredentialDynamicDescription);

      // A null result or a false Result leaves the model unchanged. On success the ID is recorded,
      // so UpdateShowSelectedCredential treats the value as belonging to this credential and keeps
      // it.
      if (dynamicValue != null && dynamicValue.Result)
      {
        ConnectionModel.CredentialDynamicValue = dynamicValue.Value;
        ConnectionModel.CredentialDynamicDescription = dynamicValue.Description;

        CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
        UpdateShowSelectedCredential();
      }
    }

    [Action("butBrowseClick:")]
    void butBrowseClick(NSObject sender)
    {
      // Session groups only, and several may be chosen, which the ";"-joined result below relies
      // on.
      var controller = new SelectGroupController
      {
        ShowSessionGroup = true,
        AllowsMultipleSelection = true
      };

      // The list comes from the private vault's connections while that service is current,
      // otherwise from the main connection service.
      if (Kernel.PrivateConnectionService.IsCurrent)
      {
        controller.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
      }
      else
      {
        controller.LoadConnectionList(Kernel.ConnectionService.Connections);
      }

      // A cancelled sheet or an empty selection leaves the group unchanged.
      if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel || controller.SelectedNodes.IsNullOrEmpty())
      {
        return;
      }

      // Builds a ";"-joined list from the selected nodes' tags, skipping root nodes, which
      // have no parent. For example, nodes tagged "Servers" and "Web" give "Servers;Web". If only
      // roots are selected, the group becomes empty.
      string group = string.Empty;

      foreach (TreeListNode node in controller.SelectedNodes)
      {
        if (node.ParentNode != null)
        {
          if (!string.IsNullOrEmpty(group))
          {
            group += ";";
          }

          group += node.Tag.ToString();
        }
      }
      ConnectionModel.Group = group;
    }

    [Action("butBrowseCredentialsClick:")]
    void butBrowseCredentialsClick (NSObject sender)
    {
      Connection[] connections;

      // Dynamic mode browses the current UI engine's credential entries; every other mode browses
      // the private vault's. The chosen entry is then stored in the link that matches the same
      // mode.
      if(ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.CredentialDynamic)
      {
        connections = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;
      }
      else
      {
        connections = EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;
      }
      
      var result = ActionManager.BrowseCredentials(connections);
      // A null result leaves both credential links unchanged.
      if (result != null)
      {
        if (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.CredentialDynamic)
        {
          ConnectionModel.CredentialConnection = new ConnectionModel(result);
        }
        else
        {
          ConnectionModel.PersonalCredentialConnection = new ConnectionModel(result);
        }
      }
    }

    [Action("butBrowseHostsClick:")]
    void butBrowseHostsClick (NSObject sender)
    {
      // Offers the data-source engine's hosts; a null result leaves the host link unchanged.
      var conn = ActionManager.BrowseHosts(EngineCurrencyManager.DataSourceEngine.Hosts);
      if (conn != null)
      {
        ConnectionModel.HostConnection = new ConnectionModel(conn);
      }
    }

    [Action("butBrowsePrivilegedAccessesClick:")]
    void butBrowsePrivilegedAccessesClick (NSObject sender)
    {
      // Copies the selected entry's ID and name onto the model.
      var cred = PAMManager.SelectPAMCredentialFromPrompt();
      ConnectionModel.PamCredentialID = cred.Id;
      ConnectionModel.PamCredentialName = cred.Name;
    }

    [Action("butChangeCredentialsGroupClick:")]
    void butChangeCredentialsGroupClick(NSObject sender)
    {
      // Credential groups only, with a single selection.
      var controller = new SelectGroupController
      {
        ShowCredentialGroup = true,
        ShowSessionGroup = false,
        AllowsMultipleSelection = false
      };


      controller.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);

      if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel || controller.SelectedNodes.IsNullOrEmpty())
      {
        return;
      }
      // Joined with a backslash and skipping root nodes, as in the group picker above: a single
      // node tagged "Admins" gives "Admins", while selecting only a root gives an empty group.
      string group = string.Empty;

      foreach (TreeListNode node in controller.SelectedNodes)
      {
        if (node.ParentNode != null)
        {
          if (!string.IsNullOrEmpty(group))
          {
            group += @"\";
          }

          group += node.Tag.ToString();
        }
      }
      ConnectionModel.CredentialConnectionGroup = group;
    }

    [Action("butChangeEmbededCredentialClick:")]
    void butChangeEmbededCredentialClick(NSObject sender)
    {
      ShowEmbedCredentialDialog();
    }

    [Action("butMyCredentialsClick:")]
    void butMyCredentialsClick(NSObject sender)
    {
      ActionManager.EditMyPersonalCredentials();
    }

    [Action("butSetEmbeddedCredentialClick:")]
    void butSetEmbeddedCredentialClick(NSObject sender)
    {
      // Restricts the add dialog to credential types in add-only mode, so the user only picks
      // which kind of credential to embed.
      var viewModel = new ConnectionItemListViewModel
      {
        CanLoadContactTypes = false,
        CanLoadCredentialTypes = true,
        CanLoadDataEntryTypes = false,
        CanLoadDataEntryTemplates = false,
        CanLoadDocumentTypes = false,
        CanLoadGroupTypes = false,
        CanLoadImportTypes = false,
        CanLoadSessionScriptToolTypes = false,
        CanLoadSessionTypes = false,
        CanLoadSyncTypes = false,
        CanLoadTemplates = false,
        CanLoadVPNTypes = false,
        CanShowGeneral = false,
        ImportOnly = false,
        IsChild = false,
        AddOnly = true
      };

      var controller = new AddConnectionViewController(viewModel);
      if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
        return;

      var credentialTypes = controller.GetList();
      // The first chosen type is written onto the live connection before the editor opens on a
      // clone, so the clone starts with that credential type.
      Connection.Credentials.CredentialType = credentialTypes[0].Credentials.CredentialType;

      // The dialog's result becomes the embedded flag, so cancelling it keeps the set button
      // visible. UpdateEmbeddedCredential is needed because the computed properties raise no
      // change notification.
      _showEmbeddedCredential = ShowEmbedCredentialDialog();

      UpdateEmbeddedCredential();
    }

    bool ShowEmbedCredentialDialog()
    {
      // Edits a clone inside a host dialog, so cancelling leaves the real connection's credentials
      // untouched. On OK the clone's credentials are assigned back and the model's credential
      // state is reset. The finally block releases both controllers whether the method returns or
      // throws, and the return value reports whether OK was chosen.
      var managedConnection = Connection.Clone(true, true);
      var credentialsController = new ConnectionCredentialsViewController(managedConnection);
      var controller = new ConnectionHostViewController(credentialsController, managedConnection, ConnectionType.RDMCredential, ConnectionOverrideMode.Normal, default(ConnectionEditMode));
      controller.CanChangeType = true;
      controller.ShowSidebar = true;
      try
      {
        if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
        {
          return false;
        }
        Connection.Credentials = managedConnection.Credentials;
        ConnectionModel.ResetCredentialsModel();
        return true;
      }
      finally
      {
        controller.Release();
        credentialsController.Release();
      }
    }

    [Action("butJumpClick:")]
    void butJumpClick(NSObject sender)
    {
      // The dialog is keyed by the connection ID and the model's jump settings.
      var controller = new ConnectionJumpViewController(Connection.ID, ConnectionModel.Jump);
      try
      {
        controller.ShowDialog();
      }
      finally
      {
        controller.Release();
      }

      // Runs after the dialog returns and its controller is released, so the label reflects any
      // jump change made in it.
      UpdateJumpButton();
    }
    #endregion Button Action

    #region Private Method

    /// <summary>
    /// Builds the default image list: the type's large image first, looked up by application and
    /// sub-type for VPN connections and by type and sub-type for others, then the coloured
    /// variants. When there is no large image the result is empty, even if coloured variants exist.
    /// Example: one default and three coloured variants give four entries, with the plain image at
    /// index 0.
    /// </summary>
    RDMImage[] GetImages()
    {
      Image image;
      if (Connection.ConnectionType == ConnectionType.VPN)
      {
        image = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.VPN.Application, ConnectionModel.Connection.VPN.ApplicationSubType);
      }
      else
      {
        image = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.ConnectionType, ConnectionModel.Connection.ConnectionSubType);
      }

      if (image != null)
      {
        List<RDMImage> imageList = new List<RDMImage>();
        imageList.Add(new RDMImage(image, null));
        var colorImage = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();
        if (colorImage != null)
        {
          imageList.AddRange(colorImage);
        }

        return imageList.ToArray();
      }

      return new RDMImage[0];
    }

    void UpdateDisplay()
    {
      // Writes the backing fields directly, so no change notification is sent; this is the
      // construction-time counterpart of the Connection.DisplayMode branch in ObserveValue.
      _displayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.MstscFullScreen &&
                               ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.RdclientFullScreen;
      _unsupportedDisplayMode = false;
    }

    void UpdateJumpButton()
    {
      // Without a model the label is computed for a null jump connection; SizeToFit resizes the
      // button to fit the new title.
      butJump.Title = JumpManager.GetJumpLabel(ConnectionModel?.Jump.JumpConnection);
      butJump.SizeToFit();
    }

    void UpdateSelectCredential()
    {
      // The credentials section shows when the type supports credentials, or when the connection
      // already links to a credential connection.
      credentialsVisible = ConnectionTypeManager.SupportCredentials(Connection.ConnectionType, Connection.ConnectionSubType) || (Connection != null && !string.IsNullOrEmpty(Connection.CredentialConnectionID));
    }

    void UpdateShowSelectedCredential()
    {
      // Everything in the dynamic-credential section is hidden unless the mode is
      // CredentialDynamic.
      bool isHide = ConnectionModel == null || ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value != (int)CredentialSourceMode.CredentialDynamic;

      // Shown only in dynamic mode when CredentialConnectionID equals the string form of
      // Guid.Empty; any other ID hides the group label and its button.
      lblCredentialGroupName.Hidden = isHide || ConnectionModel.CredentialConnectionID != Guid.Empty.ToString();
      butChangeCredentialsGroup.Hidden = isHide || ConnectionModel.CredentialConnectionID != Guid.Empty.ToString();

      // Example: dynamic mode with a credential that supports dynamic values and an ID matching
      // the remembered one shows the list button. Switching to another credential makes the IDs
      // differ, which hides the button and clears the stored value and description.
      if (!isHide &&
          CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.CredentialConnectionID) &&
          CredentialDynamicConnectionID == ConnectionModel.CredentialConnectionID)
      {
        btnSelectFromList.Hidden = false;
      }
      else
      {
        btnSelectFromList.Hidden = true;
        ConnectionModel.CredentialDynamicValue = string.Empty;
        ConnectionModel.CredentialDynamicDescription = string.Empty;
      }

      // The delete button shows only beside a visible list button, and only when a description has
      // been chosen.
      if (!btnSelectFromList.Hidden && !string.IsNullOrEmpty(ConnectionModel.CredentialDynamicDescription))
      {
        btnDeleteSelectedLastPass.Hidden = false;
      }
      else
      {
        btnDeleteSelectedLastPass.Hidden = true;
      }

      cbCredentials.Hidden = isHide;
      // In the mode that shows cbPersonalCredential, the browse button keeps whatever visibility
      // it already has.
      if (ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value != (int)CredentialSourceMode.LastPass)
      {
        btnBrowseCredentials.Hidden = isHide;
      }
    }

    void UpdateEmbeddedCredential()
    {
      // Must be called after any change to the mode or to _showEmbeddedCredential, because the
      // computed properties it reads raise no notification.
      lblEmbededCredentialName.Hidden = !ShowEmbeddedCredential;
      butChangeEmbeddedCredential.Hidden = !ShowEmbeddedCredential;
      butSetEmbeddedCredential.Hidden = !ShowSetEmbededCredential;
    }

    void UpdateMyCredentialValue()
    {
      // The personal credentials button shows only in Personal mode; a null mode value hides it.
      butMyCredentials.Hidden = ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value != (int)CredentialSourceMode.Personal;
    }

    void UpdateLastPassCredentialValue()
    {
      // False for a null model or a null mode value, which hides the personal credential popup.
      bool isDisplay = ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.LastPass;

      cbPersonalCredential.Hidden = !isDisplay;
    }
    #endregion Private Method

    #region Outlets

    /// <summary>
    /// The nib loader connects these outlets, and they stay null until the view loads;
    /// ReleaseDesignerOutlets disposes them.
    /// </summary>
    [Outlet]
    NSBox bHeader { get; set; }

    [Outlet]
    NSButton btnBrowseCredentials { get; set; }

    [Outlet]
    NSButton btnDeleteSelectedLastPass { get; set; }

    [Outlet]
    NSButton btnSelectFromList { get; set; }

    [Outlet]
    NSButton butChangeCredentialsGroup { get; set; }

    [Outlet]
    NSButton butChangeEmbeddedCredential { get; set; }

    [Outlet]
    NSButton butJump { get; set; }

    [Outlet]
    NSButton butMyCredentials { get; set; }

    [Outlet]
    NSButton butSetEmbeddedCredential { get; set; }

    [Outlet]
    NSPopUpButton cbCredentials { get; set; }

    [Outlet]
    NSPopUpButton cbPersonalCredential { get; set; }

    [Outlet]
    RDMImagePicker ipImage { get; set; }

    [Outlet]
    NSTextField lblCredentialGroupName { get; set; }

    [Outlet]
    NSTextField lblEmbededCredentialName { get; set; }

    [Outlet]
    NSTextField lblLastPassSelection { get; set; }

    [Outlet]
    NSTextField txtName { get; set; }

    /// <summary>
    /// Disposes each connected outlet and sets it to null, so a repeated call skips it; called last
    /// from Release, after the observers and the window handler are removed.
    /// </summary>
    void ReleaseDesignerOutlets()
    {
      if (bHeader != null)
      {
        bHeader.Dispose();
        bHeader = null;
      }

      if (btnBrowseCredentials != null)
      {
        btnBrowseCredentials.Dispose();
        btnBrowseCredentials = null;
      }

      if (btnDeleteSelectedLastPass != null)
      {
        btnDeleteSelectedLastPass.Dispose();
        btnDeleteSelectedLastPass = null;
      }

      if (btnSelectFromList != null)
      {
        btnSelectFromList.Dispose();
        btnSelectFromList = null;
      }

      if (butChangeCredentialsGroup != null)
      {
        butChangeCredentialsGroup.Dispose();
        butChangeCredentialsGroup = null;
      }

      if (butChangeEmbeddedCredential != null)
      {
        butChangeEmbeddedCredential.Dispose();
        butChangeEmbeddedCredential = null;
      }

      if (butJump != null)
      {
        butJump.Dispose();
        butJump = null;
      }

      if (butMyCredentials != null)
      {
        butMyCredentials.Dispose();
        butMyCredentials = null;
      }

      if (butSetEmbeddedCredential != null)
      {
        butSetEmbeddedCredential.Dispose();
        butSetEmbeddedCredential = null;
      }

      if (cbCredentials != null)
      {
        cbCredentials.Dispose();
        cbCredentials = null;
      }

      if (cbPersonalCredential != null)
      {
        cbPersonalCredential.Dispose();
        cbPersonalCredential = null;
      }

      if (ipImage != null)
      {
        ipImage.Dispose();
        ipImage = null;
      }

      if (lblCredentialGroupName != null)
      {
        lblCredentialGroupName.Dispose();
        lblCredentialGroupName = null;
      }

      if (lblEmbededCredentialName != null)
      {
        lblEmbededCredentialName.Dispose();
        lblEmbededCredentialName = null;
      }

      if (lblLastPassSelection != null)
      {
        lblLastPassSelection.Dispose();
        lblLastPassSelection = null;
      }

      if (txtName != null)
      {
        txtName.Dispose();
        txtName = null;
      }
    }
    #endregion Outlets
  }
}
