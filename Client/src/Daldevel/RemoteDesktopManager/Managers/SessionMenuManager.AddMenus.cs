/*
 * Static helpers and menu setup for the session menu manager. VerifyConnectionProperties moves
 * clear-text values on a Connection into the fields where they are stored, then blanks each
 * clear-text copy. ToImportItems wraps connections as ImportItem rows. FillMenu recursively turns
 * groups of ControlActionButton into Gtk menu items and binds each button to a connection source
 * and its control states. The Init methods set each button field's icon, name, text and
 * ActionState, and build the nested DropDownItems groups in the shape FillMenu reads: an array of
 * groups, each a list of buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Client.RPC;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.CredentialResolvers.Utils;
using Daldevel.HardwareAuthentication;
using Daldevel.Rpc;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers.MenuItems;
using Daldevel.RemoteDesktopManager.Managers.MenuItems.Sessions;
using Daldevel.RemoteDesktopManager.Managers.MenuItems.SoftSwitches;
using Daldevel.RemoteDesktopManager.Managers.Status;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views.Components;
using Daldevel.Send.Dotnet;
using Daldevel.Utils;
using Gtk;
using RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.Core.Utils;
using RemoteDesktopManager.DotNet;
using RemoteDesktopManager.Rpc;
using SoftSwitch;
using RemoteDesktopManager.Core.Helpers;
using Daldevel.Rpc.DotNet;
using Daldevel.Send;
using Daldevel.Generators;
using MenuItem = Gtk.MenuItem;
using Client.Utils.StickyKeys;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Server.ApiWrapper.BusinessObjects;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        #region Static Helper Methods
        
        /// <summary>
        /// Each clear-text field is handled only when it is non-empty. Its value is written to its
        /// stored form and the clear-text field is then set to string.Empty, so a second call on
        /// the same connection finds nothing left to move.
        /// </summary>
        static void VerifyConnectionProperties(ConnectionEngine engine, Connection connection)
        {
            // The host password is stored through ConnectionTypeManager.SetHostPassword rather
            // than by setting a field here.
            if (!string.IsNullOrEmpty(connection.ClearTextPassword))
            {
                ConnectionTypeManager.SetHostPassword(connection, connection.ClearTextPassword);
                connection.ClearTextPassword = string.Empty;
            }               

            // The note is converted only when the data entry has the SecureNote type. For any
            // other type, the clear-text note is left in place and not emptied.
            if (!string.IsNullOrEmpty(connection.DataEntry.ClearTextSecureNote) &&
                connection.DataEntry.HasType(DataEntryConnectionType.SecureNote))
            {
                connection.DataEntry.SecureNoteRtf = RtfHelper.ToRtf(connection.DataEntry.ClearTextSecureNote);
                connection.DataEntry.ClearTextSecureNote = string.Empty;
            }

            // Like the secure note, the connection string is moved only when the credential type
            // matches, so for other credential types the clear-text value stays.
            if (!string.IsNullOrEmpty(connection.Credentials.ClearTextConnectionString) &&
                connection.Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString)
            {
                connection.Credentials.ConnectionString = connection.Credentials.ClearTextConnectionString;
                connection.Credentials.ClearTextConnectionString = string.Empty;
            }

            if (!string.IsNullOrEmpty(connection.ClearTextPrivateKeyData))
            {
                // The pattern "\\r\\n" in C# is the four literal characters backslash, r,
                // backslash, n, not a real line break. Text such as "A\r\nB", typed as escapes,
                // becomes "A", a newline and "B" before StringUtils.ReplaceXmlLine runs on it.
                var normalize = StringUtils.ReplaceXmlLine(connection.ClearTextPrivateKeyData.Replace("\\r\\n", "\n"));

                // The connection type picks which settings block receives the key. FTPS and FTPES
                // share the Terminal block with SSH, while FTP shares the Ftp block with FTPSSH.
                // Any type not listed stores the key nowhere.
                switch (connection.ConnectionType)
                {
                    case ConnectionType.FTPS:
                    case ConnectionType.FTPES:
                    case ConnectionType.SSH:
                        connection.Terminal.PrivateKeyData = normalize;
                        break;

                    case ConnectionType.FTPSSH:
                    case ConnectionType.FTP:
                        connection.Ftp.PrivateKeyData = normalize;
                        break;

                    case ConnectionType.Putty:
                        connection.Putty.PrivateKeyData = normalize;
                        break;

                    case ConnectionType.SCP:
                        connection.Scp.PrivateKeyData = normalize;
                        break;

                    case ConnectionType.WebDav:
                        connection.WebDav.PrivateKeyData = normalize;
                        break;

                    // A Credential connection takes the key only when its resolver type is
                    // PrivateKey. Otherwise the key is dropped.
                    case ConnectionType.Credential:
                        if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PrivateKey)
                            connection.Credentials.PrivateKeyData = normalize;
                        break;
                }

                // The clear-text key is emptied even when no switch case stored it.
                connection.ClearTextPrivateKeyData = string.Empty;
            }
        }

        
        /// <summary>
        /// Builds one import row per kept connection and keeps the input order. A null or empty
        /// array gives an empty array, not null.
        /// </summary>
        static ImportItem[] ToImportItems(ConnectionEngine engine, Connection[] connections)
        {
            // The engine is passed by ref, so this call can change the local engine value before
            // the loop.
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return Array.Empty<ImportItem>();
            }

            List<ImportItem> imports = new List<ImportItem>();

            foreach (Connection connection in connections)
            {
                // There are two modes. When GlobalConnectionManager.IsCurrent is true, connections
                // of an unsupported type are skipped and each row carries its ConnectionTypeName.
                // When it is false, every connection is kept and the type name is always "".
                if (GlobalConnectionManager.IsCurrent)
                {
                    // Exclude non-session type
                    if (GlobalConnectionManager.IsConnectionTypeSupported(connection))
                        imports.Add(new ImportItem(connection.Group, connection.Name, connection.Host, connection, connection.ConnectionTypeName));
                }
                else
                {
                    // Information entries put their data entry URL in the column that holds Host
                    // for other types.
                    if (connection.ConnectionType == ConnectionType.Information)
                    {
                        imports.Add(new ImportItem(connection.Group, connection.Name, connection.DataEntry.Url, connection, ""));
                    }
                    else if (connection.ConnectionType == ConnectionType.Group)
                    {
                        // Group connections get blank group, name and host text. Only the
                        // Connection object itself is carried.
                        imports.Add(new ImportItem("", "", "", connection, ""));
                    }
                    else
                    {
                        imports.Add(new ImportItem(connection.Group, connection.Name, connection.Host, connection, ""));
                    }
                }
            }
            
            return imports.ToArray();
        }

        /// <summary>
        /// Each inner list is one visual group. A separator goes before every group except the
        /// first, and it is added even when the group is empty. For example, MnuAdd's five groups
        /// with an empty fourth give four separators, two of them next to each other between the
        /// document and template items.
        /// </summary>
        static void FillMenu(ConnectionControlStates states, Menu menu, List<ControlActionButton>[] itemDropDownItems,
                             IConnectionSource source)
        {
            for (int i = 0; i < itemDropDownItems.Length; i++)
            {
                if (i != 0)
                {
                    menu.Add(new SeparatorMenuItem() { Visible = true });
                }

                foreach (ControlActionButton data in itemDropDownItems[i])
                {
                    // Toggle buttons become CheckMenuItem and Radio buttons become RadioMenuItem,
                    // both with no image. Every other control type becomes a MainMenuItem whose
                    // image is RibbonSmallImage cast to Gdk.Pixbuf.
                    MenuItem item = data.ControlType switch
                    {
                        ControlType.Toggle => new CheckMenuItem(data.Text) { Name = data.Name, Visible = true, Sensitive = true },
                        ControlType.Radio => new RadioMenuItem(data.Text) { Name = data.Name, Visible = true, Sensitive = true },
                        _ => new MainMenuItem { Label = data.Text, Image = new Image((Gdk.Pixbuf)data.RibbonSmallImage) }
                    };

                    // Only a MainMenuItem can get a submenu, so DropDownItems on a Toggle or Radio
                    // button are ignored. A single empty group still passes the Length check and
                    // gives an empty submenu.
                    if (item is MainMenuItem mainItem && data.DropDownItems is { Length: > 0 })
                    {
                        var subMenu = new Menu() { Visible = true, Sensitive = true };
                        mainItem.Submenu = subMenu;

                        // The recursion reuses the same states and source, so nested items are
                        // bound exactly like top-level ones.
                        FillMenu(states, subMenu, data.DropDownItems, source);
                    }

                    // The button keeps a reference to the widget it was last built into. If the
                    // same button is filled into a second menu, the later item replaces the
                    // earlier one here.
                    data.Widget = item;
                    data.SetControlState(source, states);
                    data.ChangeSource(source);
                    menu.Add(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets up the Add drop-down and the entry commands next to it. The order of assignments
        /// only matters for the DropDownItems lists, which capture the button fields as they are
        /// when the lists are built.
        /// </summary>
        private void InitAddMenus()
        {
            MnuAddEntry.SvgName = SvgNames.Add;
            MnuAddEntry.Name = nameof(MnuAddEntry);
            MnuAddEntry.Text = UIResources.mnuAddEntry;
            MnuAddEntry.ActionState = ActionStateManager.AddEntryState;

            MnuAddConnection.SvgName = SvgNames.Session;
            MnuAddConnection.Name = nameof(MnuAddConnection);
            MnuAddConnection.Text = UIResources.mnuAddConnection;
            MnuAddConnection.ActionState = ActionStateManager.AddConnectionState;

            MnuAddGroup.SvgName = SvgNames.Group;
            MnuAddGroup.Name = nameof(MnuAddGroup);
            MnuAddGroup.Text = UIResources.mnuAddGroup;
            MnuAddGroup.ActionState = ActionStateManager.AddGroupState;

            MnuAddCredential.SvgName = SvgNames.Credentials;
            MnuAddCredential.Name = nameof(MnuAddCredential);
            MnuAddCredential.Text = UIResources.mnuAddCredential;
            MnuAddCredential.ActionState = ActionStateManager.AddCredentialState;
    
            MnuAddDocument.SvgName = SvgNames.Document;
            MnuAddDocument.Name = nameof(MnuAddDocument);
            MnuAddDocument.Text = UIResources.mnuAddDocument;
            MnuAddDocument.ActionState = ActionStateManager.AddDocumentEntryState;

            MnuViewConnection.SvgName = SvgNames.View;
            MnuViewConnection.Name = nameof(MnuViewConnection);
            MnuViewConnection.Text = UIResources.lblView;
            MnuViewConnection.ActionState = ActionStateManager.ViewState;

            MnuAddDataEntry.SvgName = SvgNames.Account;
            // The literal string is the same text that nameof would give for this field.
            MnuAddDataEntry.Name = "MnuAddDataEntry";
            MnuAddDataEntry.Text = UIResources.mnuAddDataEntry;
            MnuAddDataEntry.ActionState = ActionStateManager.AddDataEntryState;

            MnuSaveAsTemplate.SvgName = SvgNames.SaveAsTemplate;
            MnuSaveAsTemplate.Name = nameof(MnuSaveAsTemplate);
            // An ellipsis is appended to the resource text, not stored in it.
            MnuSaveAsTemplate.Text = UIResources.mnuSaveAsTemplate + "...";
            MnuSaveAsTemplate.ActionState = ActionStateManager.SaveAsTemplateState;

            MnuCloneConnection.SvgName = SvgNames.Duplicate;
            MnuCloneConnection.Name = nameof(MnuCloneConnection);
            MnuCloneConnection.Text = UIResources.lblDuplicate;
            MnuCloneConnection.ActionState = ActionStateManager.CloneConnectionState;

            MnuAdd.Name = nameof(MnuAdd);
            MnuAdd.Text = UIResources.lblAdd;
            // The parent Add button uses the same AddEntryState as MnuAddEntry.
            MnuAdd.ActionState = ActionStateManager.AddEntryState;
            // There are five groups, and the fourth is empty on purpose, so FillMenu renders two
            // separators in a row before the template group.
            MnuAdd.DropDownItems = new[]
            {
                new List<ControlActionButton> { MnuAddConnection, MnuAddGroup },
                new List<ControlActionButton> { MnuAddDataEntry, MnuAddCredential },
                new List<ControlActionButton> { MnuAddDocument },
                new List<ControlActionButton>(),
                new List<ControlActionButton> { MnuAddFromTemplate, MnuSaveAsTemplate },
            };

            MnuAddFromTemplate.SvgName = SvgNames.Template;
            MnuAddFromTemplate.Name = nameof(MnuAddFromTemplate);
            MnuAddFromTemplate.Text = UIResources.mnuAddFromTemplate;
            MnuAddFromTemplate.ActionState = ActionStateManager.AddFromTemplateState;
            // There is one empty group, so DropDownItems.Length is 1. FillMenu therefore gives
            // this button an empty submenu, ready for items to be added to that list.
            MnuAddFromTemplate.DropDownItems = new[] { new List<ControlActionButton>() };
        }

        /// <summary>
        /// Sets up the clipboard drop-down and its copy commands. MnuRunTypingMacro gets an icon,
        /// name and text here but no ActionState.
        /// </summary>
        private void InitClipboardMenus()
        {
            MnuRunTypingMacro.SvgName = SvgNames.ExecuteMacro;
            MnuRunTypingMacro.Name = nameof(MnuRunTypingMacro);
            MnuRunTypingMacro.Text = UIResources.mnuRunTypingMacro;

            MnuClipboard.Name = nameof(MnuClipboard);
            MnuClipboard.Text = UIResources.lblClipboard;
            MnuClipboard.ActionState = ActionStateManager.ClipboardState;
            // The groups hold 2, 3, 3, 3 and 2 buttons, for 13 items and four separators when
            // FillMenu renders them.
            MnuClipboard.DropDownItems = new[]
            {
                new List<ControlActionButton> { MnuClipboardHost, MnuClipboardUrl },
                new List<ControlActionButton> { MnuClipboardUserName, MnuClipboardPassword, MnuClipboardDomain },
                new List<ControlActionButton> { MnuClipboardCustom1, MnuClipboardCustom2, MnuClipboardCustom3 },
                new List<ControlActionButton> { MnuClipboardCustomField1, MnuClipboardCustomField2, MnuClipboardCustomField3 },
                new List<ControlActionButton> { MnuClipboardCopy, MnuClipboardPaste },
            };

            MnuClipboardHost.SvgName = SvgNames.CopyHost;
            MnuClipboardHost.Name = nameof(MnuClipboardHost);
            MnuClipboardHost.Text = UIResources.mnuClipboardHost;
            MnuClipboardHost.ActionState = ActionStateManager.ClipboardHostState;

            MnuClipboardOTP.SvgName = SvgNames.CopyPassword;
            MnuClipboardOTP.Name = nameof(MnuClipboardOTP);
            MnuClipboardOTP.Text = UIResources.mnuClipboardOTP;
            MnuClipboardOTP.ActionState = ActionStateManager.ClipboardOTPState;

            MnuClipboardUrl.SvgName = SvgNames.CopyUrl;
            MnuClipboardUrl.Name = nameof(MnuClipboardUrl);
            MnuClipboardUrl.Text = UIResources.mnuClipboardUrl;
            MnuClipboardUrl.ActionState = ActionStateManager.ClipboardUrlState;

            MnuClipboardCopy.SvgName = SvgNames.Copy;
            MnuClipboardCopy.Name = nameof(MnuClipboardCopy);
            MnuClipboardCopy.Text = UIResources.lblCopy;
            MnuClipboardCopy.ActionState = ActionStateManager.ClipboardCopyState;

            MnuClipboardPaste.SvgName = SvgNames.Paste;
            MnuClipboardPaste.Name = nameof(MnuClipboardPaste);
            MnuClipboardPaste.Text = UIResources.mnuClipboardPaste;
            MnuClipboardPaste.ActionState = ActionStateManager.ClipboardPasteState;

            MnuClipboardDomain.SvgName = SvgNames.CopyDomain;
            MnuClipboardDomain.Name = nameof(MnuClipboardDomain);
            MnuClipboardDomain.Text = UIResources.mnuClipboardDomain;
            MnuClipboardDomain.ActionState = ActionStateManager.ClipboardDomainState;

            MnuClipboardUserNameAndPassword.SvgName = SvgNames.CopyUserNamePassword;
            MnuClipboardUserNameAndPassword.Name = nameof(MnuClipboardUserNameAndPassword);
            MnuClipboardUserNameAndPassword.Text = UIResources.mnuClipboardUserNameAndPassword;
            MnuClipboardUserNameAndPassword.ActionState = ActionStateManager.ClipboardUserNameAndPasswordState;

            MnuClipboardUserName.SvgName = SvgNames.CopyUserName;
            MnuClipboardUserName.Name = nameof(MnuClipboardUserName);
            MnuClipboardUserName.Text = UIResources.mnuClipboardUserName;
            MnuClipboardUserName.ActionState = ActionStateManager.ClipboardUserNameState;

            MnuClipboardPassword.SvgName = SvgNames.CopyPassword;
            MnuClipboardPassword.Name = nameof(MnuClipboardPassword);
            MnuClipboardPassword.Text = UIResources.mnuClipboardPassword;
            MnuClipboardPassword.ActionState = ActionStateManager.ClipboardPasswordState;

            // The Custom1 to Custom3 buttons get only a name and an ActionState here, with no icon
            // or text.
            MnuClipboardCustom1.Name = nameof(MnuClipboardCustom1);
            MnuClipboardCustom1.ActionState = ActionStateManager.ClipboardCustom1State;

            MnuClipboardCustom2.Name = nameof(MnuClipboardCustom2);
            MnuClipboardCustom2.ActionState = ActionStateManager.ClipboardCustom2State;

            MnuClipboardCustom3.Name = nameof(MnuClipboardCustom3);
            MnuClipboardCustom3.ActionState = ActionStateManager.ClipboardCustom3State;

            // The custom-field buttons reuse the copy-password icon and get no text here.
            MnuClipboardCustomField1.SvgName = SvgNames.CopyPassword;
            MnuClipboardCustomField1.Name = nameof(MnuClipboardCustomField1);
            MnuClipboardCustomField1.ActionState = ActionStateManager.ClipboardCustomField1State;

            MnuClipboardCustomField2.SvgName = SvgNames.CopyPassword;
            MnuClipboardCustomField2.Name = nameof(MnuClipboardCustomField2);
            MnuClipboardCustomField2.ActionState = ActionStateManager.ClipboardCustomField2State;

            MnuClipboardCustomField3.SvgName = SvgNames.CopyPassword;
            MnuClipboardCustomField3.Name = nameof(MnuClipboardCustomField3);
            MnuClipboardCustomField3.ActionState = ActionStateManager.ClipboardCustomField3State;
        }

        /// <summary>
        /// Sets up data-entry commands and the typing-macro execute menu with its two targets.
        /// </summary>
        private void InitDataEntryMenus()
        {
            MnuDataEntryOpenUrl.SvgName = SvgNames.Web;
            MnuDataEntryOpenUrl.Name = nameof(MnuDataEntryOpenUrl);
            MnuDataEntryOpenUrl.Text = UIResources.lblNavigateURL;
            MnuDataEntryOpenUrl.ActionState = ActionStateManager.DataEntryOpenUrlState;

            MnuDataEntryCopyPassword.SvgName = SvgNames.CopyPassword;
            MnuDataEntryCopyPassword.Name = nameof(MnuDataEntryCopyPassword);
            MnuDataEntryCopyPassword.Text = UIResources.mnuDataEntryCopyPassword;
            // This button reuses ClipboardPasswordState, so it follows the same state rules as
            // MnuClipboardPassword.
            MnuDataEntryCopyPassword.ActionState = ActionStateManager.ClipboardPasswordState;

            MnuDataEntryCopySerial.SvgName = SvgNames.CopySerial;
            MnuDataEntryCopySerial.Name = nameof(MnuDataEntryCopySerial);
            MnuDataEntryCopySerial.Text = UIResources.mnuDataEntryCopySerial;
            MnuDataEntryCopySerial.ActionState = ActionStateManager.DataEntryCopySerialState;

            MnuExecuteMacroScriptTool.SvgName = SvgNames.ExecuteMacro;
            // The control name is a literal that differs from the field name. Anything that finds
            // this item by name must use "MnuDataEntryRunTypingMacro".
            MnuExecuteMacroScriptTool.Name = "MnuDataEntryRunTypingMacro";
            MnuExecuteMacroScriptTool.Text = UIResources.lblExecute;
            // The ActionState is built inline and sets only Visible. The property pattern is false
            // when states.Connection is null, so the item shows only for a selected TypingMacro
            // connection.
            MnuExecuteMacroScriptTool.ActionState = new ActionState
            {
                Visible = (_, states) => states.Connection is { ConnectionType: ConnectionType.TypingMacro }
            };
            // There is a single group, so the two execute targets render with no separator between
            // them.
            MnuExecuteMacroScriptTool.DropDownItems = new[]
            {
                new List<ControlActionButton>
                {
                    // Both sub-buttons are added to the list here and are given their icon, name,
                    // text and state further down in this method.
                    MnuExecuteTypingMacroInPrevious,
                    MnuExecuteTypingMacroInTabPage
                }
            };

            MnuViewEmbeddedScript.SvgName = SvgNames.View;
            MnuViewEmbeddedScript.Name = "MnuDataEntryMacroViewScript";
            MnuViewEmbeddedScript.Text = UIResources.mnuViewScript;
            MnuViewEmbeddedScript.ActionState = ActionStateManager.ViewScriptState;

            MnuExecuteTypingMacroInPrevious.SvgName = SvgNames.WindowPrevious;
            MnuExecuteTypingMacroInPrevious.Name = "MnuDataEntryRunTypingMacroInPrevious";
            MnuExecuteTypingMacroInPrevious.Text = UIResources.mnuDataEntryRunTypingMacroInPrevious;
            MnuExecuteTypingMacroInPrevious.ActionState = ActionStateManager.ExecuteMacroScriptInPreviousWindowState;

            MnuExecuteTypingMacroInTabPage.SvgName = SvgNames.TabPrevious;
            MnuExecuteTypingMacroInTabPage.Name = "MnuDataEntryRunTypingMacroInTabPage";
            MnuExecuteTypingMacroInTabPage.Text = UIResources.mnuDataEntryRunTypingMacroInTabPage;
            MnuExecuteTypingMacroInTabPage.ActionState = ActionStateManager.ExecuteMacroScriptInCurrentTabState;
        }
    }
}
