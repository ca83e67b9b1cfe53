/*
 * Extends ConnectionStateInformation with a comment, the creation date and user names, and a
 * repository ID. Like the base class, it leaves an empty RepositoryID out of serialized output.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Results
{
    [QueryResult]
    public class ConnectionStateInformationDetail : ConnectionStateInformation
    {
        /// <summary>
        /// The base constructor runs first and sets the inherited defaults, such as State =
        /// CheckOut, before these fields are set.
        /// </summary>
        public ConnectionStateInformationDetail() {
            this.Comment = String.Empty;
            this.CreationDate = default(DateTime);
            this.CreationLoggedUserName = String.Empty;
            this.CreationUsername = String.Empty;
            this.RepositoryID = Guid.Empty;
        }

        [DefaultValue("")]
        public string Comment {
            get;
            set;
        }

        public DateTime CreationDate {
            get;
            set;
        }

        [DefaultValue("")]
        public string CreationLoggedUserName {
            get;
            set;
        }

        [DefaultValue("")]
        public string CreationUsername {
            get;
            set;
        }

        public Guid RepositoryID {
            get;
            set;
        }


        /// <summary>
        /// Leaves RepositoryID out of the XML while it is Guid.Empty.
        /// </summary>
        public bool ShouldSerializeRepositoryID() { return RepositoryID != Guid.Empty; }
    }
}
