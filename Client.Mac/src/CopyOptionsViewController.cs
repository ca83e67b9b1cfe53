/*
 * Dialog controller that lets the user choose how the given connections are copied, and shows an
 * XML preview of the result. AwakeFromNib seeds CopyParameters from the stored copy options and
 * sets up a Preview button that opens a panel. The panel rebuilds its text each time it becomes
 * key. On OK the chosen parameters are written back to the options and saved, and on OK or Cancel
 * the preview panel is hidden and closed. CopyParameters and HasSubConnections raise key-value
 * change notifications so that bound controls follow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CopyOptionsViewController")]
    public class CopyOptionsViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Connections to copy; only the Connection[] constructor sets them.
        /// </summary>
        private readonly Connection[] _connections;
        private ConnectionCopyParametersModel _copyParameters;
        private bool _hasSubConnections;

        private readonly NSButton _preview = new NSButton();

        #endregion

        #region Constructors

        public CopyOptionsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public CopyOptionsViewController (NSCoder coder) : base(coder)
        {
        }

        public CopyOptionsViewController (Connection[] connections) : base("CopyOptions", NSBundle.MainBundle)
        {
            _connections = connections;
            //we disable subconnexions option if there's no children in selected connection to copy.
            HasSubConnections = _connections.Any(c => c.Children.Any());
        }

        #endregion

        #region Properties

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        [Outlet]
        NSTextView tvPreview { get; set; }
        [Outlet]
        NSPanel winPreview{ get; set; }

        /// <summary>
        /// Handed to the base dialog as an extra control; it is the Preview button configured in
        /// AwakeFromNib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new [] {_preview};

        [Export("copyParameters")]
        public ConnectionCopyParametersModel CopyParameters
        {
            get { return _copyParameters; }
            private set
            {
                // Will/DidChangeValue bracket the assignment so key-value observers of
                // copyParameters pick up the new model.
                WillChangeValue("copyParameters");
                _copyParameters = value;
                DidChangeValue("copyParameters");
            }
        }

        [Export("hasSubConnections")]
        public bool HasSubConnections
        {
            get { return _hasSubConnections; }
            set
            {
                // Same notification pairing as CopyParameters, so controls bound to
                // hasSubConnections update when it is set.
                WillChangeValue("hasSubConnections");
                _hasSubConnections = value;
                DidChangeValue("hasSubConnections");
            }
        }

        public new CopyOptionsView View
        {
            get { return (CopyOptionsView)base.View; }
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image       = ImageResources.RibbonOptionsLarge;
            hvHeaderView.Title       = UIResources.FrmCopyOptions_WizardTitle;
            _preview.BezelStyle = NSBezelStyle.SmallSquare;
            _preview.SetButtonType(NSButtonType.MomentaryLight);
            _preview.Bordered = true;
            _preview.Font = NSFont.SystemFontOfSize(13);
            _preview.Title = UIResources.butPreview;
            _preview.Activated += (sender, e) =>
            {
                // Showing the panel and making it key fires DidBecomeKey, which refreshes the
                // preview text.
                this.winPreview.MakeKeyAndOrderFront(this);
            };

            this.winPreview.DidBecomeKey += (sender, e) =>
            {
                // The preview is rebuilt every time the panel becomes key, so it reflects options
                // changed since it was last shown.
                this.UpdatePreview();
            };

            // Lets the panel respond to events while the copy dialog runs modally.
            this.winPreview.WorksWhenModal = true;

            ConnectionCopyParameters copyOptionParameters = Kernel.OptionService.CopyOptionParameters;

            // Copies the stored parameters into a new object. ResolveVariables is forced to true
            // when the CopyOptionResolveVariables option is set: option true with stored false
            // gives true, and otherwise the stored value is kept.
            var parameters = new ConnectionCopyParameters()
            {
                ResolveVariables = Kernel.OptionService.CopyOptionResolveVariables ? true : copyOptionParameters.ResolveVariables,
                IncludeSubConnections = copyOptionParameters.IncludeSubConnections,
                IncludePasswordHistory = copyOptionParameters.IncludePasswordHistory,
                ChangeID = copyOptionParameters.ChangeID
            };

            CopyParameters = new ConnectionCopyParametersModel(parameters);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            // The CopyOptionResolveVariables flag is cleared once OK is accepted.
            if (OptionManager.Options.CopyOptionResolveVariables)
                OptionManager.Options.CopyOptionResolveVariables = false;

            // Stores the edited parameters in the options before saving them.
            OptionManager.Options.CopyOptionParameters = CopyParameters.ConnectionCopyParameters;
            OptionManager.SaveOptions(false);

            // Hides the panel if it is showing and then closes it; Cancel ends the same way.
            if (winPreview.IsVisible)
            {
                winPreview.OrderOut(this);
            }

            winPreview.Close();

            return true;
        }
        /// <summary>
        /// Tears the panel down the same way as OK but leaves the options unchanged.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick()) return false;

            if (winPreview.IsVisible)
            {
                winPreview.OrderOut(this);
            }

            winPreview.Close();
            return true;
        }

        /// <summary>
        /// Only hides the panel without closing it, so the Preview button can show it again.
        /// </summary>
        [Action("butClosePreviewWindowClick:")]
        void closePreviewWindowClick(NSObject sender)
        {
            if (winPreview.IsVisible)
            {
                winPreview.OrderOut(this);
            }
        }

        /// <summary>
        /// Builds the preview text. Each connection is cloned and round-tripped through string
        /// serialization. Variables are then resolved and password history is cleared as
        /// CopyParameters requires, groups are trimmed, and the whole list is serialized into the
        /// panel.
        /// </summary>
        private void UpdatePreview()
        {
            // Nothing can be shown until AwakeFromNib has created the model.
            if (CopyParameters == null) return;

            var sb = new StringBuilder();
            var copies = new List<Connection>();

            //compute preview
            foreach (var connection in _connections)
            {
                // Clone gets the inverse of ChangeID. Sub-connections are included only when
                // HasSubConnections and IncludeSubConnections are both true.
                string xml = SerializationManager.SaveObjectToString(connection.Clone(!CopyParameters.ChangeID, HasSubConnections && CopyParameters.IncludeSubConnections));
                Connection copy = SerializationManager.LoadObjectFromString(xml, typeof(Connection), true, null) as Connection;

                // A copy that does not load back as a Connection is left out of the preview.
                if (copy != null)
                    copies.Add(copy);
            }

            if (CopyParameters.ResolveVariables)
            {
                for (int i = 0; i < copies.Count; i++)
                {
                    Connection connection = copies[i];
                    // ApplyVariables returns the connection to use, so the list slot is replaced
                    // with that result.
                    connection = VariableManager.ApplyVariables(false, false, connection, 0);
                    copies[i] = connection;
                }
            }

            if (!CopyParameters.IncludePasswordHistory)
            {
                foreach (Connection connection in copies)
                {
                    connection.ClearPasswordHistory();
                }
            }

            GroupConnectionTypeManager.TrimGroupsFromSelection(copies.ToArray(), copies.ToArray());

            string value = SerializationManager.SaveObjectToString(copies.ToArray());

            sb.Append(value);

            // Editable is on only around the assignment and is turned off afterwards, which leaves
            // the preview read-only.
            tvPreview.Editable = true;
            tvPreview.Value = sb.ToString();
            tvPreview.Editable = false;
        }

        /// <summary>
        /// Disposes each outlet and nulls it. The null checks skip outlets that were never
        /// connected or were already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (tvPreview != null)
            {
                tvPreview.Dispose();
                tvPreview = null;
            }

            if (winPreview != null)
            {
                winPreview.Dispose();
                winPreview = null;
            }
        }

        #endregion
    }
}
