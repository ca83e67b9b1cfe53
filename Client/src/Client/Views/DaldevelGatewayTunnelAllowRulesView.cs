/*
 * Shows JmuxRule entries in a tree view and lets the user add, edit and delete them through
 * EditJmuxRuleWindow dialogs. Each row holds the rule's TargetFilter and Description for display
 * and the JmuxRule object itself in column TV_ALLOW_RULES_VALUE, which AllowRules reads back. The
 * owner fills the list with LoadAllowRules and can hide the editing buttons and icon through
 * HideEditor, while selection changes refresh which buttons are enabled.
 */
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Linq;
using DialogResult = System.Windows.Forms.DialogResult;
using Builder = Gtk.Builder;

namespace Client.Views;

public class DaldevelGatewayTunnelAllowRulesView : Box
{
    /// <summary>
    /// Column index of the stored JmuxRule object; columns 0 and 1 hold the display text.
    /// </summary>
    private const int TV_ALLOW_RULES_VALUE = 2;

    [UI] readonly TreeStore storeAllowRules = null;
    [UI] readonly Box editorButtonsBox = null;
    [UI] readonly Button butAddAllowRule = null;
    [UI] readonly Button butEditAllowRule = null;
    [UI] readonly Button butDeleteAllowRule = null;
    [UI] readonly TreeView tvAllowRules = null;
    [UI] readonly Image imgNetwork = null;

    private bool hideEditor;

    public DaldevelGatewayTunnelAllowRulesView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private DaldevelGatewayTunnelAllowRulesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(DaldevelGatewayTunnelAllowRulesView)))
    {
        builder.Autoconnect(this);
        this.Translate();

        // NoShowAll stops a ShowAll on a parent from revealing these widgets after HideEditor has
        // hidden them.
        editorButtonsBox.NoShowAll = true;
        imgNetwork.NoShowAll = true;

        tvAllowRules.Selection.Changed += (sender, args) =>
        {
            SetControlStates();
        };
    }

    public JmuxRule[] AllowRules => tvAllowRules.GetValues<JmuxRule>(TV_ALLOW_RULES_VALUE).ToArray();

    public bool HideEditor
    {
        set
        {
            hideEditor = value;
            imgNetwork.Visible = editorButtonsBox.Visible = !value;
        }
    }

    private JmuxRule CurrentRule
    {
        get
        {
            // Yields a rule only when exactly one row is selected; no selection or several
            // selected rows give null.
            var items = tvAllowRules.GetSelectedValues<JmuxRule>(TV_ALLOW_RULES_VALUE).ToArray();
            return items.Length == 1 ? items[0] : null;
        }
        // The setter rewrites the selected row's display columns and stored object, so it needs a
        // non-null rule.
        set => tvAllowRules.UpdateSelectedRow(value.TargetFilter, value.Description, value);
    }

    public void LoadAllowRules(JmuxRule[] rules)
    {
        // Existing rows are dropped first, so loading replaces the list rather than merging into
        // it.
        tvAllowRules.Clear();
        foreach (var rule in rules)
        {
            tvAllowRules.AppendValues(rule.TargetFilter, rule.Description, rule);
        }

        SetControlStates();
    }

    private void SetControlStates()
    {
        // Edit and delete are enabled only while exactly one row is selected.
        butEditAllowRule.Sensitive = butDeleteAllowRule.Sensitive = CurrentRule is not null;
    }

    private void OnAddAllowRule(object sender, EventArgs args)
    {
        // A null rule opens the dialog for a new entry; the window is disposed when the handler
        // exits.
        using var editJmuxRuleWindow = new EditJmuxRuleWindow(null);
        if (editJmuxRuleWindow.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        var newRule = editJmuxRuleWindow.Rule;
        tvAllowRules.AppendValues(newRule.TargetFilter, newRule.Description, newRule);
        SetControlStates();
    }

    private void OnEditAllowRule(object sender, EventArgs args)
    {
        using var editJmuxRuleWindow = new EditJmuxRuleWindow(CurrentRule);
        if (editJmuxRuleWindow.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        var newRule = editJmuxRuleWindow.Rule;
        // Overwrites the selected row in place with the edited rule.
        CurrentRule = newRule;
        SetControlStates();
    }

    private void OnDeleteAllowRule(object sender, EventArgs args)
    {
        if (CurrentRule is null)
        {
            return;
        }

        if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) == DialogResult.Yes)
        {
            // Removes the row whose stored object is the current rule.
            tvAllowRules.Model.RemoveValue(CurrentRule, TV_ALLOW_RULES_VALUE);
            SetControlStates();
        }
    }
}
