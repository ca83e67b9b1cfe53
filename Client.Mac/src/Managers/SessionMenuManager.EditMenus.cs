/*
 * Configures the session menu's edit, batch edit, playlist, server log, favorites and Intel AMT
 * items. Each item gets an SvgName icon, an internal Name, localized Text, and a Command that
 * binds it to a handler on this manager. Parent items such as MnuModify, MnuBatchEdit,
 * MnuPlayList, MnuIntelAMT and MnuIntelAMTRemoteReboot get no Command. Their DropDownItems lists
 * decide which children they show and in what order. The three Init methods each touch their own
 * set of menu item fields, with none shared between them. InitIntelAMTMenus does nothing unless
 * ApplicationManager.IsRemoteDesktopManager is true.
 */
using Client;
using Core.Forms;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Data.Business;
using Daldevel.RemoteDesktopManager.Database.BusinessObject;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Services;
using System.Collections.Generic;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.GenericConnection;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager: BaseMenuManager
    {
        /// <summary>
        /// Configures every edit-related item, then groups them under MnuBatchEdit, MnuPlayList and
        /// finally MnuModify. An item whose Command is set calls the named handler on this manager.
        /// An item without a Command, such as MnuBatchEdit, MnuPlayList or MnuModify, only opens
        /// its dropdown.
        /// </summary>
        private void InitEditMenus()
        {
            MnuEditConnection.SvgName = SvgNames.Edit;
            // Besides the SvgName icon, this item gets a template image converted from a bundled
            // resource with ToDrawingImage. MnuCreatePlayList is the only other item in this
            // method with a template image.
            MnuEditConnection.TemplateImage = Daldevel.RemoteDesktopManager.Properties.Resources.EditEntryTemplate.ToDrawingImage();
            ((IManagedMenuItem)MnuEditConnection).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133694));
            MnuEditConnection.KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133729));
            // The shortcut needs both Command and Shift held with the KeyEquivalent key. The
            // delete item below uses Command alone, so the two modifier masks differ.
            MnuEditConnection.KeyEquivalentModifierMask = AppKit.NSEventModifierMask.CommandKeyMask | AppKit.NSEventModifierMask.ShiftKeyMask;
            MnuEditConnection.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuEditConnection;
            // Target is this manager, so the click runs MnuEditConnection_Click here.
            // MnuProperties below reuses that same handler.
            MnuEditConnection.Command = new Command { Target = this, Handler = MnuEditConnection_Click };

            MnuProperties.SvgName = SvgNames.Edit;
            ((IManagedMenuItem)MnuProperties).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((122882));
            MnuProperties.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuProperties;
            // Shares MnuEditConnection_Click and the Edit icon with MnuEditConnection, so
            // Properties is a second label for the same edit action. Unlike MnuEditConnection, it
            // has no keyboard shortcut.
            MnuProperties.Command = new Command { Target = this, Handler = MnuEditConnection_Click };

            MnuEditConnectionOverride.SvgName = SvgNames.UserSpecific;
            ((IManagedMenuItem)MnuEditConnectionOverride).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133732));
            MnuEditConnectionOverride.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuEditConnectionOverride;
            // The UserSpecific icon marks the user-specific override. The batch-edit override item
            // further down reuses the same icon.
            MnuEditConnectionOverride.Command = new Command { Target = this, Handler = MnuEditConnectionOverride_Click };

            MnuEditConnectionLocalOverride.SvgName = SvgNames.LocalSpecific;
            ((IManagedMenuItem)MnuEditConnectionLocalOverride).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133783));
            MnuEditConnectionLocalOverride.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuEditConnectionLocalOverride;
            // Uses the LocalSpecific icon, the counterpart of the UserSpecific icon above.
            // MnuBatchEditConnectionLocalOverride repeats this pairing so single and batch
            // override items look alike.
            MnuEditConnectionLocalOverride.Command = new Command { Target = this, Handler = MnuEditConnectionLocalOverride_Click };

            MnuMoveToAnotherGroup.SvgName = SvgNames.MoveFolder;
            ((IManagedMenuItem)MnuMoveToAnotherGroup).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133844));
            MnuMoveToAnotherGroup.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuMoveToAnotherGroup;
            // MnuMoveToAnotherGroup is configured here but is not in the MnuModify list at the end
            // of this method.
            MnuMoveToAnotherGroup.Command = new Command { Target = this, Handler = MnuMoveToAnotherGroupClick };

            MnuCreateGroupShortcut.SvgName = SvgNames.Shortcut;
            ((IManagedMenuItem)MnuCreateGroupShortcut).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133887));
            MnuCreateGroupShortcut.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuCreateGroupShortcut;
            MnuCreateGroupShortcut.Command = new Command { Target = this, Handler = MnuCreateGroupShortcutClick };

            MnuSortEntries.SvgName = SvgNames.Sort;
            ((IManagedMenuItem)MnuSortEntries).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133932));
            MnuSortEntries.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuSortEntriesInTheGroup;
            // The handler is SortEntriesClick, which lacks the Mnu prefix and underscore that most
            // handlers here carry, so search for that exact name when tracing the action.
            MnuSortEntries.Command = new Command { Target = this, Handler = SortEntriesClick };

            MnuDeleteConnection.SvgName = SvgNames.Delete;
            ((IManagedMenuItem)MnuDeleteConnection).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((133963));
            MnuDeleteConnection.KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((2711));
            // Command alone is the modifier for delete, and the key comes from the KeyEquivalent
            // set just above.
            MnuDeleteConnection.KeyEquivalentModifierMask = AppKit.NSEventModifierMask.CommandKeyMask;
            MnuDeleteConnection.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuDeleteConnection;
            // Like MnuProperties and MnuMoveToAnotherGroup, the delete item is configured here but
            // left out of MnuModify's dropdown.
            MnuDeleteConnection.Command = new Command { Target = this, Handler = MnuDeleteConnection_Click };

            MnuRenameConnection.SvgName = SvgNames.Rename;
            ((IManagedMenuItem)MnuRenameConnection).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134002));
            MnuRenameConnection.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRenameConnection;
            MnuRenameConnection.Command = new Command { Target = this, Handler = MnuRenameConnection_Click };

            MnuParent.SvgName = SvgNames.RefactorParent;
            ((IManagedMenuItem)MnuParent).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134041));
            MnuParent.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblParent;
            // Parent and unparent take their text from the lbl resources rather than the mnu
            // resources used by the other items.
            MnuParent.Command = new Command { Target = this, Handler = MnuParent_Click };

            MnuUnParent.SvgName = SvgNames.RefactorUnParent;
            ((IManagedMenuItem)MnuUnParent).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134060));
            MnuUnParent.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblUnParent;
            // Paired with MnuParent: both sit next to each other in MnuModify's dropdown, each
            // with its own handler.
            MnuUnParent.Command = new Command { Target = this, Handler = MnuUnParent_Click };

            MnuBatchEdit.SvgName = SvgNames.EditBatch;
            ((IManagedMenuItem)MnuBatchEdit).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134083));
            MnuBatchEdit.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEdit;
            // This list, not the order of the configuration code below, fixes the submenu layout.
            // It has four credential and host items, then SepBatchEdit, then five items for
            // general, session, the two override kinds and security group.
            MnuBatchEdit.DropDownItems.AddRange(new IToolStripMenuItem[] { this.MnuBatchEditChangeHostName, this.MnuBatchEditChangeCredential, this.MnuBatchEditResetCredential, this.MnuBatchEditResetPassword, this.SepBatchEdit, this.MnuBatchEditGeneral, this.MnuBatchEditSession, this.MnuBatchEditConnectionOverride, this.MnuBatchEditConnectionLocalOverride, this.MnuBatchEditSecurityGroup });

            ((IManagedMenuItem)MnuBatchEditChangeHostName).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134108));
            MnuBatchEditChangeHostName.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditChangeHostName;
            // Batch children get only Name, Text and Command. The two override items are the only
            // ones that also get an icon.
            MnuBatchEditChangeHostName.Command = new Command { Target = this, Handler = MnuBatchEditChangeHostName_Click };

            ((IManagedMenuItem)MnuBatchEditChangeCredential).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134161));
            MnuBatchEditChangeCredential.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditChangeCredential;
            MnuBatchEditChangeCredential.Command = new Command { Target = this, Handler = MnuBatchEditChangeCredential_Click };

            ((IManagedMenuItem)MnuBatchEditResetPassword).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134218));
            MnuBatchEditResetPassword.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditResetPassword;
            // Reset password is configured before reset credential, but the AddRange above lists
            // reset credential first, so users see that order.
            MnuBatchEditResetPassword.Command = new Command { Target = this, Handler = MnuBatchEditResetPassword_Click };

            ((IManagedMenuItem)MnuBatchEditResetCredential).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134269));
            MnuBatchEditResetCredential.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditResetCredential;
            MnuBatchEditResetCredential.Command = new Command { Target = this, Handler = MnuBatchEditResetCredential_Click };

            ((IManagedMenuItem)MnuBatchEditSession).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134324));
            MnuBatchEditSession.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditSession;
            MnuBatchEditSession.Command = new Command { Target = this, Handler = MnuBatchEditSession_Click };

            ((IManagedMenuItem)MnuBatchEditGeneral).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134363));
            MnuBatchEditGeneral.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditGeneral;
            MnuBatchEditGeneral.Command = new Command { Target = this, Handler = MnuBatchEditGeneral_Click };

            ((IManagedMenuItem)MnuBatchEditBatchActions).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134402));
            MnuBatchEditBatchActions.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditBatchActions;
            // MnuBatchEditBatchActions is not in MnuBatchEdit's dropdown. MnuModify lists it
            // directly, right after MnuEditConnection.
            MnuBatchEditBatchActions.Command = new Command { Target = this, Handler = MnuBatchEditBatchActions_Click };
            // Uses the same EditBatch icon as the MnuBatchEdit parent. It is set after the
            // Command, which makes no difference to the outcome.
            MnuBatchEditBatchActions.SvgName = SvgNames.EditBatch;

            ((IManagedMenuItem)MnuBatchEditConnectionOverride).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134451));
            // Matches the single-item override icon so the batch and single versions look alike.
            MnuBatchEditConnectionOverride.SvgName = SvgNames.UserSpecific;
            MnuBatchEditConnectionOverride.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditConnectionOverride;
            MnuBatchEditConnectionOverride.Command = new Command { Target = this, Handler = MnuBatchEditConnectionOverride_Click };

            ((IManagedMenuItem)MnuBatchEditConnectionLocalOverride).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134512));
            // LocalSpecific again mirrors MnuEditConnectionLocalOverride.
            MnuBatchEditConnectionLocalOverride.SvgName = SvgNames.LocalSpecific;
            MnuBatchEditConnectionLocalOverride.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditConnectionLocalOverride;
            MnuBatchEditConnectionLocalOverride.Command = new Command { Target = this, Handler = MnuBatchEditConnectionLocalOverride_Click };

            ((IManagedMenuItem)MnuBatchEditSecurityGroup).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134583));
            MnuBatchEditSecurityGroup.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuBatchEditSecurityGroup;
            // Security group is the last entry in the MnuBatchEdit list.
            MnuBatchEditSecurityGroup.Command = new Command { Target = this, Handler = MnuBatchEditSecurityGroup_Click };

            MnuPlayList.SvgName = SvgNames.PlayList;
            ((IManagedMenuItem)MnuPlayList).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134634));
            MnuPlayList.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuPlayList;
            // The playlist submenu shows create, a separator, add, a second separator, then the
            // manager. MnuPlayList itself has no Command and only opens this list.
            MnuPlayList.DropDownItems.AddRange(new IToolStripMenuItem[] { this.MnuCreatePlayList, this.SepPlayList1, this.MnuAddToPlayList, this.SepPlayList2, this.MnuPlayListManager });

            MnuPlayListManager.SvgName = SvgNames.PlayList;
            ((IManagedMenuItem)MnuPlayListManager).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134657));
            MnuPlayListManager.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuPlayListManager;
            // Menu text and ribbon text use the same resource, so both surfaces show the same
            // label.
            MnuPlayListManager.TextRibbon = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuPlayListManager;
            // MnuPlayListManager shares the PlayList icon with its parent MnuPlayList.
            MnuPlayListManager.Command = new Command { Target = this, Handler = MnuPlayListManager_Click };

            MnuCreatePlayList.SvgName = SvgNames.CreatePlaylist;
            MnuCreatePlayList.TemplateImage = Daldevel.RemoteDesktopManager.Properties.Resources.CreatePlayListTemplate.ToDrawingImage();
            ((IManagedMenuItem)MnuCreatePlayList).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134694));
            // The menu uses a resource variant ending in Mac, while the ribbon below uses the base
            // resource, so the two labels can differ.
            MnuCreatePlayList.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuCreatePlayListMac;
            MnuCreatePlayList.TextRibbon = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuCreatePlayList;
            // The handler name starts with a lowercase m, unlike the other handlers in this file.
            MnuCreatePlayList.Command = new Command { Target = this, Handler = mnuCreatePlayList_Click };

            MnuAddToPlayList.SvgName = SvgNames.PlayListNew;
            ((IManagedMenuItem)MnuAddToPlayList).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134729));
            // The text comes from the MultiSelect variant of the add-to-playlist resource.
            MnuAddToPlayList.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuAddToPlayList_MultiSelect;
            MnuAddToPlayList.Command = new Command { Target = this, Handler = MnuAddToPlayList_Click };

            // This item gets small and large ribbon images instead of an SvgName, the only item in
            // this method set up that way.
            MnuAddServerLog.RibbonSmallImage = ImageResources.RibbonInsertLogCommentSmall;
            MnuAddServerLog.RibbonLargeImage = ImageResources.RibbonInsertLogCommentLarge;
            ((IManagedMenuItem)MnuAddServerLog).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134762));
            MnuAddServerLog.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuAddServerLog;
            // The server log item is configured here but is placed in no dropdown by this method.
            MnuAddServerLog.Command = new Command { Target = this, Handler = MnuAddServerLog_Click };

            ((IManagedMenuItem)MnuModify).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134793));
            MnuModify.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuEdit;
            // This builds the Edit menu from 14 entries, including separators SepEditionGroup1 and
            // SepEditionGroup2. This method sets no properties on MnuUpdateDocument or MnuStatus;
            // it only places them in the list. MnuProperties, MnuMoveToAnotherGroup,
            // MnuDeleteConnection, MnuPlayList and MnuAddServerLog are configured above but left
            // out of this list.
            MnuModify.DropDownItems.AddRange(new IToolStripMenuItem[] { this.MnuEditConnection, this.MnuBatchEditBatchActions, this.MnuUpdateDocument, this.MnuEditConnectionOverride, this.MnuEditConnectionLocalOverride, MnuBatchEdit, this.SepEditionGroup1, this.MnuCreateGroupShortcut, this.MnuSortEntries, this.SepEditionGroup2, this.MnuParent, this.MnuUnParent, this.MnuRenameConnection, this.MnuStatus });
        }

        /// <summary>
        /// Configures the pair of items that flag and unflag an entry as a local favorite. Each
        /// item has its own handler.
        /// </summary>
        private void InitFavoriteMenus()
        {
            // The add item uses the FlagFavorite icon.
            MnuAddToLocalFavorites.SvgName = SvgNames.FlagFavorite;
            ((IManagedMenuItem)MnuAddToLocalFavorites).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134812));
            MnuAddToLocalFavorites.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuFlagAsFavorite;
            MnuAddToLocalFavorites.Command = new Command { Target = this, Handler = MnuAddToLocalFavorites_Click };

            // The remove item uses the plain Favorites icon, so the two actions are told apart by
            // icon as well as text.
            MnuRemoveFromLocalFavorites.SvgName = SvgNames.Favorites;
            ((IManagedMenuItem)MnuRemoveFromLocalFavorites).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134857));
            MnuRemoveFromLocalFavorites.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuUnflagFavorite;
            MnuRemoveFromLocalFavorites.Command = new Command { Target = this, Handler = MnuRemoveFromLocalFavorites_Click };
        }

        /// <summary>
        /// Configures the Intel AMT submenu and its nested remote-reboot submenu, but only when the
        /// application runs as Remote Desktop Manager.
        /// </summary>
        private void InitIntelAMTMenus()
        {
            // When this check fails, the method returns before setting anything. The AMT items
            // then keep whatever icon, text and command they had before, since this method assigns
            // none of them.
            if (!ApplicationManager.IsRemoteDesktopManager)
                return;

            MnuIntelAMT.SvgName = SvgNames.IntelAMT;
            ((IManagedMenuItem)MnuIntelAMT).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134912));
            MnuIntelAMT.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMT;
            // MnuIntelAMT lists reboot, power up, power down and the remote-reboot submenu.
            // MnuIntelAMTOpenKVM and MnuIntelAMTWebInterface are configured below but are not in
            // this list.
            MnuIntelAMT.DropDownItems.AddRange(new IToolStripMenuItem[] { this.MnuIntelAMTReboot, this.MnuIntelAMTPowerUp, this.MnuIntelAMTPowerDown, this.MnuIntelAMTRemoteReboot });

            MnuIntelAMTOpenKVM.SvgName = SvgNames.View;
            ((IManagedMenuItem)MnuIntelAMTOpenKVM).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134935));
            MnuIntelAMTOpenKVM.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTOpenKVM;
            // OpenKVM uses the View icon and has its own handler, MnuIntelAMTOpenKVM_Click.
            MnuIntelAMTOpenKVM.Command = new Command { Target = this, Handler = MnuIntelAMTOpenKVM_Click };

            MnuIntelAMTWebInterface.SvgName = SvgNames.Web;
            ((IManagedMenuItem)MnuIntelAMTWebInterface).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((134972));
            MnuIntelAMTWebInterface.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTWebInterface;
            // Uses the Web icon. Like OpenKVM, it is not part of MnuIntelAMT's dropdown here.
            MnuIntelAMTWebInterface.Command = new Command { Target = this, Handler = MnuIntelAMTWebInterface_Click };

            MnuIntelAMTReboot.SvgName = SvgNames.Restart;
            ((IManagedMenuItem)MnuIntelAMTReboot).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135019));
            MnuIntelAMTReboot.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTReboot;
            // The Reboot handler is separate from MnuIntelAMTRemoteReboot_Click, which the
            // remote-reboot submenu uses.
            MnuIntelAMTReboot.Command = new Command { Target = this, Handler = MnuIntelAMTReboot_Click };

            MnuIntelAMTPowerUp.SvgName = SvgNames.Run;
            ((IManagedMenuItem)MnuIntelAMTPowerUp).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135054));
            MnuIntelAMTPowerUp.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTPowerUp;
            MnuIntelAMTPowerUp.Command = new Command { Target = this, Handler = MnuIntelAMTPowerUp_Click };

            MnuIntelAMTPowerDown.SvgName = SvgNames.Shutdown;
            ((IManagedMenuItem)MnuIntelAMTPowerDown).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135091));
            MnuIntelAMTPowerDown.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTPowerDown;
            // Power up and power down use the Run and Shutdown icons, each with its own handler.
            MnuIntelAMTPowerDown.Command = new Command { Target = this, Handler = MnuIntelAMTPowerDown_Click };

            ((IManagedMenuItem)MnuIntelAMTRemoteReboot).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135132));
            MnuIntelAMTRemoteReboot.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTRemoteReboot;
            // MnuIntelAMTRemoteReboot has no Command and only opens these five choices. The first
            // is a plain reboot; the other four each name a boot target.
            MnuIntelAMTRemoteReboot.DropDownItems.AddRange(new IToolStripMenuItem[] { this.MnuIntelAMTRemoteReboot2, this.MnuIntelAMTRemoteRebootToBIOS, this.MnuIntelAMTRemoteRebootToRedirectFloppy, this.MnuIntelAMTRemoteRebootToRedirectCD, this.MnuIntelAMTRemoteRebootToPXE });

            ((IManagedMenuItem)MnuIntelAMTRemoteReboot2).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135179));
            MnuIntelAMTRemoteReboot2.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTRemoteReboot;
            // This child reuses the parent's text resource and runs MnuIntelAMTRemoteReboot_Click.
            // Because the parent only opens its submenu, this child is how the plain remote reboot
            // is triggered.
            MnuIntelAMTRemoteReboot2.Command = new Command { Target = this, Handler = MnuIntelAMTRemoteReboot_Click };

            ((IManagedMenuItem)MnuIntelAMTRemoteRebootToBIOS).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135228));
            MnuIntelAMTRemoteRebootToBIOS.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTRemoteRebootToBIOS;
            // The BIOS, floppy, CD and PXE boot targets each have their own handler and no icon.
            MnuIntelAMTRemoteRebootToBIOS.Command = new Command { Target = this, Handler = MnuIntelAMTRemoteRebootToBIOS_Click };

            ((IManagedMenuItem)MnuIntelAMTRemoteRebootToRedirectFloppy).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135287));
            MnuIntelAMTRemoteRebootToRedirectFloppy.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTRemoteRebootToRedirectFloppy;
            MnuIntelAMTRemoteRebootToRedirectFloppy.Command = new Command { Target = this, Handler = MnuIntelAMTRemoteRebootToRedirectFloppy_Click };

            ((IManagedMenuItem)MnuIntelAMTRemoteRebootToRedirectCD).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135366));
            MnuIntelAMTRemoteRebootToRedirectCD.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTRemoteRebootToRedirectCD;
            MnuIntelAMTRemoteRebootToRedirectCD.Command = new Command { Target = this, Handler = MnuIntelAMTRemoteRebootToRedirectCD_Click };

            ((IManagedMenuItem)MnuIntelAMTRemoteRebootToPXE).Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c((135437));
            MnuIntelAMTRemoteRebootToPXE.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuIntelAMTRemoteRebootToPXE;
            // PXE is the last of the five entries in the remote-reboot submenu.
            MnuIntelAMTRemoteRebootToPXE.Command = new Command { Target = this, Handler = MnuIntelAMTRemoteRebootToPXE_Click };
        }
    }
}
