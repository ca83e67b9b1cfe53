/*
 * Edits one Jmux rule as a target host, a port and a description. LoadView builds a header and a
 * grid whose fields bind to the key-value observable properties targetFilter, port and
 * ruleDescription. It then splits the given rule's TargetFilter into host and port with
 * HostPort.TryParse. On OK, CanSaveFromControls checks both target parts, and SaveConfiguration
 * joins them back into a new rule. That rule is exposed through Rule, and the rule passed to the
 * constructor is left unmodified.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    public class EditJmuxRuleViewController : BaseViewController
    {
        private HeaderView headerView;
        /// <summary>
        /// Starts at 0, which CanSaveFromControls rejects, so a port must be loaded or entered
        /// before OK succeeds.
        /// </summary>
        private int port = 0;
        private Business.JmuxRule rule;
        private string ruleDescription;
        /// <summary>
        /// Holds only the host part of the target once LoadView has split it from the port.
        /// </summary>
        private string targetFilter = null;

        public EditJmuxRuleViewController(Managers.ConnectionEngine engine, Business.JmuxRule rule) : base(engine)
        {
            this.rule = rule;
        }

        /// <summary>
        /// Stays null until a successful OK, then holds the newly built rule; it is separate from
        /// the rule field read in LoadView.
        /// </summary>
        public Business.JmuxRule Rule { get; set; }

        [Foundation.Export("port")]
        private int Port
        {
            get { return this.port; }
            set
            {
                // The Will/DidChangeValue pair notifies the bound port selector when the value is
                // set from code, as in LoadView.
                this.WillChangeValue("port");
                this.port = value;
                this.DidChangeValue("port");
            }
        }

        [Foundation.Export("ruleDescription")]
        private string RuleDescription
        {
            get { return this.ruleDescription; }
            set
            {
                this.WillChangeValue("ruleDescription");
                this.ruleDescription = value;
                this.DidChangeValue("ruleDescription");
            }
        }

        [Foundation.Export("targetFilter")]
        private string TargetFilter
        {
            get { return this.targetFilter; }
            set
            {
                this.WillChangeValue("targetFilter");
                this.targetFilter = value;
                this.DidChangeValue("targetFilter");
            }
        }

        public bool CanSaveFromControls()
        {
            // The host is checked first, so with both host and port invalid only the address error
            // is shown.
            if (String.IsNullOrEmpty(this.TargetFilter))
            {
                Managers.UIManager.ShowErrorMessage(Properties.MsgResources.TheTargetAddressIsInvalid);
                return false;
            }

            if (this.Port <= 0)
            {
                Managers.UIManager.ShowErrorMessage(Properties.MsgResources.TheTargetPortIsInvalid);
                return false;
            }

            return true;
        }

        public override void LoadView()
        {
            base.LoadView();

            this.headerView = new HeaderView();
            this.headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            this.headerView.Title = Properties.UIResources.gbEditJmuxRule;
            this.headerView.Image = Managers.ImageResources.DashboardGatewayLarge;
            this.headerView.EmbedUnder(this.View);

            var grid = this.BuildUIGrid();

            var gridSize = grid.GetMinimumSize();
            // Preferred height is the grid's minimum height plus the header height plus 35 points;
            // for example, a 120-point grid gives 155 plus HEADER_VIEW_HEIGHT.
            this.View.PreferredSize = new CGSize(gridSize.Width, gridSize.Height + Constants.HEADER_VIEW_HEIGHT + 35);

            // A null rule is replaced by an empty one, so the form opens blank and the later reads
            // cannot dereference null.
            if (this.rule == null)
                this.rule = new Business.JmuxRule();

            // Known limitation: IPV6 are not supported.
            if (!String.IsNullOrEmpty(this.rule.TargetFilter))
            {
                // If parsing fails, host and port keep their defaults (null and 0), and OK is
                // refused until the user fills them in.
                if (Business.HostPort.TryParse(this.rule.TargetFilter, out var hostPort))
                {
                    this.TargetFilter = hostPort.Host;
                    this.Port = hostPort.Port;
                }
            }

            this.RuleDescription = this.rule.Description;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.CanSaveFromControls())
            {
                return false;
            }

            // Rule is assigned only after the base check and both field checks pass.
            this.Rule = this.SaveConfiguration();

            return true;
        }

        private UIGrid.UIGrid BuildUIGrid()
        {
            var grid = new UIGrid.UIGrid(this.Class.Name);
            var box = grid.CreateBox();

            // ContinuouslyUpdatesValue pushes each keystroke into the bound property, so the
            // properties hold the current text when OK is pressed without the field losing focus.
            var bindingOptions = new BindingOptions() { ContinuouslyUpdatesValue = true };

            var textBoxTargetFilter = new UIGrid.UITextFieldCell(300f);
            textBoxTargetFilter.NativeTextField.Bind("value", this, "self.targetFilter", bindingOptions);

            var portSelector = new UIGrid.UIPortSelectorViewCell(160f);
            // The port selector is bound without options, unlike the two text fields.
            portSelector.NativePortSelectorView.Bind("port", this, "self.port", null);

            box.CreateStandardRow(
                    new UIGrid.UILabelCell(Properties.UIResources.lblTargetFilter, 160f, true),
                    textBoxTargetFilter,
                    portSelector
                );

            var descriptionTextField = new UIGrid.UITextFieldCell();
            descriptionTextField.NativeTextField.Bind("value", this, "self.ruleDescription", bindingOptions);

            box.CreateStandardRow(
                    new UIGrid.UILabelCell(Properties.UIResources.lblDescription, 160f, true),
                    descriptionTextField
                );

            // Places the grid below the header view.
            grid.EmbedUnder(this.View, this.headerView);

            return grid;
        }

        private Business.JmuxRule SaveConfiguration()
        {
            // Only TargetFilter and Description are set on the new rule; other values of the
            // original rule are not copied.
            return new Business.JmuxRule
            {
                TargetFilter = Business.HostPort.Combine(this.TargetFilter, this.Port),
                Description = this.RuleDescription,
            };
        }
    }
}
