/*
 * Offers a list of alternate host and port pairs and, when allowed, a free-text host. The
 * constructor fills the tree store and shows or hides the port column and the custom-host box.
 * SelectedItem derives the result: typed text first, else the selected row, formatted as host or
 * host:port. Selection changes enable OK only when SelectedItem is non-null, and activating a row
 * clears the typed text before clicking OK so the row is what gets returned.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Select;

public class SelectAlternateHostWindow : BaseModalDialog
{
    [UI] private readonly TreeView treeAlternateHosts = null;
    [UI] private readonly TreeStore storeAlternateHosts = null;
    [UI] private readonly TreeViewColumn colPort = null;
    [UI] private readonly Entry txtCustomHost = null;
    [UI] private readonly Box boxCustomHost = null;
    [UI] private readonly Button butOk = null;

    private const int MODEL_COLUMN_HOST = 0;
    private const int MODEL_COLUMN_PORT = 1;

    private readonly bool allowCustomHost;
    private readonly bool showPortColumn;

    public SelectAlternateHostWindow(ConnectionEngine engine, List<(string host, string port)> alternateHosts, bool alternateHostAllowCustomHost, bool showPortColumn = true) :
        base(engine)
    {
        // Runs before the two flags below are set; RefreshTree reads neither of them.
        RefreshTree(alternateHosts);

        this.showPortColumn = showPortColumn;
        this.colPort.Visible = showPortColumn;
        
        this.allowCustomHost = alternateHostAllowCustomHost;
        this.boxCustomHost.Visible = alternateHostAllowCustomHost;
    }

    public string SelectedItem
    {
        get
        {
            // Typed text wins over any selected row, but only when custom hosts are allowed.
            if (this.allowCustomHost && !string.IsNullOrEmpty(this.txtCustomHost.Text))
            {
                return this.txtCustomHost.Text;
            }

            if (!this.treeAlternateHosts.Selection.GetSelected(out var model, out var iter))
            {
                return null;
            }
            
            // Without the port column, only the host is returned.
            if (!showPortColumn)
                return model.GetValue(iter, MODEL_COLUMN_HOST) as string;
            
            // A row whose port column was never set yields "0"; e.g. host "srv" with no port gives
            // "srv:0".
            return (model.GetValue(iter, MODEL_COLUMN_HOST) as string) + ":" + (model.GetValue(iter, MODEL_COLUMN_PORT) as string ?? "0");
        }
    }

    private void RefreshTree(List<(string host, string port)> listHosts)
    {
        this.storeAlternateHosts.Clear();

        // A null or empty list leaves the store empty.
        if (listHosts == null || listHosts.IsEmpty())
        {
            return;
        }

        foreach (var (host,port ) in listHosts)
        {
            var iterator = this.storeAlternateHosts.AppendValues(host);
            // A null or "0" port leaves column 1 unset, which SelectedItem later reads as "0".
            if ((port ?? "0") != "0")
            {
                this.storeAlternateHosts.SetValue(iterator, 1 , port);
            }
        }
    }

    private void OnSelectionChange(object sender, EventArgs args)
    {
        // SelectedItem also counts typed custom text, so OK can be enabled with no row selected.
        butOk.Sensitive = SelectedItem != null;
    }
    
    private void OnSelect(object sender, RowActivatedArgs args)
    {
        if (!butOk.Sensitive)
            return;
        // Clears typed text so SelectedItem returns the activated row rather than the custom host.
        this.txtCustomHost.Text = string.Empty;
        butOk.Click();
    }

}
