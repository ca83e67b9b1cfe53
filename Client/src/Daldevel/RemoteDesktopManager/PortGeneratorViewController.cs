/*
 * Lets the user generate a list of random ports and pick one. butGenerateClick reads range and
 * filter options from a lazily created OptionModel and asks PortManager.RandomPorts for
 * candidates. It loads them into the acPorts array controller and selects the first. The OK
 * button's enabled state is bound to that selection. Confirming with OK or a double-click stores
 * the selected port in GeneratedPort, while the copy button puts it on the clipboard instead.
 * ExcludedPorts, set by the caller, is passed through to the generator.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager
{
    public partial class PortGeneratorViewController : BaseViewController
    {
        #region Variables

        private OptionModel _optionModel;
        private NSIndexSet _selectedPortIndexes;
        /// <summary>
        /// -1 means no port has been confirmed. It changes only in OnBeforeOKClick or on a
        /// double-click.
        /// </summary>
        private int _generatedPort = -1;
        /// <summary>
        /// Null unless set by the caller; passed unchanged to RandomPorts.
        /// </summary>
        private int[] _excludedPorts;

        #endregion

        #region Constructors
        public PortGeneratorViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
        public PortGeneratorViewController (NSCoder coder) : base (coder)
		{
		}

        public PortGeneratorViewController () : base("PortGeneratorView", NSBundle.MainBundle)
		{
		}

        #endregion

        #region Properties

        /// <summary>
        /// Built from OptionManager.Options on first read and cached for the controller's lifetime;
        /// also exported as option for key-value coding.
        /// </summary>
        [Export("option")]
	    public OptionModel OptionModel
        {
            get
            {
                if (_optionModel == null)
                    _optionModel = new OptionModel(OptionManager.Options);
                return _optionModel;
            }
        }

        public int[] ExcludedPorts
        {
            get { return _excludedPorts; }
            set { _excludedPorts = value; }
        }

        /// <summary>
        /// Returns -1 unless a port was confirmed with OK or a double-click.
        /// </summary>
        public int GeneratedPort
        {
            get { return _generatedPort; }
        }

        [Export("selectedPortIndexes")]
        public NSIndexSet SelectedPortIndexes
        {
            get { return _selectedPortIndexes; }
            set
            {
                WillChangeValue("selectedPortIndexes");
                _selectedPortIndexes = value;
                DidChangeValue("selectedPortIndexes");
            }
        }

        public new PortGeneratorView View
        {
            get { return (PortGeneratorView)base.View; }
        }
        #endregion

        #region Actions

        [Action("butCopyToClipboardClick:")]
        private void butCopyToClipboardClick(Foundation.NSObject sender)
        {
            // Copies only the first selected port, as decimal text; with no selection nothing
            // happens.
            if (acPorts.SelectedObjects.Length > 0)
            {
                var  selectedPort = ((NSNumber)acPorts.SelectedObjects[0]).Int32Value;
                bool result = Kernel.ClipboardService.SetText(selectedPort.ToString());
            }
        }

        [Action("butGenerateClick:")]
        private void butGenerateClick(Foundation.NSObject sender)
        {
            // Clearing first means a generation that finds nothing leaves the list empty rather
            // than showing the previous ports.
            acPorts.Clear();

            // The defaults cover the whole 16-bit range, 0 to 65535. The boundaries option
            // replaces it with the user's from and to values.
            int fromValue = 0;
            int toValue = 65535;
            if (OptionModel.PortGeneratorBoundaries)
            {
                fromValue = OptionModel.PortGeneratorFromValue;
                toValue = OptionModel.PortGeneratorToValue;
            }
            bool includeWellKnownPorts = !OptionModel.PortGeneratorIncludeWellKnownPorts;
            bool includeRegisteredPorts = !OptionModel.PortGeneratorIncludeRegisteredPorts;
            bool includeUnavailablePortsOSCheck = !OptionModel.PortGeneratorIncludePortsUsedInSessions;

            // If RandomPorts returns an empty array, the user sees a message and the list stays
            // empty.
            var generatedPorts = PortManager.RandomPorts(fromValue, toValue, includeWellKnownPorts, includeRegisteredPorts,  includeUnavailablePortsOSCheck, ExcludedPorts, 32, false);

            if (generatedPorts.Length == 0)
            {
                UIManager.ShowMessage(MsgResources.NoPortFound);
                return;
            }

            foreach (var port in generatedPorts)
            {
                acPorts.AddObject(new NSNumber(port));
            }

            // Selecting the first port creates a selection, which the OK button's enabled binding
            // follows.
            if (acPorts.ArrangedObjects().Length > 0)
            {
                acPorts.SelectionIndex = 0;
            }
        }

        [Action("butRegisteredPortsInformationClick:")]
        private void butRegisteredPortsInformationClick(Foundation.NSObject sender)
        {
            // Opens an external reference page about registered ports.
            Process.Start("https://en.wikipedia.org/wiki/List_of_TCP_and_UDP_port_numbers#Registered_ports");
        }

        [Action("butWellKnownPortsInformationClick:")]
        private void butWellKnownPortsInformationClick(Foundation.NSObject sender)
        {
            // Opens an external reference page about well-known ports.
            Process.Start("https://en.wikipedia.org/wiki/List_of_TCP_and_UDP_port_numbers#Well-known_ports");
        }

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                // The OK button is relabelled Select because it confirms the chosen port.
                DialogHost.OKButton.Title = UIResources.butSelect;

                // Binds the OK button's enabled state to acPorts' selectedObjects through
                // HasSelectionTransformer, so the button follows the list selection.
                DialogHost.OKButton.Bind(AppkitConstants.IsEnabled.ToNSString(), acPorts, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            hvHeaderView.Image = ImageResources.RibbonPortGeneratorLarge;
            hvHeaderView.Title = UIResources.FrmPortGenerator_WizardTitle;

            cvPorts.AutoBindItem = false;
            // A double-click on a port confirms it directly; see CvPortsOnDoubleClick.
            cvPorts.OnDoubleClick += CvPortsOnDoubleClick;
        }
        public override bool OnBeforeOKClick()
        {
            if(!base.OnBeforeOKClick())
                return false;

            // Rejects the click when nothing is selected, leaving GeneratedPort unchanged.
            if (acPorts.SelectedObjects.Length == 0)
                return false;

            _generatedPort = ((NSNumber)acPorts.SelectedObjects[0]).Int32Value;
            return true;
        }

        /// <summary>
        /// Captures the port the same way as OnBeforeOKClick, but closes the host itself with an OK
        /// result.
        /// </summary>
        private void CvPortsOnDoubleClick(object sender, EventArgs eventArgs)
        {
            if (acPorts.SelectedObjects.Length == 0)
                return;

            _generatedPort = ((NSNumber)acPorts.SelectedObjects[0]).Int32Value;
            if (DialogHost != null)
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }
        #endregion
    }
}
