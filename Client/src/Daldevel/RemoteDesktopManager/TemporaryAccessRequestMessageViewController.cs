/*
 * Shows the message of a single access request in a sheet. The entity constructor wraps the
 * request in an AccessRequestEntityModel, which is exposed to bindings as the key-value property
 * "model". When the nib loads, the header gets its localized title and the dialog's cancel button
 * is hidden. ClearObjects disposes the header outlet.
 */
using System;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register( "TemporaryAccessRequestMessageViewController" )]
    public class TemporaryAccessRequestMessageViewController : BaseViewController
    {
        private AccessRequestEntity m_entity;
        private AccessRequestEntityModel m_model;

        public TemporaryAccessRequestMessageViewController( IntPtr handle ) : base( handle ) {}

        [Export( "initWithCoder:" )]
        public TemporaryAccessRequestMessageViewController( NSCoder coder ) : base( coder ) {}

        /// <summary>
        /// The model is built in the constructor, before the view loads, so bindings read a filled
        /// model from the start.
        /// </summary>
        public TemporaryAccessRequestMessageViewController( AccessRequestEntity entity ) : base(
            "TemporaryAccessRequestMessageViewController", NSBundle.MainBundle )
        {
            m_entity = entity;
            m_model = new AccessRequestEntityModel( entity ) ;
            
        }

        public new TemporaryAccessRequestMessageView View => (TemporaryAccessRequestMessageView) base.View;

        #region Methods required for ClearObjects

        [Export( "model" )]
        private AccessRequestEntityModel Model
        {
            get => m_model;
            // Replacing the model raises key-value notifications so bound fields show the new
            // request.
            set
            {
                WillChangeValue( "model" );
                m_model = value;
                DidChangeValue( "model" );
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Title = UIResources.lblRequestMessage ;
            // Hides the cancel button, so the sheet does not offer a cancel choice.
            DialogHost.CancelButton.Hidden = true;
        }
        
        #region Outlets

        [Outlet]
        HeaderView hvHeader { get; set; }

        #endregion
        
        /// <summary>
        /// Disposes the header and nulls it, so a repeated call does nothing.
        /// </summary>
        private void ClearObjects()
        {
            if( hvHeader != null )
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
