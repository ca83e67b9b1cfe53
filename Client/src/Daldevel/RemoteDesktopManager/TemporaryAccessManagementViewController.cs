/*
 * Shows temporary access requests in two tables, those the current user sent and those the user
 * can approve, and lets the user approve, deny, cancel or read the message of a request. DoFilter
 * rebuilds both array controllers from a fresh fetch when the status popup or search string
 * changes and after each action, and it keeps the fetched entities in m_accessRequests. The
 * selection properties map the selected row model back to that list by ID, and the menu actions
 * hand that entity to TemporaryAccessManager. The bool properties raise key-value notifications so
 * that bound controls refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register( "TemporaryAccessManagementViewController" )]
    public class TemporaryAccessManagementViewController : BaseViewController, INSMenuDelegate
    {
        #region Methods required for ClearObjects

        /// <summary>
        /// Status entries for the popup, built on first read and cached in the field below, so
        /// every later read returns the same array.
        /// </summary>
        [Export( "availableAccessRequestStatus" )]
        private NSArray AvailableAccessRequestStatus
        {
            get
            {
                if( m_availableAccessRequestStatus == null )
                {
                    m_availableAccessRequestStatus = UIHelper.GetEnumValues<AccessRequestStatus>( null );
                }

                return m_availableAccessRequestStatus;
            }
        }
        private NSArray m_availableAccessRequestStatus;

        #endregion
        #region Bind properties

        /// <summary>
        /// Each bound property wraps its field assignment in WillChangeValue and DidChangeValue so
        /// key-value observers such as nib bindings see the change; assigning the field directly
        /// would leave bound controls stale.
        /// </summary>
        [Export( "canDoActionReceived" )]
        private bool CanDoActionReceived
        {
            get => m_canDoActionReceived;
            set
            {
                WillChangeValue( "canDoActionReceived" );
                m_canDoActionReceived = value;
                DidChangeValue( "canDoActionReceived" );
            }
        }
        private bool m_canDoActionReceived;

        [Export( "canDoActionSent" )]
        private bool CanDoActionSent
        {
            get => m_canDoActionSent;
            set
            {
                WillChangeValue( "canDoActionSent" );
                m_canDoActionSent = value;
                DidChangeValue( "canDoActionSent" );
            }
        }
        private bool m_canDoActionSent;

        [Export( "canViewMessagesReceived" )]
        private bool CanViewMessagesReceived
        {
            get => m_canViewMessagesReceived;
            set
            {
                WillChangeValue( "canViewMessagesReceived" );
                m_canViewMessagesReceived = value;
                DidChangeValue( "canViewMessagesReceived" );
            }
        }
        private bool m_canViewMessagesReceived;

        [Export( "canViewMessagesSent" )]
        private bool CanViewMessagesSent
        {
            get => m_canViewMessagesSent;
            set
            {
                WillChangeValue( "canViewMessagesSent" );
                m_canViewMessagesSent = value;
                DidChangeValue( "canViewMessagesSent" );
            }
        }
        private bool m_canViewMessagesSent;

        [Export( "searchString" )]
        private string SearchString
        {
            get => m_searchString;
            set
            {
                WillChangeValue( "searchString" );
                m_searchString = value;
                DidChangeValue( "searchString" );
                // Every assignment rebuilds both tables, including each one pushed through a
                // binding; the value is stored and announced first so DoFilter reads the new text.
                DoFilter();
            }
        }
        private string m_searchString;

        [Export( "selectedAccessRequestStatus" )]
        private EnumValueModel SelectedAccessRequestStatus
        {
            // The popup binding reads the matching entry and writes the new one; a null or unknown
            // enum value falls back to Pending, not to Any.
            get { return AvailableAccessRequestStatus.ToManagedArray<EnumValueModel>().FirstOrDefault( EnumModelPredicate ); }
            // Example: an entry whose Value is not a defined AccessRequestStatus member is stored
            // as Pending, and the getter then looks up the Pending entry.
            set
            {
                WillChangeValue( "selectedAccessRequestStatus" );
                if( value == null || !System.Enum.IsDefined(typeof(AccessRequestStatus ), value.Value))
                {
                    m_selectedAccessRequestStatus = AccessRequestStatus.Pending;
                }
                else
                {
                    m_selectedAccessRequestStatus = (AccessRequestStatus) value.Value ;
                }
                DidChangeValue( "selectedAccessRequestStatus" );
                // Runs after the change notifications so the tables are refiltered with the status
                // just stored.
                DoFilter();
            }
        }

        /// <summary>
        /// Starts at Any, so until the popup writes a value no request is dropped by status.
        /// </summary>
        AccessRequestStatus m_selectedAccessRequestStatus = AccessRequestStatus.Any;

        #endregion

        #region Methods

        /// <summary>
        /// Used when the runtime wraps an existing native controller; the coder overload serves nib
        /// unarchiving, and the parameterless one loads the nib of the same name from the main
        /// bundle.
        /// </summary>
        public TemporaryAccessManagementViewController( IntPtr handle ) : base( handle ){}

        [Export( "initWithCoder:" )]
        public TemporaryAccessManagementViewController( NSCoder coder ) : base( coder ){}

        public TemporaryAccessManagementViewController() : base(
            "TemporaryAccessManagementViewController", NSBundle.MainBundle ){}

        /// <summary>
        /// Hides the base View with the typed view; the cast throws if the loaded view is of
        /// another type.
        /// </summary>
        public new TemporaryAccessManagementView View => (TemporaryAccessManagementView) base.View;

        [Export( "menu:willHighlightItem:" )]
        public void MenuWillHighlightItem( NSMenu menu, NSMenuItem item ){}

        [Export( "menuWillOpen:" )]
        public void MenuWillOpen( NSMenu menu )
        {
            // A right-click sets ClickedRow without changing the selection, so selecting that row
            // here makes the menu actions, which read the selection properties, act on the clicked
            // row. ClickedRow is -1 when no row was clicked, hence the checks, and passing false
            // replaces the selection instead of extending it.
            var receivedRow = tvReceived.ClickedRow;
            var sentRow = tvSent.ClickedRow;

            if( receivedRow >= 0 )
            {
                tvReceived.SelectRow( receivedRow, false );
            }

            if( sentRow >= 0 )
            {
                tvSent.SelectRow( sentRow, false );
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Reruns the same rebuild that a search change triggers.
        /// </summary>
        private void OnSearchTimerElapsed( object sender, EventArgs e )
        {
            DoFilter();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Do the action availability check.
        /// </summary>
        private void DoActionAvailabilityRequestReceived()
        {
            // With nothing selected both flags go false, so bound actions and message viewing are
            // off.
            if( acReceivedRequest.SelectedObjects.Length == 0)
            {
                CanDoActionReceived = false;
                CanViewMessagesReceived = false;
                return;
            }

            var requestModel = acReceivedRequest.SelectedObjects[0] as AccessRequestEntityModel;
            CanViewMessagesReceived = requestModel != null;

            // Acting on the request needs Pending status; when the selection is not an
            // AccessRequestEntityModel the null-conditional yields null, which compares false.
            CanDoActionReceived =  requestModel?.AccessRequestEntity.Status == AccessRequestStatus.Pending;
        }

        /// <summary>
        /// Fill the tables with access request entities.
        /// </summary>
        private void DoFilter( bool forceRefresh=false )
        {
            // The rebuild runs only when forceRefresh is false, which is the default that every
            // call in this controller uses.
            if( !forceRefresh )
            {
                // Both controllers are emptied before the fetch so no row from an earlier filter
                // remains.
                acReceivedRequest.Clear();
                acSentRequest.Clear();
  
                // The fetched list is kept so the selection properties can return the entity
                // itself rather than the wrapper model.
                m_accessRequests =
                    TemporaryAccessManager.GetAccessRequests( true ).ToList();

                foreach( var engineAccessRequest in m_accessRequests )
                {

                    // Any passes every request; otherwise the status must match exactly, so with
                    // Pending selected an Approved request is skipped.
                    if( m_selectedAccessRequestStatus != AccessRequestStatus.Any &&
                        engineAccessRequest.Status != m_selectedAccessRequestStatus )
                    {
                        continue;
                    }

                    // A null or empty search string skips text matching entirely.
                    if( !string.IsNullOrEmpty( SearchString ) )
                    {
                        if (!engineAccessRequest.SearchPropertyValue(SearchString))
                        {
                            continue;
                        }
                    }

                    // Requests made by the current user go to the sent table; any other request
                    // appears under received only if the user may approve it, so requests that are
                    // neither are not shown.
                    if( engineAccessRequest.RequestedUserID == SecurityManager.UserInfoIDValue )
                    {
                        acSentRequest.AddObject( new AccessRequestEntityModel( engineAccessRequest ) );
                    }
                    else
                    {
                        if( TemporaryAccessManager.CanApproveRequest( engineAccessRequest ) )
                        {
                            acReceivedRequest.AddObject( new AccessRequestEntityModel( engineAccessRequest ) );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Do the action availability check.
        /// </summary>
        private void DoActionAvailabilitySent()
        {
            if( acSentRequest.SelectedObjects.Length == 0 )
            {
                CanDoActionSent = false;
                CanViewMessagesSent = false;
                return;
            }

            var requestModel = acSentRequest.SelectedObjects[0] as AccessRequestEntityModel;
            CanViewMessagesSent = requestModel != null;
            // Same rule as the received side, with an explicit null check in place of the
            // null-conditional.
            CanDoActionSent = requestModel != null && requestModel.AccessRequestEntity.Status == AccessRequestStatus.Pending;
        }

        private void ViewMessage( AccessRequestEntity accessRequest )
        {
            // The sheet is run through DialogHelper, and Release sits in finally so this reference
            // is dropped even if showing the sheet throws.
            var messageController = new TemporaryAccessRequestMessageViewController( accessRequest ) ;

            try
            {
                DialogHelper.RunSheetForController( messageController );
            }
            finally
            {
                messageController.Release();
            }
        }

        /// <summary>
        /// Disposes each outlet and array controller and nulls its property, so a second call does
        /// nothing and later reads see null.
        /// </summary>
        private void ClearObjects()
        {
            if( acBarReceived != null )
            {
                acBarReceived.Dispose();
                acBarReceived = null;
            }

            if( tabItemSent != null )
            {
                tabItemSent.Dispose();
                tabItemSent = null;
            }

            if( acBarSent != null )
            {
                acBarSent.Dispose();
                acBarSent = null;
            }

            if( acReceivedRequest != null )
            {
                acReceivedRequest.Dispose();
                acReceivedRequest = null;
            }

            if( acSentRequest != null )
            {
                acSentRequest.Dispose();
                acSentRequest = null;
            }

            if( hvHeader != null )
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if( tabVRequests != null )
            {
                tabVRequests.Dispose();
                tabVRequests = null;
            }

            if( tvReceived != null )
            {
                tvReceived.Dispose();
                tvReceived = null;
            }

            if( tvSent != null )
            {
                tvSent.Dispose();
                tvSent = null;
            }
        }

        private bool EnumModelPredicate( EnumValueModel t )
        {
            // Matches popup entries by comparing their integer Value with the current status cast
            // to int.
            return t.Value == ( int ) m_selectedAccessRequestStatus;
        }

        #endregion

        #region Outlets
        [Outlet]
        ActionBar acBarReceived { get; set; }

        [Outlet]
        ActionBar acBarSent { get; set; }

        /// <summary>
        /// Array controllers that hold the AccessRequestEntityModel rows shown in the received and
        /// sent tables.
        /// </summary>
        [Outlet]
        NSArrayController acReceivedRequest { get; set; }

        [Outlet]
        NSArrayController acSentRequest { get; set; }

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        NSTabViewItem tabItemSent { get; set; }

        [Outlet]
        NSTabView tabVRequests { get; set; }

        [Outlet]
        NSTableView tvReceived { get; set; }

        [Outlet]
        NSTableView tvSent { get; set; }

        #endregion

        #region Actions

        /// <summary>
        /// Approve and deny act on the received selection and cancel acts on the sent one; each
        /// returns silently with nothing selected, then calls DoFilter so the changed request is
        /// refiltered, for example dropping out while Pending is selected.
        /// </summary>
        [Action( "mnuApprove_Click:" )]
        private void OnMnuApproveClicked( NSObject sender )
        {
            if( SelectedReceivedRequest == null )
            {
                return;
            }

            TemporaryAccessManager.ApproveRequest( SelectedReceivedRequest );
            DoFilter();
        }

        [Action( "mnuCancel_Click:" )]
        private void OnMnuCancelClicked( NSObject sender )
        {
            if( SelectedSentRequest == null )
            {
               return;
            }

            TemporaryAccessManager.CancelRequest( SelectedSentRequest );
            DoFilter();
        }

        [Action( "mnuDeny_Click:" )]
        private void OnMnuDenyClicked( NSObject sender )
        {
            if( SelectedReceivedRequest == null )
            {
                return;
            }

            TemporaryAccessManager.DenyRequest( SelectedReceivedRequest );
            DoFilter();
        }

        /// <summary>
        /// Message viewing never changes a request, so no refilter follows.
        /// </summary>
        [Action( "mnuViewReceivedMessage_Click:" )]
        private void OnMnuViewReceivedMessageClicked( NSObject sender )
        {
            if( SelectedReceivedRequest == null)
            {
                return;
            }

            ViewMessage( SelectedReceivedRequest ) ;
        }

        [Action( "mnuViewSentMessage_Click:" )]
        private void OnMnuViewSentMessageClicked( NSObject sender )
        {
            if( SelectedSentRequest == null)
            {
                return;
            }

            ViewMessage( SelectedSentRequest );
        }

        #endregion

        #region other stuff
        /// <summary>
        /// Get the selected access request entity
        /// </summary>
        private AccessRequestEntity SelectedReceivedRequest
        {
            get
            {
                // Returns null when the table is empty or nothing is selected; otherwise it looks
                // up the first selected model's ID in m_accessRequests, giving the entity from the
                // last fetch, or null if that fetch did not return it.
                if( acReceivedRequest.ArrangedObjects().Length == 0)
                {
                    return null;
                }
                if( acReceivedRequest.SelectedObjects.Length == 0)
                {
                    return null;
                }

                var selectedRequestModel = acReceivedRequest.SelectedObjects[0] as AccessRequestEntityModel;
                return m_accessRequests.FirstOrDefault(t=>t.ID == selectedRequestModel.ID);
            }
        }

        /// <summary>
        /// Get the selected access request entity
        /// </summary>
        private AccessRequestEntity SelectedSentRequest
        {
            get
            {
                // Same lookup as the received side, but against the sent controller.
                if( acSentRequest.ArrangedObjects().Length == 0 )
                {
                    return null;
                }
                if( acSentRequest.SelectedObjects.Length==0 )
                {
                    return null;
                }

                var selectedRequestModel = acSentRequest.SelectedObjects[0] as AccessRequestEntityModel;
                return m_accessRequests.FirstOrDefault(t=>t.ID == selectedRequestModel.ID);
            }
        }

        /// <summary>
        /// Starts empty and is replaced by each DoFilter; the selection lookups search only this
        /// list.
        /// </summary>
        private List<AccessRequestEntity> m_accessRequests = new List<AccessRequestEntity>();

        #endregion


    }
}
