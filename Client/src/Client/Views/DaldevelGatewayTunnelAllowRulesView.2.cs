/*
 * Lists JmuxRule objects in a tree view and lets the user add, edit and delete them through
 * EditJmuxRuleWindow and a confirmation prompt. Each row shows the rule's TargetFilter and
 * Description and holds the rule object itself in column TV_ALLOW_RULES_VALUE, which AllowRules,
 * CurrentRule and deletion read. Row changes and selection changes call SetControlStates, so Edit
 * and Delete are usable only with exactly one row selected.
 */
using System;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using static Client.Utils.WidgetUtils;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;

namespace Client.Views
{
    public class DaldevelGatewayTunnelAllowRulesView : Box
    {
        const int TV_ALLOW_RULES_VALUE = 2;

        [UI] private readonly TreeStore storeAllowRules;
        [UI] private readonly Box editorButtonsBox;
        [UI] private readonly Button butAddAllowRule;
        [UI] private readonly Button butEditAllowRule;
        [UI] private readonly Button butDeleteAllowRule;
        [UI] private readonly TreeView tvAllowRules;
        [UI] private readonly Image imgNetwork;

        public DaldevelGatewayTunnelAllowRulesView() : this(Helpers.BuilderHelper.CreateBuilder())
        {
        }

        DaldevelGatewayTunnelAllowRulesView(Builder builder) : base(builder.GetRawOwnedObject("DaldevelGatewayTunnelAllowRulesView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            // NoShowAll keeps a later ShowAll on a parent from showing these again after
            // HideEditor hid them.
            editorButtonsBox.NoShowAll = true;
            imgNetwork.NoShowAll = true;

            tvAllowRules.Selection.Changed += (_, _) => SetControlStates();
        }

        public JmuxRule[] AllowRules => tvAllowRules.GetValues<JmuxRule>(TV_ALLOW_RULES_VALUE);

        bool hideEditor;

        public bool HideEditor
        {
            set
            {
                hideEditor = value;
                imgNetwork.Visible = editorButtonsBox.Visible = !value;
            }
        }

        /// <summary>
        /// Returns the selected rule only when exactly one row is selected, and null for none or
        /// several. The setter overwrites the selected row's three columns from the given rule and
        /// reads its properties, so it needs a non-null rule.
        /// </summary>
        private JmuxRule CurrentRule
        {
            get
            {
                var selectedRules = tvAllowRules.GetSelectedValues<JmuxRule>(TV_ALLOW_RULES_VALUE);
                return selectedRules.Length == 1 ? selectedRules[0] : null;
            }
            set
            {
                tvAllowRules.UpdateSelectedRow(value.TargetFilter, value.Description, value);
            }
        }

        /// <summary>
        /// Replaces all rows with the given rules in their order; a null array throws once the loop
        /// starts.
        /// </summary>
        public void LoadAllowRules(JmuxRule[] rules)
        {
            tvAllowRules.Clear();

            foreach (var rule in rules)
            {
                tvAllowRules.AppendValues(rule.TargetFilter, rule.Description, rule);
            }

            SetControlStates();
        }

        private void SetControlStates()
        {
            butEditAllowRule.Sensitive = butDeleteAllowRule.Sensitive = CurrentRule != null;
        }

        private void OnAddAllowRule(object sender, EventArgs args)
        {
            using var editWindow = new EditJmuxRuleWindow(null);
            if (editWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var rule = editWindow.Rule;
            tvAllowRules.AppendValues(rule.TargetFilter, rule.Description, rule);

            SetControlStates();
        }

        private void OnEditAllowRule(object sender, EventArgs args)
        {
            // The dialog starts from the selected rule, or from null when zero or several rows are
            // selected; on OK the returned rule replaces the selected row.
            using var editWindow = new EditJmuxRuleWindow(CurrentRule);
            if (editWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var rule = editWindow.Rule;
            CurrentRule = rule;

            SetControlStates();
        }

        private void OnDeleteAllowRule(object sender, EventArgs args)
        {
            if (CurrentRule == null)
            {
                return;
            }

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // The row is found by the rule object in the value column, not by the displayed texts.
            tvAllowRules.Model.RemoveValue(CurrentRule, TV_ALLOW_RULES_VALUE);

            SetControlStates();
        }
    }
}
