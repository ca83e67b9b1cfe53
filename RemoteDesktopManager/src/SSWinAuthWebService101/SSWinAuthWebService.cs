/*
 * Exposes the completion notifications of a SOAP web-service client proxy, with one event per
 * remote operation covering secrets, templates, password generation, check-out status, audits,
 * folders, dependencies and file attachments. Every event here has explicit add and remove
 * accessors that store the handler in a delegate field named after the event with an Event suffix,
 * so that field, not a compiler-generated one, holds the subscribers and is what must be invoked
 * to notify them. The field is null while nobody is subscribed, so anything invoking it must check
 * for null first.
 */
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public event GetNewSecretCompletedEventHandler GetNewSecretCompleted {
            // Delegate += builds a new combined invocation list, so adding the same handler twice
            // means it is called twice for one notification.
            add { GetNewSecretCompletedEvent += value; }
            // Delegate -= removes only the last matching occurrence. Removing a handler that was
            // never added leaves the list unchanged, and removing the final handler sets the field
            // back to null.
            remove { GetNewSecretCompletedEvent -= value; }
        }
        
        public event GetSecretTemplateFieldsCompletedEventHandler GetSecretTemplateFieldsCompleted {
            add { GetSecretTemplateFieldsCompletedEvent += value; }
            remove { GetSecretTemplateFieldsCompletedEvent -= value; }
        }
        
        public event UpdateSecretCompletedEventHandler UpdateSecretCompleted {
            add { UpdateSecretCompletedEvent += value; }
            remove { UpdateSecretCompletedEvent -= value; }
        }
        
        /// <summary>
        /// Template listing and template field retrieval are separate operations with separate
        /// events, so a subscriber to one is not told when the other completes.
        /// </summary>
        public event GetSecretTemplatesCompletedEventHandler GetSecretTemplatesCompleted {
            add { GetSecretTemplatesCompletedEvent += value; }
            remove { GetSecretTemplatesCompletedEvent -= value; }
        }
        
        public event GeneratePasswordCompletedEventHandler GeneratePasswordCompleted {
            add { GeneratePasswordCompletedEvent += value; }
            remove { GeneratePasswordCompletedEvent -= value; }
        }
        
        public event DeactivateSecretCompletedEventHandler DeactivateSecretCompleted {
            add { DeactivateSecretCompletedEvent += value; }
            remove { DeactivateSecretCompletedEvent -= value; }
        }
        
        public event VersionGetCompletedEventHandler VersionGetCompleted {
            add { VersionGetCompletedEvent += value; }
            remove { VersionGetCompletedEvent -= value; }
        }
        
        public event GetCheckOutStatusCompletedEventHandler GetCheckOutStatusCompleted {
            add { GetCheckOutStatusCompletedEvent += value; }
            remove { GetCheckOutStatusCompletedEvent -= value; }
        }
        
        public event GetSecretAuditCompletedEventHandler GetSecretAuditCompleted {
            add { GetSecretAuditCompletedEvent += value; }
            remove { GetSecretAuditCompletedEvent -= value; }
        }
        
        /// <summary>
        /// Folder notifications cover a single fetch, an update, the full child listing and a
        /// search, and each needs its own subscription.
        /// </summary>
        public event FolderGetCompletedEventHandler FolderGetCompleted {
            add { FolderGetCompletedEvent += value; }
            remove { FolderGetCompletedEvent -= value; }
        }
        
        public event FolderUpdateCompletedEventHandler FolderUpdateCompleted {
            add { FolderUpdateCompletedEvent += value; }
            remove { FolderUpdateCompletedEvent -= value; }
        }
        
        public event FolderGetAllChildrenCompletedEventHandler FolderGetAllChildrenCompleted {
            add { FolderGetAllChildrenCompletedEvent += value; }
            remove { FolderGetAllChildrenCompletedEvent -= value; }
        }
        
        public event SearchFoldersCompletedEventHandler SearchFoldersCompleted {
            add { SearchFoldersCompletedEvent += value; }
            remove { SearchFoldersCompletedEvent -= value; }
        }
        
        public event RemoveDependencyCompletedEventHandler RemoveDependencyCompleted {
            add { RemoveDependencyCompletedEvent += value; }
            remove { RemoveDependencyCompletedEvent -= value; }
        }
        
        public event GetDependenciesCompletedEventHandler GetDependenciesCompleted {
            add { GetDependenciesCompletedEvent += value; }
            remove { GetDependenciesCompletedEvent -= value; }
        }
        
        public event AddDependencyCompletedEventHandler AddDependencyCompleted {
            add { AddDependencyCompletedEvent += value; }
            remove { AddDependencyCompletedEvent -= value; }
        }
        
        /// <summary>
        /// Dependency groups for a secret have their own create, get, update and remove events,
        /// apart from the plain dependency events above.
        /// </summary>
        public event CreateDependencyGroupForSecretCompletedEventHandler CreateDependencyGroupForSecretCompleted {
            add { CreateDependencyGroupForSecretCompletedEvent += value; }
            remove { CreateDependencyGroupForSecretCompletedEvent -= value; }
        }
        
        public event GetDependencyGroupsForSecretCompletedEventHandler GetDependencyGroupsForSecretCompleted {
            add { GetDependencyGroupsForSecretCompletedEvent += value; }
            remove { GetDependencyGroupsForSecretCompletedEvent -= value; }
        }
        
        public event UpdateDependencyGroupForSecretCompletedEventHandler UpdateDependencyGroupForSecretCompleted {
            add { UpdateDependencyGroupForSecretCompletedEvent += value; }
            remove { UpdateDependencyGroupForSecretCompletedEvent -= value; }
        }
        
        public event RemoveDependencyGroupForSecretCompletedEventHandler RemoveDependencyGroupForSecretCompleted {
            add { RemoveDependencyGroupForSecretCompletedEvent += value; }
            remove { RemoveDependencyGroupForSecretCompletedEvent -= value; }
        }
        
        /// <summary>
        /// Attachment download completion follows the same forwarding pattern, and nothing here
        /// filters or wraps the handler before storing it.
        /// </summary>
        public event DownloadFileAttachmentCompletedEventHandler DownloadFileAttachmentCompleted {
            add { DownloadFileAttachmentCompletedEvent += value; }
            remove { DownloadFileAttachmentCompletedEvent -= value; }
        }
    }
}
