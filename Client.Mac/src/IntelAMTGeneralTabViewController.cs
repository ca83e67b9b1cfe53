/*
 * Backs the Intel AMT general tab: host selection, the VNC type and the list of types offered.
 * Both the type and the list depend on the connection's display mode. External mode uses the
 * model's external type fields, and every other mode uses the embedded ones. AwakeFromNib fills
 * the list and registers an observer on the display mode. When the mode changes, ObserveValue
 * reloads the list and tells bindings that vncType changed; Release removes the observer. OK is
 * refused in Add mode while the host is empty.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTGeneralTabViewController")]
    public class IntelAMTGeneralTabViewController : BaseSettingsViewController
    {
        public IntelAMTGeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        public IntelAMTGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "IntelAMTGeneralTabView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The host is replaced only when SelectHost returns a value; null leaves it unchanged.
        /// </summary>
        [Action("butBrowseClick:")]
        void butBrowseClick (Foundation.NSObject sender)
        {
            var server = Kernel.UIService.SelectHost(null);
            if (server != null)
            {
                ConnectionModel.Intel.Host = server;
            }
        }

        void ReleaseDesignerOutlets()
        {
        }

        private NSArray m_availableVNCTypes;

        /// <summary>
        /// The list offered by the VNC type control, replaced by onDataSourceChanged whenever the
        /// display mode or type changes.
        /// </summary>
        [Export("availableVNCTypes")]
        public NSArray AvailableVNCTypes
        {
            get
            {
                return m_availableVNCTypes;
            }

            set
            {
                WillChangeValue("availableVNCTypes");
                m_availableVNCTypes = value;
                DidChangeValue("availableVNCTypes");
            }
        }

		private bool m_vncApplicationSupported;

		/// <summary>
		/// True only in Embedded display mode with an embedded VNC type of 0; any other mode gives
		/// false.
		/// </summary>
		[Export("vncApplicationSupported")]
		public bool VNCApplicationSupported
		{
			get
			{
				return m_vncApplicationSupported;
			}
            set
            {
                WillChangeValue("vncApplicationSupported");
                m_vncApplicationSupported = value;
                DidChangeValue("vncApplicationSupported");
            }
		}


        /// <summary>
        /// External mode reads and writes the external type, and every other mode uses the embedded
        /// one, so each mode keeps its own choice.
        /// </summary>
        [Export("vncType")]
        public EnumValueModel VNCType
        {
            get
            {
                if (ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.External)
                {
                    return ConnectionModel.Intel.VNCTypeValue;    
                }

                return ConnectionModel.Intel.VNCEmbeddedTypeValue;
            }
            set
            {
                WillChangeValue("vncType");

                // Any mode other than External writes the embedded value, as the getter reads it.
                if (ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External)
                {
                    ConnectionModel.Intel.VNCEmbeddedTypeValue = value;    
                }
                else
                {
                    ConnectionModel.Intel.VNCTypeValue = value;
                }

                // Runs after the new value is stored, so the support flag reflects the embedded
                // type just written.
                onDataSourceChanged();

                DidChangeValue("vncType");
            }
        }


        public IntelAMTGeneralTabView View
        {
            get { return (IntelAMTGeneralTabView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Fills the list and flag before the observer starts; from then on, display-mode
            // changes keep them current.
            onDataSourceChanged();
            
            ((NSObject)ConnectionModel).AddObserver(this, "ConnectionModel.Connection.DisplayMode".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (observedObject == ConnectionModel)
            {
                // The will/did pair makes bound controls re-read vncType, whose getter now reads
                // the other mode's field.
                if (keyPath == "ConnectionModel.Connection.DisplayMode")
                {
                    WillChangeValue("vncType");
                    onDataSourceChanged();
                    DidChangeValue("vncType");
                    return;
                }
            }
            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The empty-host check applies only when adding a connection; editing skips it.
            if (ConnectionEditMode == ConnectionEditMode.Add)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Host))
                {
                    var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheVNCHostUrlIsEmpty, false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The display-mode observer is removed only if base.Release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ((NSObject)ConnectionModel).RemoveObserver(this, "ConnectionModel.Connection.DisplayMode", IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// External picks AvailableVNCTypes and any other mode picks AvailableVNCEmbeddedType. The
        /// support flag needs exactly Embedded, so a mode that is neither shows the embedded list
        /// with the flag off.
        /// </summary>
        void onDataSourceChanged()
        {
            AvailableVNCTypes = ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.External ? 
                ConnectionModel.Intel.AvailableVNCTypes : ConnectionModel.Intel.AvailableVNCEmbeddedType;

            if (ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Embedded)
            {
                VNCApplicationSupported = ConnectionModel.Intel.VNCEmbeddedTypeValue.Value == 0;
            }
            else
            {
                VNCApplicationSupported = false;
            }
        }
    }
}
