#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.RDMOProxy {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class RDMServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event GetDataSourceSettingsCompletedEventHandler GetDataSourceSettingsCompleted {
            // Delegate combination appends, so adding the same handler twice makes it run twice
            // each time bg is invoked; adding null leaves the list unchanged.
            add { bg += value; }
            // Removal takes out the last matching occurrence only, and removing a handler that was
            // never added leaves bg as it was.
            remove { bg -= value; }
        }
        
        /// <remarks/>
        public event GetDataSourceSettingsAndConnectionsCompletedEventHandler GetDataSourceSettingsAndConnectionsCompleted {
            // Handlers go only into bh, so subscribing here does not add them to the
            // GetDataSourceSettingsCompleted list even though the operation names overlap.
            add { bh += value; }
            remove { bh -= value; }
        }
        
        /// <remarks/>
        public event GetDataSourceSettingsAndConnectionsExCompletedEventHandler GetDataSourceSettingsAndConnectionsExCompleted {
            // The Ex event has its own member bi, separate from the bh list of the
            // GetDataSourceSettingsAndConnectionsCompleted event above.
            add { bi += value; }
            remove { bi -= value; }
        }
        
        /// <remarks/>
        public event GetDriveConnectionsFileUrlCompletedEventHandler GetDriveConnectionsFileUrlCompleted {
            // Worked trace: add A, add B, add A gives the list A, B, A; one remove of A then
            // leaves A, B, with the first A kept.
            add { bj += value; }
            remove { bj -= value; }
        }
        
        /// <remarks/>
        public event GetDriveDataSourcesCompletedEventHandler GetDriveDataSourcesCompleted {
            add { bk += value; }
            remove { bk -= value; }
        }
        
        /// <remarks/>
        public event GetEmbeddedAttachmentCompletedEventHandler GetEmbeddedAttachmentCompleted {
            add { bl += value; }
            remove { bl -= value; }
        }
        
        /// <remarks/>
        public event GetGroupInfosCompletedEventHandler GetGroupInfosCompleted {
            add { bm += value; }
            remove { bm -= value; }
        }
        
        /// <remarks/>
        public event GetGroupInfosByUserInfoIdCompletedEventHandler GetGroupInfosByUserInfoIdCompleted {
            // This event and GetGroupInfosCompleted above are stored in different members, bn and
            // bm, so a handler meant for both must be added to each.
            add { bn += value; }
            remove { bn -= value; }
        }
        
        /// <remarks/>
        public event GetGroupNamesCompletedEventHandler GetGroupNamesCompleted {
            add { bo += value; }
            remove { bo -= value; }
        }
        
        /// <remarks/>
        public event GetHistoryCompletedEventHandler GetHistoryCompleted {
            add { bp += value; }
            remove { bp -= value; }
        }
        
        /// <remarks/>
        public event GetHistoryDataCompletedEventHandler GetHistoryDataCompleted {
            add { bq += value; }
            remove { bq -= value; }
        }
        
        /// <remarks/>
        public event GetHistoryDeletedCompletedEventHandler GetHistoryDeletedCompleted {
            add { br += value; }
            remove { br -= value; }
        }
        
        /// <remarks/>
        public event GetLogEntriesCompletedEventHandler GetLogEntriesCompleted {
            add { bs += value; }
            remove { bs -= value; }
        }
        
        /// <remarks/>
        public event GetLoggedUserNamesCompletedEventHandler GetLoggedUserNamesCompleted {
            add { bt += value; }
            remove { bt -= value; }
        }
        
        /// <remarks/>
        public event GetMachineNamesCompletedEventHandler GetMachineNamesCompleted {
            add { bu += value; }
            remove { bu -= value; }
        }
        
        /// <remarks/>
        public event GetMaxSessionVersionCompletedEventHandler GetMaxSessionVersionCompleted {
            // Unsubscribing every handler leaves bv null, so code that invokes this member has to
            // allow for an empty list.
            add { bv += value; }
            remove { bv -= value; }
        }
        
        /// <remarks/>
        public event GetOpenedConnectionInfoCompletedEventHandler GetOpenedConnectionInfoCompleted {
            add { bw += value; }
            remove { bw -= value; }
        }
        
        /// <remarks/>
        public event GetOpenedConnectionsCompletedEventHandler GetOpenedConnectionsCompleted {
            add { bx += value; }
            remove { bx -= value; }
        }
        
        /// <remarks/>
        public event GetUserCompletedEventHandler GetUserCompleted {
            // Handlers added here go into bz, which comes straight after bx in this file.
            add { bz += value; }
            remove { bz -= value; }
        }
        
        /// <remarks/>
        public event GetUserGroupInfosCompletedEventHandler GetUserGroupInfosCompleted {
            add { ca += value; }
            remove { ca -= value; }
        }
        
        /// <remarks/>
        public event GetUserInfosCompletedEventHandler GetUserInfosCompleted {
            add { cb += value; }
            remove { cb -= value; }
        }
        
        /// <remarks/>
        public event GetUserLicensesCompletedEventHandler GetUserLicensesCompleted {
            add { cc += value; }
            remove { cc -= value; }
        }
        
        /// <remarks/>
        public event GetUserNamesCompletedEventHandler GetUserNamesCompleted {
            add { cd += value; }
            remove { cd -= value; }
        }
        
        /// <remarks/>
        public event GetUsersCompletedEventHandler GetUsersCompleted {
            add { ce += value; }
            remove { ce -= value; }
        }
        
        /// <remarks/>
        public event GetUserSettingsCompletedEventHandler GetUserSettingsCompleted {
            add { cf += value; }
            remove { cf -= value; }
        }
        
        /// <remarks/>
        public event IsMaximumUserReachedCompletedEventHandler IsMaximumUserReachedCompleted {
            // The accessors only change cg; a handler added after the invocation list has already
            // run is not called for that earlier run.
            add { cg += value; }
            remove { cg -= value; }
        }
        
        /// <remarks/>
        public event KeepAliveCompletedEventHandler KeepAliveCompleted {
            add { ch += value; }
            remove { ch -= value; }
        }
        
        /// <remarks/>
        public event LoginCompletedEventHandler LoginCompleted {
            // Login completion handlers collect in ci, the last of the members managed in this
            // file, and follow the same append and remove rules as the others.
            add { ci += value; }
            remove { ci -= value; }
        }
    }
}

#pragma warning restore 1591
