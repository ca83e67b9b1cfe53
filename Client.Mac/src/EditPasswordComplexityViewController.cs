/*
 * Hosts an editor for a password complexity rule. The controller keeps its own PasswordComplexity
 * instance and wraps it in a PasswordComplexityModel that key-value bindings can reach. The
 * parameterless constructor starts a blank rule under a fresh GUID. The other public constructor
 * copies each field of an existing rule into a new instance. Once the nib loads, AwakeFromNib ties
 * the host dialog's OK button to the model's name and sets the dialog header.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using CoreGraphics;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditPasswordComplexityViewController")]
    public class EditPasswordComplexityViewController : BaseViewController
    {
        /// <summary>
        /// The rule being edited. Only the two nib-loading public constructors assign it; the
        /// IntPtr and NSCoder constructors do not.
        /// </summary>
        private readonly PasswordComplexity m_passwordComplexity;
        /// <summary>
        /// Built on the first read of PasswordComplexityModel and reused afterwards, so every
        /// binding sees the same model object.
        /// </summary>
        private PasswordComplexityModel m_passwordComplexityModel;
        /// <summary>
        /// Backing value for the key-value observed allowNameChange key; starts true.
        /// </summary>
        private bool m_allowNameChange = true;

        #region Constructors

        public EditPasswordComplexityViewController(IntPtr handle)
            : base(handle)
        {

        }

        /// <summary>
        /// Called when created from unmanaged code
        /// </summary>
        [Export("initWithCoder:")]
        public EditPasswordComplexityViewController(NSCoder coder)
            : base(coder)
        {

        }

        /// <summary>
        /// Call to load from the XIB/NIB file
        /// </summary>
        public EditPasswordComplexityViewController()
            : base(Resources.EditPasswordComplexityView, NSBundle.MainBundle)
        {
            m_passwordComplexity = new Daldevel.RemoteDesktopManager.Business.PasswordComplexity();
            m_passwordComplexity.ID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Copies the ID, the name and each minimum count field by field into a fresh object, so
        /// the model wraps a separate instance rather than the one passed in.
        /// </summary>
        public EditPasswordComplexityViewController(PasswordComplexity passwordComplexity)
            : base(Resources.EditPasswordComplexityView, NSBundle.MainBundle)
        {
            m_passwordComplexity = new Daldevel.RemoteDesktopManager.Business.PasswordComplexity();
            m_passwordComplexity.ID = passwordComplexity.ID;
            m_passwordComplexity.MinimumLengthCount = passwordComplexity.MinimumLengthCount;
            m_passwordComplexity.MinimumLowerCaseCount = passwordComplexity.MinimumLowerCaseCount;
            m_passwordComplexity.MinimumNumericCount = passwordComplexity.MinimumNumericCount;
            m_passwordComplexity.MinimumSymbolCount = passwordComplexity.MinimumSymbolCount;
            m_passwordComplexity.MinimumUpperCaseCount = passwordComplexity.MinimumUpperCaseCount;
            m_passwordComplexity.Name = passwordComplexity.Name;
        }

        #endregion

        #region IBOutlets

        [Outlet]
        private HeaderView hvHeaderView
        {
            get;
            set;
        }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion

        #region Observers Properties

        [Export("allowNameChange")]
        public bool AllowNameChange
        {
            get
            {
                return m_allowNameChange;
            }
            set
            {
                // The WillChangeValue/DidChangeValue pair around the assignment raises the
                // key-value notification that lets bindings on allowNameChange refresh; assigning
                // the field alone would not notify them.
                this.WillChangeValue("allowNameChange");
                m_allowNameChange = value;
                this.DidChangeValue("allowNameChange");
            }
        }

        [Export("passwordComplexityModel")]
        public PasswordComplexityModel PasswordComplexityModel
        {
            get
            {
                // Lazily creates the model from m_passwordComplexity the first time it is read and
                // caches it in m_passwordComplexityModel.
                return m_passwordComplexityModel ?? (m_passwordComplexityModel = new PasswordComplexityModel(m_passwordComplexity));
            }
        }

        #endregion

        #region BaseViewController Implementation

        public new EditPasswordComplexityView View 
        { 
            get 
            { 
                return (EditPasswordComplexityView)base.View;
            } 
        }

        #endregion

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // Bind the OK button to enable/disable depending on the name
            if (DialogHost != null)
            {
                // IsNotNullNorEmptyTransformer turns the bound name into a boolean, so OK is
                // enabled only while the name is neither null nor empty. When DialogHost is null,
                // no binding is made.
                DialogHost.OKButton.Bind("enabled", PasswordComplexityModel, "name", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

			hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
            hvHeaderView.Title = UIResources.FrmEditPasswordComplexity_WizardTitle;
        }        

        #endregion
    }
}
