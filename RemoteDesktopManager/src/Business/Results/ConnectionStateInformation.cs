/*
 * Describes the state of one connection: the user and machine holding it, its ConnectionStateType
 * and an optional expiration. CheckedOut is true only when State is CheckOut.
 * ShouldSerializeConnectionID and ShouldSerializeUserID keep Guid.Empty values out of serialized
 * output.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Results
{
    [QueryResult]
    public class ConnectionStateInformation
    {
        /// <summary>
        /// These defaults equal the DefaultValue attributes below, so a serializer that honours
        /// them omits untouched fields.
        /// </summary>
        public ConnectionStateInformation() {
            this.ConnectionID = Guid.Empty;
            this.ExpirationDate = null;
            this.MachineName = String.Empty;
            this.State = ConnectionStateType.CheckOut;
            this.UserID = Guid.Empty;
        }

        public Guid ConnectionID {
            get;
            set;
        }

        [DefaultValue(null)]
        public DateTime? ExpirationDate {
            get;
            set;
        }

        [DefaultValue("")]
        public string MachineName {
            get;
            set;
        }

        [DefaultValue(ConnectionStateType.CheckOut)]
        public ConnectionStateType State {
            get;
            set;
        }

        public Guid UserID {
            get;
            set;
        }

        /// <summary>
        /// Whether the record is a check-out (not an edit lock or a running session).
        /// </summary>
        public bool CheckedOut => State == ConnectionStateType.CheckOut;

        /// <summary>
        /// Called by XmlSerializer by naming convention; Guid.Empty is treated as not set.
        /// </summary>
        public bool ShouldSerializeConnectionID() { return ConnectionID != Guid.Empty; }

        public bool ShouldSerializeUserID() { return UserID != Guid.Empty; }
    }
}
