/*
 * Generates random candidate port numbers within limits taken from the application options, lists
 * them, and reports the one the user picks in GeneratedPort. Each Generate click refills the
 * NSArrayController acPorts from PortManager.RandomPorts and selects the first entry. OK, a
 * double-click in the collection view and copy-to-clipboard all read the first selected NSNumber
 * from acPorts. ExcludedPorts is read at every Generate click, so it must be set before then to
 * take effect.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PortGeneratorViewController")]
	public class PortGeneratorViewController : BaseViewController
	{
	    public PortGeneratorViewController (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public PortGeneratorViewController (NSCoder coder) : base (coder)
		{
		}

        public PortGeneratorViewController() : base(nameof(PortGeneratorViewController), NSBundle.MainBundle)
		{
		}

        [Outlet]
        NSArrayController acPorts { get; set; }

        [Outlet]
        SimpleCollectionView cvPorts { get; set; }

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (acPorts != null)
            {
                acPorts.Dispose();
                acPorts = null;
            }

		    if (hvHeaderView != null) {
			    hvHeaderView.Dispose ();
			    hvHeaderView = null;
		    }

            if (cvPorts != null)
            {
                cvPorts.Dispose();
                cvPorts = null;
            }
        }


        /// <summary>
        /// Passed unchanged to PortManager.RandomPorts on every Generate click, null included.
        /// </summary>
        public int[] ExcludedPorts { get; set; }

        /// <summary>
        /// A value of -1 means no port was chosen. Only OK or a double-click on a selected entry
        /// sets it.
        /// </summary>
        public int GeneratedPort { get; private set; } = -1;

        OptionModel option;

        [Export("option")]
        public OptionModel OptionModel => option ?? (option = new OptionModel(OptionManager.Options));

        NSIndexSet selectedPortIndexes;

        [Export("selectedPortIndexes")]
        public NSIndexSet SelectedPortIndexes
        {
            get
            {
                return selectedPortIndexes;
            }
            set
            {
                WillChangeValue("selectedPortIndexes");
                selectedPortIndexes = value;
                DidChangeValue("selectedPortIndexes");
            }
        }


        #region Base class override
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butSelect;
                // The OK button's Enabled state follows the array controller's canSelect key
                // through HasSelectionTransformer instead of being set in code.
                DialogHost.OKButton.Bind(nameof(NSButton.Enabled).ToNSString(), acPorts, "canSelect", new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new HasSelectionTransformer()));
            }

            hvHeaderView.Image = ImageResources.RibbonPortGeneratorLarge;
            hvHeaderView.Title = UIResources.FrmPortGenerator_WizardTitle;

            cvPorts.AutoBindItem = false;
            // A double-click confirms an entry like OK does, but closes the host directly with
            // DialogResult.OK. With nothing selected it does nothing.
            cvPorts.OnDoubleClick += (sender, e) =>
            {
                if (acPorts.SelectedObjects.Length == 0)
                {
                    return;
                }

                GeneratedPort = ((NSNumber)acPorts.SelectedObjects[0]).Int32Value;

                if (DialogHost != null)
                {
                    DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            };
        }

        public PortGeneratorView View => (PortGeneratorView)base.View;

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Refuses to close while no port is selected. When several are selected, only the
            // first is used.
            if (acPorts.SelectedObjects.Length == 0)
            {
                return false;
            }

            GeneratedPort = ((NSNumber)acPorts.SelectedObjects[0]).Int32Value;
            return true;
        }
        #endregion
        #region Action & @Selector
        [Action("butCopyToClipboardClick:")]
        void butCopyToClipboardClick(NSObject sender)
        {
            if (acPorts.SelectedObjects.Length == 0)
                return;
            // Copies the first selected port as decimal text; the value returned by SetText is
            // discarded.
            var port = ((NSNumber)acPorts.SelectedObjects[0]).Int32Value;

            var _ = Kernel.ClipboardService.SetText(port.ToString());
        }

        [Action("butGenerateClick:")]
        void butGenerateClick(NSObject sender)
        {
            // Cleared first, so each click replaces the list, and a search that finds nothing
            // leaves it empty.
            acPorts.Clear();

            // Without the boundaries option the full range 0 to 65535 is searched; with it, the
            // configured from and to values are used instead.
            var fromValue = 0;
            var toValue = 65535;
            if (OptionModel.PortGeneratorBoundaries)
            {
                fromValue = OptionModel.PortGeneratorFromValue;
                toValue = OptionModel.PortGeneratorToValue;
            }

            // Each Include option is passed negated, in the order well-known, registered, used in
            // sessions, followed by ExcludedPorts.
            var ports = PortManager.RandomPorts(fromValue,
                                                toValue,
                                                !OptionModel.PortGeneratorIncludeWellKnownPorts,
                                                !OptionModel.PortGeneratorIncludeRegisteredPorts,
                                                !OptionModel.PortGeneratorIncludePortsUsedInSessions,
                                                ExcludedPorts);

            if (ports.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.NoPortFound);
                return;
            }

            foreach (var port in ports)
            {
                acPorts.AddObject(new NSNumber(port));
            }

            // Selecting the first generated port gives OK, double-click and copy an entry to act
            // on without another click.
            if (acPorts.ArrangedObjects().Length > 0)
            {
                acPorts.SelectionIndex = 0;
            }
        }

        [Action("butRegisteredPortsInformationClick:")]
        void butRegisteredPortsInformationClick(NSObject sender)
        {
            // Hands the resource string to Process.Start, which opens it with the system's default
            // handler.
            Process.Start(UIResources.LinkRegisteredPortsInformation);
        }

        [Action("butWellKnownPortsInformationClick:")]
        void butWellKnownPortsInformationClick(NSObject sender)
        {
            Process.Start(UIResources.LinkWellKnownPortsInformation);
        }
        #endregion
    }
}
