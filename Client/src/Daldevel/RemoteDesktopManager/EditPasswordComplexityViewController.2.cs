/*
 * Hosts the editor for one password complexity record. The parameterless constructor starts a
 * blank record with a new GUID ID, and the other public constructor copies each field of a given
 * record into a new object. PasswordComplexityModel wraps that internal object the first time it
 * is read, and bindings go through that model. AwakeFromNib ties the dialog's OK button enabled
 * state to the model through IsNotNullNorEmptyTransformer when a DialogHost is present, then fills
 * in the header.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditPasswordComplexityViewController")]
    public class EditPasswordComplexityViewController : BaseViewController
    {
        [Export("initWithCoder:")]
        public EditPasswordComplexityViewController(NSCoder coder) : base(coder)       {        }

        public EditPasswordComplexityViewController (IntPtr handle) : base (handle)		{        }

        public EditPasswordComplexityViewController()
            : base(Resources.EditPasswordComplexityView, NSBundle.MainBundle)
        {
            // A new record gets a fresh GUID string as its ID.
            m_PasswordComplexity = new PasswordComplexity();
            m_PasswordComplexity.ID = Guid.NewGuid().ToString();
        }

        public EditPasswordComplexityViewController(PasswordComplexity passwordComplexity)
            : base(Resources.EditPasswordComplexityView, NSBundle.MainBundle)
        {
            // The fields are copied into a separate object, so edits made through the model do not
            // reach the caller's instance. A null argument throws at the first property read
            // below.
            m_PasswordComplexity = new PasswordComplexity();
            m_PasswordComplexity.ID = passwordComplexity.ID;
            m_PasswordComplexity.MinimumLengthCount = passwordComplexity.MinimumLengthCount;
            m_PasswordComplexity.MinimumLowerCaseCount = passwordComplexity.MinimumLowerCaseCount;
            m_PasswordComplexity.MinimumNumericCount = passwordComplexity.MinimumNumericCount;
            m_PasswordComplexity.MinimumSymbolCount = passwordComplexity.MinimumSymbolCount;
            m_PasswordComplexity.MinimumUpperCaseCount = passwordComplexity.MinimumUpperCaseCount;
            m_PasswordComplexity.Name = passwordComplexity.Name;
        }

        #region Properties

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Raises will-change and did-change around the write so observers of this property see
        /// each update; it starts out true.
        /// </summary>
        [Export("allowNameChange")]
        public bool AllowNameChange
        {
            get { return m_AllowNameChange; }
            set
            {
                WillChangeValue(nameof(AllowNameChange));
                m_AllowNameChange = value;
                DidChangeValue(nameof(AllowNameChange));
            }
        }

        [Export("passwordComplexityModel")]
        public PasswordComplexityModel PasswordComplexityModel
        {
            get
            {
                // Created on first read and then reused, so every binding shares one model over
                // m_PasswordComplexity.
                if (m_PasswordComplexityModel == null)
                {
                    m_PasswordComplexityModel = new PasswordComplexityModel(m_PasswordComplexity);
                }
                return m_PasswordComplexityModel;
            }
        }

        public new EditPasswordComplexityView View
        {
            get { return (EditPasswordComplexityView)base.View; }
        }

        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The OK button is bound only when a dialog hosts this controller.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind(IBEnabled, PasswordComplexityModel, IsNotNullNorEmptyTransformer.TransformerKey, NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            hvHeaderView.Image =  ImageResources.RibbonCredentialsLarge;
            hvHeaderView.Title = UIResources.FrmEditPasswordComplexity_WizardTitle;
        }

        /// <summary>
        /// Disposes the header outlet and nulls it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
        #endregion

        #region Fields

        private bool m_AllowNameChange = true;
        private PasswordComplexityModel m_PasswordComplexityModel;
        private readonly PasswordComplexity m_PasswordComplexity;

        #endregion
    }
}
