/*
 * Lists the data source's licenses in a tree view and lets the user add, edit, assign, delete,
 * regenerate, search and reveal them. Rows go into storeLicenses. Each row carries a visibility
 * flag that filteredModel reads, and sortedModel orders the visible rows for tvLicenses.
 * licenseCache mirrors the rows and is rebuilt from DataSource.Context on every forced refresh.
 * Most actions first call TryGetCurrentLicense, which reloads the list to confirm the selected
 * license still exists. After an action, RefreshLicenses reloads the data, reapplies the search
 * filter, restores the selection by ID and updates the button states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Windows.Management;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using StringComparison = System.StringComparison;

namespace Client.Views.Management.License;

using Rectangle = Gdk.Rectangle;

public class LicensesView : SecurityManagementView
{
    /// <summary>
    /// Shown in the name column instead of the serial while a license is not revealed.
    /// </summary>
    private const string HIDDEN_LICENSE = "••••••••";

    #region Model Indices

    /// <summary>
    /// Column layout written by AppendToTree: 0 status icon, 1 small image, 2 serial or mask, 3
    /// license string, 4 end date text, 5 active users, 6 maximum users, 7 show/hide icon, 8 the
    /// license object, 9 visibility flag.
    /// </summary>
    private const int MODEL_STATUS_COLUMN_ID = 0;
    private const int MODEL_NAME_COLUMN_ID = 2;
    private const int MODEL_DATE_COLUMN_ID = 4;
    private const int MODEL_SHOW_COLUMN_ID = 7;
    private const int MODEL_VALUE_COLUMN_ID = 8;
    private const int MODEL_VISIBLE_COLUMN_ID = 9;

    #endregion

    #region Widgets

    [UI]
    private readonly Entry txtSearch = null;

    [UI]
    private readonly Button butEditLicense = null;

    [UI]
    private readonly Button butAssignLicenseToUser = null;

    [UI]
    private readonly Button butDeleteLicense = null;

    [UI]
    private readonly Button butRegenerateLicense = null;

    [UI]
    private readonly TreeView tvLicenses = null;

    [UI]
    private readonly TreeModelFilter filteredModel = null;

    [UI]
    private readonly ListStore storeLicenses = null;

    [UI]
    private readonly Menu menuExport = null;

    [UI]
    private readonly TreeViewColumn tvcActiveUsers = null;

    #endregion

    /// <summary>
    /// Holds the same licenses as the rows in storeLicenses. Callers clear it before calling
    /// FillLists, because FillLists only appends.
    /// </summary>
    private List<DataSourceLicense> licenseCache = new List<DataSourceLicense>();
    /// <summary>
    /// Wraps filteredModel and is the model tvLicenses shows, so its paths and iterators differ
    /// from those of storeLicenses.
    /// </summary>
    private readonly TreeModelSort sortedModel;

    #region Constructors

    public LicensesView(ConnectionEngine engine)
        : this(engine, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// A null data source passes a null engine through to the engine constructor.
    /// </summary>
    public LicensesView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
        : this(dataSource?.Engine)
    {
    }

    private LicensesView(ConnectionEngine engine, Builder builder)
        : base(engine, builder.GetRawOwnedObject("LicensesView"))
    {
        // Binds the UI fields, so it must precede every use of the widgets below.
        builder.Autoconnect(this);

        this.Translate();

        menuExport.Translate();
        TreeViewExportHelper.AddTreeViewExportMenus(menuExport, tvLicenses);

        // Loads the licenses into the cache before the models are set up; LoadList below then
        // turns them into rows.
        FillLists(ref licenseCache);

        // Rows whose column 9 is false are hidden. AppendToTree writes true, and FilterLicenses
        // rewrites the flag.
        filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
        sortedModel = new TreeModelSort(filteredModel);
        tvLicenses.Model = sortedModel;

        // Sort is required, otherwise the model.GetValue(...) gets the wrong value
        sortedModel.SetSortFunc(MODEL_NAME_COLUMN_ID, (model, iter1, iter2) =>
        {
            var license1 = model.GetValue(iter1, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;
            var license2 = model.GetValue(iter2, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;

            return string.Compare(license1?.Serial, license2?.Serial, StringComparison.Ordinal);
        });

        tvcActiveUsers.Visible = DataSource.Security.IsUserSupported;

        // Sort by last connection date
        sortedModel.SetSortFunc(MODEL_DATE_COLUMN_ID, delegate(ITreeModel model, TreeIter iter1, TreeIter iter2)
        {
            // The dates are compared as the text produced by EndDate.ToString() and parsed back
            // with DateTime.TryParse. If either value fails to parse, 0 is returned and the two
            // rows count as equal.
            var date1 = model.GetValue(iter1, MODEL_DATE_COLUMN_ID) as string;
            var date2 = model.GetValue(iter2, MODEL_DATE_COLUMN_ID) as string;

            DateTime d1;
            DateTime d2;

            if (!DateTime.TryParse(date1, out d1) || !DateTime.TryParse(date2, out d2))
            {
                return 0;
            }

            return d1.CompareTo(d2);
        });

        // Sort licenses expired last order 
        sortedModel.SetSortFunc(MODEL_STATUS_COLUMN_ID, delegate(ITreeModel model, TreeIter iter1, TreeIter iter2)
        {
            var license1 = model.GetValue(iter1, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;
            var license2 = model.GetValue(iter2, MODEL_VALUE_COLUMN_ID) as DataSourceLicense;

            // The operands are swapped. When license1 is expired and license2 is not,
            // false.CompareTo(true) gives -1, so license1 sorts before license2 in ascending
            // order. A missing license counts as not expired.
            return (license2?.IsExpired ?? false).CompareTo(license1?.IsExpired ?? false);
        });


        sortedModel.SetSortColumnId(MODEL_DATE_COLUMN_ID, Gtk.SortType.Ascending);

        // Load the list
        LoadList(licenseCache.ToArray());

        SelectFirstLicense();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Reads column 8 of the selected row through the sorted model. It is null when nothing is
    /// selected or when the selected row is filtered out.
    /// </summary>
    public DataSourceLicense CurrentLicense => tvLicenses.GetSelectedValue<DataSourceLicense>(MODEL_VALUE_COLUMN_ID);

    /// <summary>
    /// True only when the role has the View_Manage_License right and the web UI does not handle the
    /// expired-subscription mode. When it is false, RefreshLicenses does nothing.
    /// </summary>
    private bool HasLicenseAccess => DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.View_Manage_License) &&
        !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.SubscriptionLicenseExpired);

    /// <summary>
    /// Set only by LoadList. RefreshLicenses rebuilds rows through AppendToTree, so this keeps the
    /// array from the first load.
    /// </summary>
    public DataSourceLicense[] Licenses { get; private set; }

    #endregion

    #region Methods

    private void AddToList(DataSourceLicense item)
    {
        licenseCache.Add(item);
        AppendToTree(item);
    }

    private void AppendToTree(DataSourceLicense item)
    {
        // The argument order must match the column indices above. Column 9 starts as true so a new
        // row is visible until FilterLicenses runs.
        storeLicenses.AppendValues(
            item.GetStatusImage().ToPixbuf(),
            ImageResources.GetSvgSmallImage(item.SvgName, ImagePaletteType.DisabledMode).ToPixbuf(),
            item.IsRevealed ? item.Serial : HIDDEN_LICENSE,
            item.LicenseString,
            item.EndDate.ToString(),
            item.GetActiveUsersString(),
            item.MaximumUsersLabel,
            item.IsRevealed
                ? ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff, ImagePaletteType.LowEmphasis).ToPixbuf()
                : ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.LowEmphasis).ToPixbuf(),
            item,
            true
        );
    }

    /// <summary>
    /// Clears both the store and the cache, then adds each item to both. A null array leaves the
    /// list empty and sets Licenses to null.
    /// </summary>
    private void LoadList(DataSourceLicense[] groupInfoListItems)
    {
        if (licenseCache == null)
        {
            return;
        }

        storeLicenses.Clear();
        licenseCache.Clear();

        if (groupInfoListItems != null)
        {
            groupInfoListItems.ForEach(AddToList);
        }

        Licenses = groupInfoListItems;
    }

    private void FillLists(ref List<DataSourceLicense> source)
    {
        // A null Licenses collection on the context is treated as empty.
        var licenses = DataSource.Context.Licenses ?? Array.Empty<DataSourceLicense>();
        foreach (var item in licenses)
        {
            source.Add(item);
        }
    }

    private void FilterLicenses()
    {
        // Returning false from the callback continues the walk, so every row in the store gets its
        // flag rewritten. An empty search shows all rows. Otherwise a row stays visible when its
        // serial or description contains the text, ignoring case. For example, "ab" matches the
        // serial "XAB-1".
        storeLicenses.Foreach((model, path, iter) =>
        {
            if (string.IsNullOrEmpty(txtSearch.Text))
            {
                model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
            }
            else
            {
                var license = (DataSourceLicense)model.GetValue(iter, MODEL_VALUE_COLUMN_ID);

                var isVisible = license.Serial.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) ||
                    license.LicenseDescription.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);

                model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, isVisible);
            }

            return false;
        });

        // Select the first license when the selected license is hidden.
        if (CurrentLicense == null)
        {
            SelectFirstLicense();
        }
    }

    /// <summary>
    /// Filters first so the row to select reflects the current search. A null ID clears the
    /// selection instead.
    /// </summary>
    private void SelectLicense(Guid? licenseId)
    {
        FilterLicenses();

        if (licenseId.HasValue)
        {
            tvLicenses.SelectValue<DataSourceLicense>(d => d.ID == licenseId.Value, MODEL_VALUE_COLUMN_ID);
        }
        else
        {
            tvLicenses.Selection.UnselectAll();
        }
    }

    private void SelectFirstLicense()
    {
        TreeIter iter;
        // Uses the sorted, filtered model, so the first visible row in display order is selected.
        // An empty list selects nothing.
        if (tvLicenses.Model.GetIterFirst(out iter))
        {
            tvLicenses.Selection.SelectIter(iter);
        }
    }

    /// <summary>
    /// Returns false only for Error, after showing a message. New and Edit are logged, and any
    /// other result returns true without logging.
    /// </summary>
    private bool ProcessSaveLicense(DataSourceLicense license, SaveDataRowResult saveDataRowResult)
    {
        switch (saveDataRowResult)
        {
            case SaveDataRowResult.Error:
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveLicense);
                return false;
            case SaveDataRowResult.New:
                LogManager.LogLicenseAdded(Engine, license);
                break;
            case SaveDataRowResult.Edit:
                LogManager.LogLicenseEdited(Engine, license);
                break;
        }

        return true;
    }

    private void AddLicense()
    {
        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }

        IList<DataSourceLicense> licenses = new List<DataSourceLicense>();

        // The dialog fills the licenses list passed by ref. That list is read only after the user
        // confirms with OK.
        using (var licensesWindow = new LicenseWindow(ref licenses))
        {
            if (licensesWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            foreach (var license in licenses)
            {
                // Serials already in the data source settings are skipped without saving.
                if (DataSource.Context.DataSourceSettings.Licenses.Any(x => x.Serial == license.Serial))
                {
                    continue;
                }

                if (LicenseManager.SaveLicense(DataSource, license, UpsertAction.Insert) !=
                    SaveDataRowResult.Error)
                {
                    // License users are updated only for licenses that are not modules, or that
                    // are packages, and only when the save did not fail.
                    if (!license.IsModule || license.IsPackage)
                    {
                        DataSource.Security.UpdateLicenseUsers(license.Serial, licensesWindow.ModifiedUsers);
                    }
                }
            }

            RefreshLicenses(true);
            // Selects the first license returned by the dialog, whether or not it was saved.
            SelectLicense(licenses[0].ID);
        }
    }

    private void EditLicense(LicenseEditMethod licenseEditMethod)
    {
        // This reloads the list, so the license edited below is the freshly loaded object, not the
        // one selected before.
        if (!TryGetCurrentLicense(out var license))
        {
            return;
        }

        using (var licensesWindow = new LicenseWindow(license, licenseEditMethod))
        {
            if (licensesWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // The same license object passed to the dialog is saved as an update. The list is
            // refreshed only after OK, because Cancel returns inside the using block.
            if (LicenseManager.SaveLicense(DataSource, license, UpsertAction.Update) != SaveDataRowResult.Error)
            {
                if (!license.IsModule || license.IsPackage)
                {
                    DataSource.Security.UpdateLicenseUsers(license.Serial, licensesWindow.ModifiedUsers);
                }
            }
        }

        RefreshLicenses(true);
    }

    private void DeleteLicense()
    {
        if (!TryGetCurrentLicense(out var license))
        {
            return;
        }

        if (license == null)
        {
            return;
        }

        if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteThisLicense))
        {
            return;
        }

        if (DataSource.DeleteLicense(license))
        {
            LogManager.LogLicenseDeleted(Engine, license);

            // Removes excluded-notification entries that verify against the UTF-8 bytes of the
            // deleted license's ID text.
            OptionManager.OptionExtension.ExcludedLicenseNotifications.RemoveAll(x =>
                Daldevel.Cryptography.Managed.VerifyPassword(System.Text.Encoding.UTF8.GetBytes(license.ID.ToString()), x));
        }

        // The forced refresh below rebuilds the cache from the data source anyway. The first row
        // is then selected because the deleted one is gone.
        licenseCache.Remove(license);

        RefreshLicenses(true);
        SelectFirstLicense();
    }

    private void RefreshLicenses(bool forceRefresh, bool useCache = false)
    {
        if (!HasLicenseAccess)
        {
            return;
        }

        if (!DataSource.Security.IsLicensesSupported)
        {
            return;
        }

        // A forced refresh resets the connection cache and reloads the data source settings, so
        // the context's license list is current before it is read.
        if (forceRefresh)
        {
            ConnectionManager.ResetCache(Engine.Context);
            ConnectionManager.RefreshDataSourceSettings(Engine);
        }

        // The selected ID is captured before the store is cleared, because clearing drops the
        // selection.
        var licenseId = CurrentLicense?.ID;

        // With forceRefresh false and useCache true, rows are kept and only the selection, filter
        // and button states are refreshed.
        if (forceRefresh || !useCache)
        {
            licenseCache?.Clear();

            FillLists(ref licenseCache);

            storeLicenses.Clear();
            licenseCache?.ForEach(AppendToTree);
        }

        // Reapplies the search filter to the rebuilt rows and reselects the same license by ID. If
        // that license is gone, the selection is cleared.
        SelectLicense(licenseId);
        LicenseManager.Reset();
        SetControlStates();
        OnRefreshNeeded();
    }

    private void SetControlStates()
    {
        var license = CurrentLicense;

        // Edit, delete and regenerate need a selected license. Assigning users also needs a
        // license that is not a module, and the assign button is shown only when the data source
        // supports users.
        butRegenerateLicense.Sensitive = butDeleteLicense.Sensitive = butEditLicense.Sensitive =
            license != null;

        butAssignLicenseToUser.Sensitive = license != null && !license.IsModule;
        butAssignLicenseToUser.Visible = DataSource?.Security.IsUserSupported == true;
    }

    private bool TryGetCurrentLicense(out DataSourceLicense license)
    {
        license = CurrentLicense;
        if (license == null)
        {
            return false;
        }

        // Verify that the license hasn't been deleted.
        RefreshLicenses(true);

        if (CurrentLicense?.ID != license.ID)
        {
            UIManager.ShowErrorMessage(MsgResources.ThisLicenseNoLongerExists);
            license = null;
            return false;
        }

        // Returns the object from the reloaded list rather than the stale reference.
        license = CurrentLicense;
        return true;
    }

    #endregion

    #region Event Handlers

    private void OnRegenerateLicense(object sender, EventArgs args)
    {
        if (!TryGetCurrentLicense(out var currentLicense))
        {
            return;
        }

        // Regenerates the license string from the license's OSC and serial against the connection
        // manager's data source.
        var result = RegistrationManager.UpdateJwtLicense(
            ConnectionManager.DataSource,
            currentLicense?.OSC,
            currentLicense?.Serial,
            regenerateLicenseString: true);

        if (result == LicenseValidationResult.Valid)
        {
            TrayNotifierManager.ShowStatusToolTip(
                UIResources.lblLicense,
                MsgResources.LicenseSuccessfullyUpdated,
                SvgNames.ApplicationRDM);
        }
        else if (result == LicenseValidationResult.InvalidEnvironment)
        {
            UIManager.ShowErrorMessage(MsgResources.InvalidEnvironment);
        }
        else if (result == LicenseValidationResult.Canceled)
        {
            // A cancel leaves without refreshing the list or changing the selection.
            return;
        }
        else
        {
            UIManager.ShowErrorMessage(MsgResources.UnableToUpdateLicense);
        }

        // Reached after success or after an error message, so the list shows whatever state the
        // data source now holds.
        RefreshLicenses(true);

        if (currentLicense != null)
        {
            SelectLicense(currentLicense.ID);
        }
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
        EditLicense(LicenseEditMethod.Assignment);
    }

    private void OnDelete(object sender, EventArgs args)
    {
        DeleteLicense();
    }

    private void OnRefresh(object sender, EventArgs args)
    {
        RefreshLicenses(forceRefresh: true);
        FilterLicenses();
    }

    private void OnRowActivated(object sender, RowActivatedArgs args)
    {
        EditLicense(LicenseEditMethod.Edit);
    }

    private void OnFilterTextChanged(object sender, EventArgs args)
    {
        FilterLicenses();
    }

    private void OnSelectionChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
    {
        if (args.Event.Button == 1) //left click
        {
            tvLicenses.GetPathAtPos((int)args.Event.X, (int)args.Event.Y, out var path);
            // Hit-tests the click against the cell of the show/hide column (index 7) in the
            // clicked row, so clicks elsewhere in the row only change the selection.
            Rectangle rect = tvLicenses.GetCellArea(path, tvLicenses.Columns[MODEL_SHOW_COLUMN_ID]);

            bool click = args.Event.X >= rect.X && args.Event.X <= rect.X + rect.Width && args.Event.Y >= rect.Y &&
                args.Event.Y <= rect.Y + rect.Height;

            if (click)
            {
                // The clicked path is in sorted-model terms and is converted down one level before
                // it is looked up in storeLicenses.
                path = sortedModel.ConvertPathToChildPath(path);

                if (storeLicenses.GetIter(out var iter, path))
                {
                    if (storeLicenses.GetValue(iter, MODEL_VALUE_COLUMN_ID) is DataSourceLicense license)
                    {
                        // Flips the reveal flag on the license object itself, then rewrites the
                        // icon and name cells so the row shows the serial or the mask.
                        license.IsRevealed = !license.IsRevealed;

                        storeLicenses.SetValue(iter, MODEL_SHOW_COLUMN_ID,
                            license.IsRevealed
                                ? ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff, ImagePaletteType.LowEmphasis)
                                .ToPixbuf()
                                : ImageResources
                                    .GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.LowEmphasis).ToPixbuf());
                        storeLicenses.SetValue(iter, MODEL_NAME_COLUMN_ID,
                            license.IsRevealed ? license.Serial : HIDDEN_LICENSE);
                    }
                }
            }
        }
        else if (args.Event.Button == 3)
        {
            // The export menu pops up on right click only while a license is selected.
            if (CurrentLicense == null)
            {
                return;
            }


            menuExport.Popup();
        }
    }

    private void OnQueryTooltip(object sender, QueryTooltipArgs args)
    {
        // GetPathAtPos and GetCellArea work in bin-window coordinates, so the tooltip position is
        // converted from widget coordinates first.
        tvLicenses.ConvertWidgetToBinWindowCoords(args.X, args.Y, out int x, out int y);
        if (tvLicenses.GetPathAtPos(x, y, out var path) && tvLicenses.Model.GetIter(out var iter, path) &&
            tvLicenses.Model.GetValue(iter, MODEL_VALUE_COLUMN_ID) is DataSourceLicense license)
        {
            // Column 7 is the show/hide column. Over it the tooltip offers to hide or reveal the
            // serial, and over any other cell it shows the status text.
            Rectangle rect = tvLicenses.GetCellArea(path, tvLicenses.Columns[7]);

            bool click = x >= rect.X && x <= rect.X + rect.Width && y >= rect.Y && y <= rect.Y + rect.Height;

            if (click)
            {
                args.Tooltip.Text = license.IsRevealed
                    ? UIResources.lblHidePassword
                    : UIResources.lblRevealPassword;
            }
            else
            {
                args.Tooltip.Text = license.GetStatusImageToolTip();
            }

            // Setting RetVal to true shows the tooltip. False, when the pointer is not over a
            // license row, suppresses it.
            args.RetVal = true;
        }
        else
        {
            args.RetVal = false;
        }
    }

    #endregion
}
