/*
 * Shows the data source's licenses in a searchable, sortable tree view and lets the user add,
 * edit, assign, delete, regenerate and reveal them. Rows live in storeLicenses, which
 * filteredModel wraps to hide rows whose visible column is false, and which sortedModel wraps in
 * turn; the tree view displays sortedModel. licenseCache and the store are rebuilt together from
 * the engine's license list on load and on each refresh, and the selection is restored by license
 * ID afterwards. Builder signal handlers route toolbar clicks, search typing, selection changes
 * and mouse events into these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Client.Helpers;
using Client.UI.Controls.GenericTreeView;
using Client.Utils;
using Client.Windows.Management;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Logs;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using Menu = Gtk.Menu;
using Object = GLib.Object;
using String = System.String;

namespace Client.Views.Management.License
{
    public class LicensesView : SecurityManagementView
    {
        /// <summary>
        /// Text shown in the serial column in place of a license whose IsRevealed flag is false.
        /// </summary>
        private const string HIDDEN_LICENSE = "••••••••";

        /// <summary>
        /// Column indexes into storeLicenses, matching the order of values written by AddToList.
        /// </summary>
        private const int MODEL_STATUS_COLUMN_ID = 0;
        private const int MODEL_NAME_COLUMN_ID = 2;
        private const int MODEL_DATE_COLUMN_ID = 4;
        private const int MODEL_SHOW_COLUMN_ID = 7;
        private const int MODEL_VALUE_COLUMN_ID = 8;
        private const int MODEL_VISIBLE_COLUMN_ID = 9;

        [Builder.Object("txtSearch")] private readonly Gtk.Entry txtSearch;

        [Builder.Object("butEditLicense")] private readonly Gtk.Button butEditLicense;
        [Builder.Object("butAssignLicenseToUser")] private readonly Gtk.Button butAssignLicenseToUser;
        [Builder.Object("butDeleteLicense")] private readonly Gtk.Button butDeleteLicense;
        [Builder.Object("butRegenerateLicense")] private readonly Gtk.Button butRegenerateLicense;

        [Builder.Object("tvLicenses")] private readonly Gtk.TreeView tvLicenses;
        [Builder.Object("filteredModel")] private readonly TreeModelFilter filteredModel;
        [Builder.Object("storeLicenses")] private readonly Gtk.ListStore storeLicenses;


        [Builder.Object("menuExport")] private readonly Menu menuExport;

        [Builder.Object("tvcActiveUsers")] private readonly TreeViewColumn tvcActiveUsers;

        /// <summary>
        /// Mirror of the licenses currently loaded into the store; emptied and refilled on each
        /// rebuild.
        /// </summary>
        private readonly List<DataSourceLicense> licenseCache = new List<DataSourceLicense>();
        /// <summary>
        /// Sorting layer over filteredModel and the tree view's model, so tree view paths and
        /// iterators refer to it rather than to storeLicenses.
        /// </summary>
        private readonly TreeModelSort sortedModel;


        public LicensesView(BaseConnectionDataSource dataSource) : this(
            dataSource,
            BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Management/License/LicensesView.cs"))
        {
        }

        private LicensesView(BaseConnectionDataSource dataSource, Builder builder) : base(
            dataSource,
            builder.GetRawOwnedObject("LicensesView"))
        {
            // Binds the Builder.Object fields; every later step reads them, so this must come
            // first.
            builder.Autoconnect(this);

            this.Translate();
            Client.Helpers.BuilderHelper.Translate(menuExport);

            // The export menu is popped up by a right click in OnButtonRelease.
            TreeViewExportHelper.AddTreeViewExportMenus(menuExport, this.tvLicenses);

            FillLists(licenseCache);
            // Rows whose column 9 holds false are hidden; AddToList writes true and FilterLicenses
            // rewrites it.
            filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;

            sortedModel = new TreeModelSort(filteredModel);
            tvLicenses.Model = sortedModel;

            // Sorts the serial column by the real Serial in the row's license object, not by the
            // displayed text, so masked rows sort as if revealed. The comparison is ordinal, so
            // "B1" comes before "a1".
            sortedModel.SetSortFunc(MODEL_NAME_COLUMN_ID, (model, iter1, iter2) =>
            {
                string licenseIdOne = (model.GetValue(iter1, MODEL_VALUE_COLUMN_ID) as DataSourceLicense)?.Serial;
                string licenseIdTwo = (model.GetValue(iter2, MODEL_VALUE_COLUMN_ID) as DataSourceLicense)?.Serial;

                return string.Compare(licenseIdOne, licenseIdTwo, StringComparison.Ordinal);
            });

            // Initial order is ascending by serial.
            sortedModel.SetSortColumnId(
                MODEL_NAME_COLUMN_ID,
                SortType.Ascending);

            tvcActiveUsers.Visible = DataSource.Security.IsUserSupported;

            // The end date column holds EndDate.ToString() text, so it is parsed back to compare
            // chronologically; if either value fails to parse, the pair counts as equal.
            sortedModel.SetSortFunc(MODEL_DATE_COLUMN_ID, (model, iter1, iter2) =>
            {
                string endDateOne = model.GetValue(iter1, MODEL_DATE_COLUMN_ID) as string;
                string endDateTwo = model.GetValue(iter2, MODEL_DATE_COLUMN_ID) as string;

                if (!DateTime.TryParse(endDateOne, out var dateOne) ||
                    !DateTime.TryParse(endDateTwo, out var dateTwo)) return 0;

                return dateOne.CompareTo(dateTwo);
            });

            sortedModel.SetSortFunc(MODEL_STATUS_COLUMN_ID, (model, iter1, iter2) =>
            {
                DataSourceLicense licenseOne = model.GetValue(iter1, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;
                DataSourceLicense licenseTwo = model.GetValue(iter2, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;

                if (licenseTwo == null) return -1;

                bool isExpiredOne = licenseTwo.IsExpired;
                bool isExpiredTwo = licenseOne?.IsExpired ?? false;

                return isExpiredOne.CompareTo(isExpiredTwo);
            });

            // LoadList clears licenseCache before re-adding, so it is handed a copy made by
            // ToArray.
            LoadList(licenseCache.ToArray());
            SelectFirstLicense();
        }

        public DataSourceLicense CurrentLicense => WidgetUtils.GetSelectedValue<DataSourceLicense>(tvLicenses,
            MODEL_VALUE_COLUMN_ID);

        /// <summary>
        /// True only when the role grants LicensesAccess and the web UI is not the preferred way to
        /// open security management; RefreshLicenses does nothing otherwise.
        /// </summary>
        private bool HasLicenseAccess
        {
            get
            {
                return DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.LicensesAccess) &&
                       !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Preference);
            }
        }

        /// <summary>
        /// Returns the license object from column 8 of the selected row, or null when nothing is
        /// selected.
        /// </summary>
        private DataSourceLicense GetSelectedLicense()
        {
            if (tvLicenses.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                return model.GetValue(iter, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;
            }

            return null;
        }

        private void AddToList(DataSourceLicense item)
        {
            licenseCache.Add(item);
            // Value order must match the MODEL_*_COLUMN_ID constants: status image, license icon,
            // serial or mask, license string, end date text, active users, maximum users, eye
            // icon, the license object, and the visible flag. The eye icon shows the hide symbol
            // while revealed and the show symbol while masked.
            storeLicenses.AppendValues(
                item.GetStatusImage().ToPixbuf(),
                ImageResources.GetSvgSmallImage(item.SvgName, ImagePaletteType.White).ToPixbuf(),
                item.IsRevealed ? item.Serial : HIDDEN_LICENSE,
                item.LicenseString,
                item.EndDate.ToString(),
                item.GetActiveUsersString(),
                item.MaximumUsersLabel,
                item.IsRevealed
                    ? ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff, ImagePaletteType.Medium).ToPixbuf()
                    : ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.Medium).ToPixbuf(),
                item,
                true);
        }

        /// <summary>
        /// Rebuilds the store and licenseCache from the given array and records it in Licenses; a
        /// null array leaves both empty. Every row starts visible, so the search filter has to be
        /// reapplied afterwards.
        /// </summary>
        private void LoadList(DataSourceLicense[] groupInfoListItems)
        {
            if (licenseCache == null) return;

            storeLicenses.Clear();
            licenseCache.Clear();

            groupInfoListItems?.ForEach(AddToList);
            Licenses = groupInfoListItems;
        }

        public DataSourceLicense[] Licenses { get; private set; }

        /// <summary>
        /// Appends the engine's current licenses to source, treating a null engine list as empty;
        /// it does not clear source, so callers clear it before rebuilding.
        /// </summary>
        private void FillLists(List<DataSourceLicense> source)
        {
            DataSourceLicense[] licenses = EngineCurrencyManager.DataSourceEngine.Licenses ??
                                           Array.Empty<DataSourceLicense>();

            foreach (DataSourceLicense license in licenses)
            {
                source.Add(license);
            }
        }

        /// <summary>
        /// Rewrites the visible column of every store row; empty search text shows all rows.
        /// Matching is a case-insensitive substring test on Serial or LicenseDescription, so
        /// searching "ab" matches serial "XABC-1". If no row is selected afterwards, the first row
        /// in the view is selected.
        /// </summary>
        private void FilterLicenses()
        {
            storeLicenses.Foreach((model, path, iter) =>
            {
                if (string.IsNullOrEmpty(this.txtSearch.Text))
                {
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
                }
                else
                {
                    DataSourceLicense license = (DataSourceLicense)model.GetValue(iter, MODEL_VALUE_COLUMN_ID);
                    var isVisible = license.Serial.ToUpper().Contains(this.txtSearch.Text.ToUpper()) ||
                                    license.LicenseDescription.ToUpper().Contains(this.txtSearch.Text.ToUpper());
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, isVisible);
                }

                // Returning false keeps Foreach going over every row.
                return false;
            });

            var license = GetSelectedLicense();
            if (license is null) SelectFirstLicense();
        }

        /// <summary>
        /// Looks the ID up in the engine's license list and, when found, selects and scrolls to the
        /// matching row in the sorted view, then reapplies the filter, which may move the selection
        /// to the first row. A null or unknown ID returns before filtering.
        /// </summary>
        private void SelectLicense(string licenseID)
        {
            if (licenseID is null) return;
            DataSourceLicense license = EngineCurrencyManager.DataSourceEngine.Licenses
                .FirstOrDefault(x => String.Equals(x.ID.ToString(), licenseID));

            if (license is null) return;

            if (tvLicenses.Model.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    if (((DataSourceLicense)tvLicenses.Model.GetValue(iter, MODEL_VALUE_COLUMN_ID)).ID ==
                        license.ID)
                    {
                        tvLicenses.Selection.SelectIter(iter);
                        tvLicenses.ScrollToCell(tvLicenses.Model.GetPath(iter), null, true, 0, 0);
                        break;
                    }
                } while (tvLicenses.Model.IterNext(ref iter));
            }

            FilterLicenses();
        }

        private void SelectFirstLicense()
        {
            if (tvLicenses.Model.GetIterFirst(out var iter))
            {
                this.tvLicenses.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Translates a save result into UI feedback: ERROR shows a message and yields false,
        /// INSERT and UPDATE write the matching log entry, and any other result yields true with no
        /// log.
        /// </summary>
        private bool ProcessSaveLicense(DataSourceLicense license, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.ERROR:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveLicense);
                    return false;

                case SaveDataRowResult.INSERT:
                    LogManager.LogLicenseAdded(DataSource, license);
                    break;

                case SaveDataRowResult.UPDATE:
                    LogManager.LogLicenseEdited(DataSource, license);
                    break;
            }

            return true;
        }

        /// <summary>
        /// An expired data source blocks adding. The new license starts auto-assigned; after the
        /// window is confirmed and the save does not fail, the user assignments from the window are
        /// stored unless the license is a module. Cancelling returns without refreshing.
        /// </summary>
        private void AddLicense()
        {
            if (DataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            DataSourceLicense license = new DataSourceLicense { IsAutoAssigned = true };
            using (LicenseWindow window = new LicenseWindow(DataSource, license, LicenseEditMethod.Add))
            {
                if (window.Run() != (int)ResponseType.Ok) return;
                if (DataSource.AddOrUpdateLicense(license) != SaveDataRowResult.ERROR)
                {
                    if (!license.IsModule)
                    {
                        DataSource.Security.UpdateLicenseUsers(license.Serial, window.ModifiedUsers, null);
                    }
                }
            }

            // The force refresh rebuilds the list, then the new license is selected by its ID.
            RefreshLicenses(true, false);
            SelectLicense(license.ID.ToString());
        }

        /// <summary>
        /// Opens the selected license in the window in the given mode, Edit or Assign, and saves it
        /// the same way AddLicense does; with no selection or on cancel, nothing is saved or
        /// refreshed.
        /// </summary>
        private void EditLicense(LicenseEditMethod licenseEditMethod)
        {
            var license = GetSelectedLicense();
            if (license is null) return;
            using (LicenseWindow window = new LicenseWindow(DataSource, license, licenseEditMethod))
            {
                if (window.Run() != (int)ResponseType.Ok) return;
                if (DataSource.AddOrUpdateLicense(license) != SaveDataRowResult.ERROR)
                {
                    if (!license.IsModule)
                    {
                        DataSource.Security.UpdateLicenseUsers(license.Serial, window.ModifiedUsers, null);
                    }
                }
            }
            RefreshLicenses(true, false);
        }

        /// <summary>
        /// After confirmation, deletes the selected license; on success it logs the deletion and
        /// drops excluded-notification entries whose stored value verifies against the UTF-8 bytes
        /// of the license ID.
        /// </summary>
        private void DeleteLicense()
        {
            DataSourceLicense license = GetSelectedLicense();
            if (license is null) return;
            if (!UIManager.ShowYesNoQuestionMessage(
                    MsgResources.DoYouReallyWantToDeleteThisLicense
                )
               ) return;

            if (DataSource.DeleteLicense(license))
            {
                LogManager.LogLicenseDeleted(DataSource, license);

                OptionManager.OptionExtension.ExcludedLicenseNotifications.RemoveAll(x =>
                    Daldevel.Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(license.ID.ToString()), x));
            }

            // The cache entry is removed and the list refreshed whether or not the delete
            // succeeded.
            licenseCache.Remove(license);

            RefreshLicenses(true, false);
            SelectFirstLicense();
        }

        /// <summary>
        /// forceRefresh clears the connection cache and reloads data source settings before
        /// licenses are reread. The list is rebuilt unless forceRefresh is false and useCache is
        /// true.
        /// </summary>
        private void RefreshLicenses(bool forceRefresh, bool useCache = false)
        {
            // Both checks return before anything is reloaded, leaving the view as it was.
            if (!HasLicenseAccess) return;
            if (!DataSource.Security.IsLicensesSupported) return;
            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
                ConnectionManager.RefreshDataSourceSettings();
            }

            // Captured now because LoadList clears the store and with it the selection; it is used
            // to reselect the same license below.
            Guid? selectedLicense = GetSelectedLicense()?.ID;

            if (forceRefresh || !useCache)
            {
                licenseCache.Clear();

                FillLists(licenseCache);
                LoadList(licenseCache.ToArray());
            }


            LicenseManager.Reset();

            SelectLicense(selectedLicense.ToString());
            SetControlStates();

            OnRefreshNeeded();
        }

        /// <summary>
        /// Edit, delete and regenerate need a selected license; assign also needs a non-module
        /// license and is shown only when the data source supports users.
        /// </summary>
        private void SetControlStates()
        {
            DataSourceLicense license = CurrentLicense;
            butRegenerateLicense.Sensitive = butDeleteLicense.Sensitive = butEditLicense.Sensitive = license is not null;
            butAssignLicenseToUser.Sensitive = license is not null && !license.IsModule;
            butAssignLicenseToUser.Visible = DataSource?.Security.IsUserSupported ?? false;
        }

        /// <summary>
        /// ConnectBefore makes this handler run ahead of the widget's default handlers.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnRegenerateLicense(object sender, EventArgs args)
        {
            // Asks for the selected license's serial to be updated; the result picks between a
            // tray notice and an error message. Either way the list is force-refreshed and the
            // current license reselected.
            if (
                RegistrationManager.UpdateJwtLicense(
                    CurrentLicense?.Serial
                )
            )
            {
                TrayNotifierManager.ShowStatusToolTip(
                    UIResources.lblLicense,
                    MsgResources.LicenseSuccessfullyUpdated,
                    SvgNames.ApplicationRDM
                );
            }
            else
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToUpdateLicense);
            }

            RefreshLicenses(true);
            SelectLicense(CurrentLicense?.ID.ToString());
        }

        private void OnAdd(object sender, EventArgs args)
        {
            AddLicense();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            EditLicense(LicenseEditMethod.Edit);
        }

        private void OnAssign(object sender, EventArgs args)
        {
            EditLicense(LicenseEditMethod.Assign);
        }

        private void OnDelete(object sender, EventArgs args)
        {
            DeleteLicense();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            // LoadList resets every row to visible, so the search filter is applied again.
            RefreshLicenses(true);
            this.FilterLicenses();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.EditLicense(LicenseEditMethod.Edit);
        }

        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            this.FilterLicenses();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        [GLib.ConnectBefore]
        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // A left click toggles masking only when the pointer is inside the eye column's cell
            // of the clicked row: the license's IsRevealed flag is flipped, and both the eye icon
            // and the serial text are rewritten to match.
            if (args.Event.Button == 1)
            {
                tvLicenses.GetPathAtPos((int)args.Event.X, (int)args.Event.Y, out TreePath path);
                var viewRect = tvLicenses.GetCellArea(path, tvLicenses.Columns[MODEL_SHOW_COLUMN_ID]);
                if (args.Event.X >= viewRect.X && args.Event.X <= viewRect.X + viewRect.Width)
                {
                    if (args.Event.Y >= viewRect.Y && args.Event.Y <= viewRect.Y + viewRect.Height)
                    {
                        path = sortedModel.ConvertPathToChildPath(path);
                        if (storeLicenses.GetIter(out TreeIter iter, path))
                        {
                            DataSourceLicense license = storeLicenses.GetValue(iter, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;
                            if (license is not null)
                            {
                                license.IsRevealed = !license.IsRevealed;

                                storeLicenses.SetValue(iter,
                                    MODEL_SHOW_COLUMN_ID,
                                    license.IsRevealed
                                        ? ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff,
                                            ImagePaletteType.Medium).ToPixbuf()
                                        : ImageResources
                                            .GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.Medium)
                                            .ToPixbuf());
                                storeLicenses.SetValue(iter,
                                    MODEL_NAME_COLUMN_ID,
                                    license.IsRevealed ? license.Serial : HIDDEN_LICENSE);
                            }
                        }
                    }
                }
            }
            else if (args.Event.Button == 3)
            {
                // A right click pops up the export menu only when a row is selected.
                if (GetSelectedLicense() is not null)
                {
                    menuExport.Popup();
                }
            }
        }

        /// <summary>
        /// Widget coordinates are converted to bin window coordinates because GetPathAtPos and
        /// GetCellArea work in that space. With no license under the pointer, RetVal false
        /// suppresses the tooltip; over the eye column the tip offers reveal or hide, and elsewhere
        /// it shows the license status text.
        /// </summary>
        private void OnQueryTooltip(object sender, QueryTooltipArgs args)
        {
            this.tvLicenses.ConvertWidgetToBinWindowCoords(args.X, args.Y, out var binX, out var binY);

            if (!tvLicenses.GetPathAtPos(binX, binY, out var path) ||
                !tvLicenses.Model.GetIter(out var iter, path) ||
                tvLicenses.Model.GetValue(iter, MODEL_VALUE_COLUMN_ID) is not DataSourceLicense license)
            {
                args.RetVal = false;
                return;
            }

            var viewRect = tvLicenses.GetCellArea(path, tvLicenses.Columns[MODEL_SHOW_COLUMN_ID]);
            if (binX >= viewRect.X && binX <= viewRect.X + viewRect.Width &&
                binY >= viewRect.Y && binY <= viewRect.Y + viewRect.Height)
            {
                args.Tooltip.Text = license.IsRevealed
                    ? UIResources.lblHidePassword
                    : UIResources.lblRevealPassword;
            }
            else
            {
                args.Tooltip.Text = license.GetStatusImageToolTip();
            }

            args.RetVal = true;
        }
    }
}
