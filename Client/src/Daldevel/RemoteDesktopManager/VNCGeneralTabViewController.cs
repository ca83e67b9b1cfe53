/*
 * Drives the VNC general settings tab through key-value-compliant properties that Cocoa bindings
 * read. The current display mode decides three things: which VNC type list is offered, which model
 * field the VNCType property reads and writes, and which type counts as supported. VNCTypeChanged
 * recomputes the list, the support flag and the selected config tab. It runs once when the nib
 * loads and again whenever the display mode or the VNC type changes. On OK, a new connection with
 * no host and no host repository is refused.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Business;
	using Client;
	using Client.Scaffolds;
	using Foundation;
	using Properties;
	using Models;

    [Register("VNCGeneralTabViewController")]
    public partial class VNCGeneralTabViewController : BaseSettingsViewController
    {
        #region Constructors

        public VNCGeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle for the given connection type
        /// descriptor.
        /// </summary>
        public VNCGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(VNCGeneralTabViewController), NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties 
        
        [Export("availableVNCTypes")]
		public NSArray AvailableVNCTypes
		{
			get { return _availableVNCTypes; }
			// Wraps the store in change notifications so bound controls pick up the new list.
			set
			{
				WillChangeValue("availableVNCTypes");
				_availableVNCTypes = value;
				DidChangeValue("availableVNCTypes");
			}
		}

        /// <summary>
        /// Set only by VNCTypeChanged, and it raises change notifications so bindings can follow
        /// it.
        /// </summary>
        [Export("vncApplicationSupported")]
        public bool VNCApplicationSupported
        {
            get { return _vncApplicationSupported; }
            set
            {
                WillChangeValue("vncApplicationSupported");
                _vncApplicationSupported = value;
                DidChangeValue("vncApplicationSupported");
            }
        }
        /// <summary>
        /// Reads and writes the external type only in External mode and the embedded type
        /// otherwise.
        /// </summary>
        [Export("vncType")]
		public EnumValueModel VNCType
		{
			get
			{
				if (this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.External)
				{
					return this.ConnectionModel.VNC.VNCTypeValue;
				}

				return this.ConnectionModel.VNC.VNCEmbeddedTypeValue;
			}
			set
			{
				// The notifications wrap both the store and VNCTypeChanged, so observers hear of
				// the change only after the list and the support flag match the new type.
				WillChangeValue("vncType");
				if (this.ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External)
				{
					this.ConnectionModel.VNC.VNCEmbeddedTypeValue = value;
				}
				else
				{
					this.ConnectionModel.VNC.VNCTypeValue = value;
				}

				VNCTypeChanged ();

				DidChangeValue("vncType");
			}
		}

		public new VNCGeneralTabView View
        {
            get { return (VNCGeneralTabView)base.View; }
        }
        #endregion

        #region Public

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.VNCTypeChanged ();
            // The call above sets the state for the loaded connection, and these observers keep it
            // in step with later display mode or VNC type changes.
            this.ObservingHandler.StartObserving(this.ConnectionModel, "Connection.DisplayMode", NSKeyValueObservingOptions.New, this.VNCTypeChanged);
            this.ObservingHandler.StartObserving(this.ConnectionModel.VNC, "VNCType", NSKeyValueObservingOptions.New, this.VNCTypeChanged);

            // Binds the selector's Port to the VNC model's port and labels 5900, the standard VNC
            // port, as the default.
            this.psPort.Bind("Port".ToNSString(), ConnectionModel.VNC, "port", ObjectHelper.NSDictionaryEmpty);
            psPort.DefaultPortLabel = 5900;
        }

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The host check runs only when adding. An empty host is refused with an error unless
			// a host repository supplies the host, and editing skips the check.
			if (ConnectionEditMode == ConnectionEditMode.Add)
			{
				if (String.IsNullOrEmpty(ConnectionModel.Host))
				{
					if (!ConnectionModel.UseHostRepository)
					{
						var result = Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheHostIsRequired, false);

						return false;
					}
				}
			}

			return true;
		}

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Runs only when the base release succeeds.
            ConnectionModel.RemoveObserver(this, "Connection.DisplayMode", IntPtr.Zero);
            return true;
        }

        #endregion

        #region Private

        private void VNCTypeChanged()
		{
			// Embedded types are offered in every mode except External.
			this.AvailableVNCTypes = this.ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External ? this.ConnectionModel.VNC.AvailableVNCEmbeddedType : this.ConnectionModel.VNC.AvailableVNCTypes;

			// Integrated mode counts as supported only for the Default embedded type. Any other
			// mode tests for RealVNC, including a mode that is neither External nor Integrated, so
			// External with any non-RealVNC type gives false.
			if (this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Integrated)
			{
				VNCApplicationSupported = ConnectionModel.Connection.VNC.VNCEmbeddedType == VNCEmbeddedType.Default;
			}
			else
			{
				var vncType = ConnectionModel.Connection.VNC.VNCType;

				// Only RealVNC counts as supported in non-integrated modes; every other
				// type turns the flag off.
				if (vncType == Daldevel.Hub.Interoperability.Common.VNCType.RealVNC)
				{
					VNCApplicationSupported = true;
				}
				else
				{
					VNCApplicationSupported = false;
				}
			}
            
			// Custom config selects the custom tab, and every other config value selects the
			// file-name tab.
			if (ConnectionModel.Connection.VNC.VNCConfig == VNCConfig.Custom)
			{
                vncConfigTabView.Select(customTab);
			}
			else
			{
                vncConfigTabView.Select(filenameTab);
			}
		}
        #endregion

        #region Actions

        [Action("BrowseFilename:")]
        private void HandleBrowseFilename(Foundation.NSObject _)
        {
            // Only the first selected file is stored, and a null or empty selection leaves the
            // current file name unchanged.
            Kernel.UIService.ShowOpenPanel(FilterConsts.VNC_FILTER, false, (fileNames) =>
                                             {
                                                 if (fileNames != null && fileNames.Length > 0)
                                                 {
                                                     ConnectionModel.VNC.ConfigFileName = fileNames[0];
                                                 }
                                             }, false, true);
        }

        [Action("butBrowseClick:")]
        private void handleConnectionFileBrowse(Foundation.NSObject _)
        {
            // A null result leaves the current host unchanged.
            var result = Kernel.UIService.SelectHost(null);

            if (result != null)
            {
                ConnectionModel.VNC.Host = result;
            }
        }

        #endregion
    }
}
