/*
 * Holds a user's access rights as plain boolean properties, one per area, with no logic of its
 * own. Each flag is read and written on its own, and nothing in the class ties one flag to
 * another. Any rule that links the rights, such as one right requiring another, has to be applied
 * by whatever code fills or reads the object.
 */
using Daldevel.Utils;

using D = System.Diagnostics;


namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user's access rights, one flag per area; the query also pulls in the role's XML
    /// properties.
    /// </summary>
    [QueryResult(Includes=new []{ "Role.PropertiesStringXml" })]
    public class LoginAccessEntity
    {
        // Every right starts false, so a right is only granted when it is set.
        public LoginAccessEntity() {
            
        }

        public bool HasAccessAdministrationLogs {
            get;
            set;
        }
        
        public bool HasAccessCheckinOverride {
            get;
            set;
        }
        
        // This flag is separate from HasAccessPrivateVault; setting it does not grant, and does
        // not need, the private vault right itself.
        public bool HasAccessCredentialRepositoryInPrivateVault {
            get;
            set;
        }
        
        public bool HasAccessDataSourceLogs {
            get;
            set;
        }
        
        public bool HasAccessDataSourceSettings {
            get;
            set;
        }
        
        public bool HasAccessPasswordTemplate {
            get;
            set;
        }

        public bool HasAccessPrivateVault {
            get;
            set;
        }
        
        public bool HasAccessReport {
            get;
            set;
        }
        
        public bool HasAccessRepository {
            get;
            set;
        }
        
        public bool HasAccessRole {
            get;
            set;
        }
        
        public bool HasAccessSecurityGroup {
            get;
            set;
        }
        
        public bool HasAccessTemplate {
            get;
            set;
        }
        
        public bool HasAccessToAdd {
            get;
            set;
        }
        
        public bool HasAccessToFavorites {
            get;
            set;
        }
        
        public bool HasAccessToImport {
            get;
            set;
        }
        
        public bool HasAccessUsageLogs {
            get;
            set;
        }
        
        public bool HasAccessUser {
            get;
            set;
        }

        public bool HasAccessUserSpecificSettings
        {
            get;
            set;
        }
        
        public bool HasAccessViewDeleted {
            get;
            set;
        }

        // The three Pam sub-rights below are stored independently of HasAccessPam, so
        // HasAccessPamManageRequest can be true while HasAccessPam is false as far as this class
        // is concerned.
        public bool HasAccessPam {
            get;
            set;
        }

        public bool HasAccessPamManageCredentials {
            get;
            set;
        }

        public bool HasAccessPamAllowCheckoutWithoutRequest {
            get;
            set;
        }

        public bool HasAccessPamManageRequest {
            get;
            set;
        }
    }
}
