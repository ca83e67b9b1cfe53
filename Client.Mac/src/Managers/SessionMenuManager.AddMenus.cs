/*
 * Sets up the session manager's "Add", clipboard and data-entry menu items, which are fields of
 * this partial class. Most items get the same four settings: an SVG icon name, a Name taken from
 * the item's field name through nameof, localized text from UIResources, and a Command. That
 * Command's Target is this manager and its Handler is the matching click method. InitAddMenus and
 * InitClipboardMenus also place their items, in display order, under the parent items MnuAdd and
 * MnuClipboard. InitDataEntryMenus only configures its items and attaches none of them to a
 * drop-down. The click handlers and the item fields are declared outside this file, so each of
 * these methods only binds existing objects together.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.ViewModel;
using Daldevel.RemoteDesktopManager.AddOn;
using Core.Graphics;
using Core.Data;
using Core.Data.Templates;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Timers;
using Core.Data.VirtualTools;
using Client.Presenter;
using Daldevel.Device;
using Daldevel.Macro;
using Core.Macro;
using Timer = System.Timers.Timer;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Core.Helpers;
using Core.Data.Attachments;
using Client.Internal;
using Daldevel.RemoteEntryPipeMsg;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Configures every item that can appear under the Add menu, then fills MnuAdd's drop-down.
        /// Items configured here but not added below, such as MnuAddEntry or MnuCloneConnection,
        /// still get a full Command, so they keep working wherever else they are placed.
        /// </summary>
        void InitAddMenus()
        {
            // SvgName names the vector icon. Only some items also get a TemplateImage, which is
            // built here from a bitmap resource converted with ToDrawingImage. Entry, credential
            // and data entry share the same NewTemplate image.
            this.MnuAddEntry.SvgName = SvgNames.Add;
            this.MnuAddEntry.TemplateImage = Resources.NewTemplate.ToDrawingImage();
            // Because the Name comes from nameof, renaming the field also renames the item, and
            // the two cannot drift apart silently.
            this.MnuAddEntry.Name = nameof(MnuAddEntry);
            this.MnuAddEntry.Text = UIResources.mnuAddEntry;
            // The Command pairs this manager as Target with a method group as Handler. A menu
            // choice therefore runs MnuAddEntry_Click on this instance, not on the menu item.
            this.MnuAddEntry.Command = new Command() { Target = this, Handler = MnuAddEntry_Click };

            this.MnuAddConnection.SvgName = SvgNames.Session;
            this.MnuAddConnection.Name = nameof(MnuAddConnection);
            this.MnuAddConnection.Text = UIResources.mnuAddConnection;
            this.MnuAddConnection.Command = new Command() { Target = this, Handler = MnuAddConnection_Click };

            this.MnuAddGroup.SvgName = SvgNames.Group;
            this.MnuAddGroup.Name = nameof(MnuAddGroup);
            this.MnuAddGroup.Text = UIResources.mnuAddGroup;
            this.MnuAddGroup.Command = new Command() { Target = this, Handler = MnuAddGroup_Click };

            this.MnuAddCredential.SvgName = SvgNames.Credentials;
            this.MnuAddCredential.TemplateImage = Resources.NewTemplate.ToDrawingImage();
            this.MnuAddCredential.Name = nameof(MnuAddCredential);
            this.MnuAddCredential.Text = UIResources.mnuAddCredential;
            this.MnuAddCredential.Command = new Command() { Target = this, Handler = MnuAddCredential_Click };

            this.MnuAddDocument.SvgName = SvgNames.Document;
            this.MnuAddDocument.Name = nameof(MnuAddDocument);
            this.MnuAddDocument.Text = UIResources.mnuAddDocument;
            this.MnuAddDocument.Command = new Command() { Target = this, Handler = MnuAddDocument_Click };

            this.MnuAddContact.SvgName = SvgNames.Contact;
            // Unlike the other template images, the contact image is looked up by the name
            // "NewContactTemplate" through Image.ImageNamed and wrapped with
            // Daldevel.Drawing.Image.FromIImage, not read from the Resources class. Renaming that
            // image asset changes what is found here.
            this.MnuAddContact.TemplateImage = Daldevel.Drawing.Image.FromIImage(Image.ImageNamed("NewContactTemplate"));
            this.MnuAddContact.Name = nameof(MnuAddContact);
            this.MnuAddContact.Text = UIResources.mnuAddContact;
            this.MnuAddContact.Command = new Command() { Target = this, Handler = MnuAddContact_Click };

            this.MnuAddAttachment.SvgName = SvgNames.Attachment;
            this.MnuAddAttachment.Name = nameof(MnuAddAttachment);
            this.MnuAddAttachment.Text = UIResources.mnuAddAttachment;
            this.MnuAddAttachment.Command = new Command() { Target = this, Handler = MnuAddAttachment_Click };

            this.MnuAddDataEntry.SvgName = SvgNames.Account;
            this.MnuAddDataEntry.TemplateImage = Resources.NewTemplate.ToDrawingImage();
            this.MnuAddDataEntry.Name = nameof(MnuAddDataEntry);
            this.MnuAddDataEntry.Text = UIResources.mnuAddDataEntry;
            this.MnuAddDataEntry.Command = new Command() { Target = this, Handler = MnuAddDataEntry_Click };

            this.MnuAddSessionScriptTool.SvgName = SvgNames.SessionTool;
            this.MnuAddSessionScriptTool.Name = nameof(MnuAddSessionScriptTool);
            this.MnuAddSessionScriptTool.Text = UIResources.mnuAddSessionScriptTool;
            this.MnuAddSessionScriptTool.Command = new Command() { Target = this, Handler = MnuAddSessionScriptTool_Click };

            this.MnuAddTodo.SvgName = SvgNames.Todo;
            this.MnuAddTodo.Name = nameof(MnuAddTodo);
            // Command is assigned before Text here, unlike the other items. These are plain
            // property sets, so the order has no effect on the result.
            this.MnuAddTodo.Command = new Command() { Target = this, Handler = MnuAddTodo_Click };
            this.MnuAddTodo.Text = UIResources.mnuAddTodo;

            this.MnuAddApplicationTool.SvgName = SvgNames.Tools;
            this.MnuAddApplicationTool.Name = nameof(MnuAddApplicationTool);
            this.MnuAddApplicationTool.Text = UIResources.mnuAddSessionScriptTool;
            this.MnuAddApplicationTool.Command = new Command() { Target = this, Handler = MnuAddApplicationTool_Click };

            this.MnuSaveAsTemplate.SvgName = SvgNames.SaveAsTemplate;
            this.MnuSaveAsTemplate.Name = nameof(MnuSaveAsTemplate);
            this.MnuSaveAsTemplate.Text = UIResources.mnuSaveAsTemplate;
            this.MnuSaveAsTemplate.Command = new Command() { Target = this, Handler = MnuSaveAsTemplate_Click };

            this.MnuCloneConnection.SvgName = SvgNames.Duplicate;
            this.MnuCloneConnection.Name = nameof(MnuCloneConnection);
            this.MnuCloneConnection.Text = UIResources.mnuCloneConnection;
            this.MnuCloneConnection.Command = new Command() { Target = this, Handler = MnuCloneConnection_Click };

            // MnuAdd is a container item. It has no icon, and its handler is emptySelector, the
            // same placeholder that MnuClipboard uses, so choosing the parent itself routes to
            // that selector.
            this.MnuAdd.Name = nameof(MnuAdd);
            this.MnuAdd.Text = UIResources.mnuAdd;
            this.MnuAdd.Command = new Command() { Target = this, Handler = emptySelector };

            this.MnuAddFromTemplate.SvgName = SvgNames.Template;
            this.MnuAddFromTemplate.Name = nameof(MnuAddFromTemplate);
            this.MnuAddFromTemplate.Text = UIResources.mnuAddFromTemplate;
            this.MnuAddFromTemplate.Command = new Command() { Target = this, Handler = MnuAddFromTemplate_Click };
            // The template submenu's contents are driven by the SubMenuDidNeedsUpdate event, which
            // calls MnuAddFromTemplateOnDropDownOpening on this manager.
            this.MnuAddFromTemplate.SubMenuDidNeedsUpdate += MnuAddFromTemplateOnDropDownOpening;
            // A single placeholder ToolStripMenuItem is added so that the template drop-down is
            // not empty before that update event has run.
            this.MnuAddFromTemplate.DropDownItems.Add(new ToolStripMenuItem()); //Dummy

            this.MnuAddFromImport.SvgName = SvgNames.Import;
            this.MnuAddFromImport.Name = nameof(MnuAddFromImport);
            this.MnuAddFromImport.Text = UIResources.mnuAddFromImport;
            this.MnuAddFromImport.Command = new Command() { Target = this, Handler = MnuAddFromImport_Click };

            this.MnuAdd.DropDownItems.Add(this.MnuAddConnection);
            this.MnuAdd.DropDownItems.Add(this.MnuAddGroup);
            this.MnuAdd.DropDownItems.Add(this.SepAddData);
            this.MnuAdd.DropDownItems.Add(this.MnuAddDataEntry);
            this.MnuAdd.DropDownItems.Add(this.MnuAddCredential);
            this.MnuAdd.DropDownItems.Add(this.MnuAddContact);
            this.MnuAdd.DropDownItems.Add(this.SepAddDocument);
            this.MnuAdd.DropDownItems.Add(this.MnuAddDocument);
            this.MnuAdd.DropDownItems.Add(this.MnuAddAttachment);
            this.MnuAdd.DropDownItems.Add(this.MnuAddTodo);
            this.MnuAdd.DropDownItems.Add(this.MnuAddServerLog);
            this.MnuAdd.DropDownItems.Add(this.SepAddItemTools);
            this.MnuAdd.DropDownItems.Add(this.MnuAddSessionScriptTool);
            this.MnuAdd.DropDownItems.Add(this.SepAddImport);
            this.MnuAdd.DropDownItems.Add(this.SepAddItemTemplates);
            this.MnuAdd.DropDownItems.Add(this.MnuAddFromTemplate);
            this.MnuAdd.DropDownItems.Add(this.MnuSaveAsTemplate);
        }

        /// <summary>
        /// Configures the run-typing-macro item and the clipboard items, then fills MnuClipboard's
        /// drop-down in one AddRange call.
        /// </summary>
        void InitClipboardMenus()
        {
            this.MnuRunTypingMacro.SvgName = SvgNames.ExecuteMacro;
            this.MnuRunTypingMacro.Name = nameof(MnuRunTypingMacro);
            this.MnuRunTypingMacro.Text = UIResources.mnuRunTypingMacro;
            // TextRibbon gives the item a separate, shorter caption (the "Execute" button text)
            // for ribbon display, while Text stays the full menu label.
            this.MnuRunTypingMacro.TextRibbon = UIResources.butExecute;
            this.MnuRunTypingMacro.Command = new Command() { Target = this, Handler = MnuRunTypingMacro_Click };


            //Clipboard
            this.MnuClipboard.Name = nameof(MnuClipboard);
            this.MnuClipboard.Text = UIResources.mnuClipboard;
            // MnuClipboard, like MnuAdd, only holds a drop-down and uses emptySelector as its
            // handler.
            this.MnuClipboard.Command = new Command() { Target = this, Handler = emptySelector };

            this.MnuClipboardHost.SvgName = SvgNames.CopyHost;
            this.MnuClipboardHost.Name = nameof(MnuClipboardHost);
            this.MnuClipboardHost.Text = UIResources.mnuClipboardHost;
            this.MnuClipboardHost.Command = new Command() { Target = this, Handler = MnuClipboardHost_Click };

            this.MnuClipboardConnectionString.SvgName = SvgNames.CopyConnectionString;
            this.MnuClipboardConnectionString.Name = nameof(MnuClipboardConnectionString);
            this.MnuClipboardConnectionString.Text = UIResources.mnuClipboardConnectionString;
            this.MnuClipboardConnectionString.Command = new Command() { Target = this, Handler = MnuClipboardConnectionString_Click };

            this.MnuClipboardUrl.SvgName = SvgNames.CopyUrl;
            this.MnuClipboardUrl.Name = nameof(MnuClipboardUrl);
            this.MnuClipboardUrl.Text = UIResources.mnuClipboardUrl;
            this.MnuClipboardUrl.Command = new Command() { Target = this, Handler = MnuClipboardUrl_Click };

            this.MnuClipboardCopy.SvgName = SvgNames.Copy;
            this.MnuClipboardCopy.Name = nameof(MnuClipboardCopy);
            this.MnuClipboardCopy.Text = UIResources.mnuClipboardCopy;
            this.MnuClipboardCopy.Command = new Command() { Target = this, Handler = MnuClipboardCopy_Click };

            this.MnuClipboardPaste.SvgName = SvgNames.Paste;
            this.MnuClipboardPaste.Name = nameof(MnuClipboardPaste);
            this.MnuClipboardPaste.Text = UIResources.mnuClipboardPaste;
            this.MnuClipboardPaste.Command = new Command() { Target = this, Handler = MnuClipboardPaste_Click };

            this.MnuClipboardDomain.SvgName = SvgNames.CopyDomain;
            // The domain, user name and password copy items set a TemplateImage in addition to
            // SvgName. The host, URL and connection-string items set only SvgName.
            this.MnuClipboardDomain.TemplateImage = Resources.CopyDomainTemplate.ToDrawingImage();
            this.MnuClipboardDomain.Name = nameof(MnuClipboardDomain);
            this.MnuClipboardDomain.Text = UIResources.mnuClipboardDomain;
            this.MnuClipboardDomain.Command = new Command() { Target = this, Handler = MnuClipboardDomain_Click };

            this.MnuClipboardUserNameAndPassword.SvgName = SvgNames.CopyUserNamePassword;
            this.MnuClipboardUserNameAndPassword.Name = nameof(MnuClipboardUserNameAndPassword);
            this.MnuClipboardUserNameAndPassword.Text = UIResources.mnuClipboardUserNameAndPassword;
            this.MnuClipboardUserNameAndPassword.Command = new Command() { Target = this, Handler = MnuClipboardUserNameAndPassword_Click };

            this.MnuClipboardUserName.SvgName = SvgNames.CopyUserName;
            this.MnuClipboardUserName.TemplateImage = Resources.CopyUserNameTemplate.ToDrawingImage();
            this.MnuClipboardUserName.Name = nameof(MnuClipboardUserName);
            this.MnuClipboardUserName.Text = UIResources.mnuClipboardUserName;
            this.MnuClipboardUserName.Command = new Command() { Target = this, Handler = MnuClipboardUserName_Click };

            this.MnuClipboardPassword.SvgName = SvgNames.CopyPassword;
            this.MnuClipboardPassword.TemplateImage = Resources.CopyPasswordTemplate.ToDrawingImage();
            this.MnuClipboardPassword.Name = nameof(MnuClipboardPassword);
            this.MnuClipboardPassword.Text = UIResources.mnuClipboardPassword;
            this.MnuClipboardPassword.Command = new Command() { Target = this, Handler = MnuClipboardPassword_Click };

            // The three custom clipboard items start hidden and get no Name, Text or icon here.
            // They share one handler, MnuClipboardCustom_Click, and differ only by Tag (0, 1, 2),
            // so the Tag is the only value here that tells the shared handler which of the three
            // was chosen. Adding a fourth item means giving it the next Tag, 3.
            this.MnuClipboardCustom1.Visible = false;
            this.MnuClipboardCustom1.Tag = 0;
            this.MnuClipboardCustom1.Command = new Command() { Target = this, Handler = MnuClipboardCustom_Click };

            this.MnuClipboardCustom2.Visible = false;
            this.MnuClipboardCustom2.Tag = 1;
            this.MnuClipboardCustom2.Command = new Command() { Target = this, Handler = MnuClipboardCustom_Click };

            this.MnuClipboardCustom3.Visible = false;
            this.MnuClipboardCustom3.Tag = 2;
            this.MnuClipboardCustom3.Command = new Command() { Target = this, Handler = MnuClipboardCustom_Click };

            // The array order is the display order. Host, connection string and URL come first,
            // then the credential items, the three hidden custom items, and finally copy and
            // paste, with the four separators between the groups. MnuClipboardUserNameAndPassword
            // is configured above but is not part of this list, so it does not appear under
            // MnuClipboard through this method.
            this.MnuClipboard.DropDownItems.AddRange(new IToolStripMenuItem[] {
                this.MnuClipboardHost,
                this.MnuClipboardConnectionString,
                this.MnuClipboardUrl,
                this.SepClipboardCredentials,
                this.MnuClipboardUserName,
                this.MnuClipboardPassword,
                this.MnuClipboardDomain,
                this.SepClipboardCustom,
                this.MnuClipboardCustom1,
                this.MnuClipboardCustom2,
                this.MnuClipboardCustom3,
                this.SepClipboardCopyEntry,
                this.MnuClipboardCopy,
                this.MnuClipboardPaste,
            });
        }

        /// <summary>
        /// Configures the data-entry action items: open URL, copy credentials and three ways of
        /// running a typing macro. It sets no parent, so where these items appear depends on code
        /// that adds them to a menu or ribbon.
        /// </summary>
        void InitDataEntryMenus()
        {
            this.MnuDataEntryOpenUrl.SvgName = SvgNames.Web;
            this.MnuDataEntryOpenUrl.TemplateImage = Resources.URLTemplate.ToDrawingImage();
            this.MnuDataEntryOpenUrl.Name = nameof(MnuDataEntryOpenUrl);
            this.MnuDataEntryOpenUrl.Text = UIResources.mnuDataEntryOpenUrl;
            this.MnuDataEntryOpenUrl.Command = new Command() { Target = this, Handler = MnuDataEntryOpenUrl_Click };

            // The combined user-name-and-password copy item uses the same SVG icon as the
            // clipboard version but its own data-entry text and handler,
            // MnuDataEntryCopyUserNameAndPasswordClick.
            this.MnuDataEntryCopyUserNameAndPassword.SvgName = SvgNames.CopyUserNamePassword;
            this.MnuDataEntryCopyUserNameAndPassword.Name = nameof(MnuDataEntryCopyUserNameAndPassword);
            this.MnuDataEntryCopyUserNameAndPassword.Text = UIResources.mnuDataEntryCopyUserNamePassword;
            this.MnuDataEntryCopyUserNameAndPassword.Command = new Command() { Target = this, Handler = MnuDataEntryCopyUserNameAndPasswordClick };

            // The user name and password copy items reuse the CopyUserNameTemplate and
            // CopyPasswordTemplate images from the clipboard items. The two menus therefore look
            // alike but call separate data-entry handlers.
            this.MnuDataEntryCopyUserName.SvgName = SvgNames.CopyUserName;
            this.MnuDataEntryCopyUserName.TemplateImage = Resources.CopyUserNameTemplate.ToDrawingImage();
            this.MnuDataEntryCopyUserName.Name = nameof(MnuDataEntryCopyUserName);
            this.MnuDataEntryCopyUserName.Text = UIResources.mnuDataEntryCopyUserName;
            this.MnuDataEntryCopyUserName.Command = new Command() { Target = this, Handler = MnuDataEntryCopyUserName_Click };

            this.MnuDataEntryCopyPassword.SvgName = SvgNames.CopyPassword;
            this.MnuDataEntryCopyPassword.TemplateImage = Resources.CopyPasswordTemplate.ToDrawingImage();
            this.MnuDataEntryCopyPassword.Name = nameof(MnuDataEntryCopyPassword);
            this.MnuDataEntryCopyPassword.Text = UIResources.mnuDataEntryCopyPassword;
            this.MnuDataEntryCopyPassword.Command = new Command() { Target = this, Handler = MnuDataEntryCopyPassword_Click };

            this.MnuDataEntryRunTypingMacro.SvgName = SvgNames.ExecuteMacro;
            this.MnuDataEntryRunTypingMacro.TemplateImage = Resources.TypingMacroTemplate.ToDrawingImage();
            this.MnuDataEntryRunTypingMacro.Name = nameof(MnuDataEntryRunTypingMacro);
            // Both Text and TextRibbon are the "Execute" button text here. Unlike
            // MnuRunTypingMacro, this item has no longer menu label.
            this.MnuDataEntryRunTypingMacro.Text = UIResources.butExecute;
            this.MnuDataEntryRunTypingMacro.TextRibbon = UIResources.butExecute;
            // This item deliberately shares MnuRunTypingMacro_Click with MnuRunTypingMacro from
            // InitClipboardMenus, so both items run the same action. Changing that handler changes
            // both.
            this.MnuDataEntryRunTypingMacro.Command = new Command() { Target = this, Handler = MnuRunTypingMacro_Click };

            // Running the macro in a tab page uses its own handler,
            // MnuRunTypingMacroInTabPage_Click, and the Embedded icon. This keeps it separate from
            // the plain run action above.
            this.MnuDataEntryRunTypingMacroInTabPage.SvgName = SvgNames.Embedded;
            this.MnuDataEntryRunTypingMacroInTabPage.Name = nameof(MnuDataEntryRunTypingMacroInTabPage);
            this.MnuDataEntryRunTypingMacroInTabPage.Text = UIResources.mnuDataEntryRunTypingMacroInTabPage;
            this.MnuDataEntryRunTypingMacroInTabPage.Command = new Command() { Target = this, Handler = MnuRunTypingMacroInTabPage_Click };

            // Picking a macro from a list has a third handler, MnuRunTypingMacroFromList_Click,
            // and reuses the SessionTool icon that MnuAddSessionScriptTool also uses.
            this.MnuDataEntryRunTypingMacroFromList.SvgName = SvgNames.SessionTool;
            this.MnuDataEntryRunTypingMacroFromList.Name = nameof(MnuDataEntryRunTypingMacroFromList);
            this.MnuDataEntryRunTypingMacroFromList.Text = UIResources.mnuDataEntryRunTypingMacroFromList;
            this.MnuDataEntryRunTypingMacroFromList.Command = new Command() { Target = this, Handler = MnuRunTypingMacroFromList_Click };
        }
    }
}
