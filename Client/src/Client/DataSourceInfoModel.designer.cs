namespace Client
{
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class InfoViewForDataSourceConnectionTypeDescriptorAttribute : System.Attribute
    {
        public InfoViewForDataSourceConnectionTypeDescriptorAttribute(System.Type dataSourceConnectionTypeDescriptor)
        {
            this.DataSourceConnectionTypeDescriptor = dataSourceConnectionTypeDescriptor;
	    }
                
        public System.Type DataSourceConnectionTypeDescriptor
        {
            get;
            private set;
	    }
    }
                
	public class DataSourceInfoModel : Foundation.NSObject
			{
				string activeDirectoryGroups;
bool activeDirectoryGroupsEditable;
string attachmentsStatus;
bool canAddSessions;
bool canDeleteSessions;
bool canEditSessions;
string database;
string databaseFileSize;
string databasePath;
string databaseServer;
string databaseVersion;
string dataSourceDescription;
string dataSourceExpiration;
string department;
string departmentHint;
Client.Scaffolds.RDMODataSourceDetailInfoModel detailInfo = new Client.Scaffolds.RDMODataSourceDetailInfoModel(new Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceDetailInfo());string filename;
string id;
Client.Scaffolds.RDMODataSourceInfoModel info = new Client.Scaffolds.RDMODataSourceInfoModel(new Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo());bool isCustomRoles;
bool isDatabaseAdministrator;
bool isSystemAdministrator;
string loginType;
string name;
string offlineFilePath;
string offlineFileSize;
string offlineModeDescription;
string offlineModeHint;
bool requiresPassword;
Client.Scaffolds.CustomSecurityModel security = new Client.Scaffolds.CustomSecurityModel(new Daldevel.RemoteDesktopManager.Business.CustomSecurity());string sessionsStatus;
string subscriptionDescription;
string userDescription;
bool userIsAdministrator;
string userName;
string usersStatus;
    public DataSourceInfoModel()
	    {
		}
                    
		[Foundation.ExportAttribute("activeDirectoryGroups")]
        public string ActiveDirectoryGroups
        {
            get
            {
                return activeDirectoryGroups;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223467));
                ActiveDirectoryGroupsEditable = true;
                this.activeDirectoryGroups = value;
                ActiveDirectoryGroupsEditable = false;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223467));
            }
        }
                
		[Foundation.ExportAttribute("activeDirectoryGroupsEditable")]
        public bool ActiveDirectoryGroupsEditable
        {
            get
            {
                return activeDirectoryGroupsEditable;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223510));
                this.activeDirectoryGroupsEditable = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223510));
            }
        }
                
		[Foundation.ExportAttribute("attachmentsStatus")]
        public string AttachmentsStatus
        {
            get
            {
                return attachmentsStatus;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223569));
                this.attachmentsStatus = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223569));
            }
        }
                
		[Foundation.ExportAttribute("canAddSessions")]
        public bool CanAddSessions
        {
            get
            {
                return canAddSessions;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223604));
                this.canAddSessions = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223604));
            }
        }
                
		[Foundation.ExportAttribute("canDeleteSessions")]
        public bool CanDeleteSessions
        {
            get
            {
                return canDeleteSessions;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223633));
                this.canDeleteSessions = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223633));
            }
        }
                
		[Foundation.ExportAttribute("canEditSessions")]
        public bool CanEditSessions
        {
            get
            {
                return canEditSessions;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223668));
                this.canEditSessions = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223668));
            }
        }
                
		[Foundation.ExportAttribute("database")]
        public string Database
        {
            get
            {
                return database;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(22735));
                this.database = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(22735));
            }
        }
                
		[Foundation.ExportAttribute("databaseFileSize")]
        public string DatabaseFileSize
        {
            get
            {
                return databaseFileSize;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223699));
                this.databaseFileSize = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223699));
            }
        }
                
		[Foundation.ExportAttribute("databasePath")]
        public string DatabasePath
        {
            get
            {
                return databasePath;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223732));
                this.databasePath = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223732));
            }
        }
                
		[Foundation.ExportAttribute("databaseServer")]
        public string DatabaseServer
        {
            get
            {
                return databaseServer;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223757));
                this.databaseServer = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223757));
            }
        }
                
		[Foundation.ExportAttribute("databaseVersion")]
        public string DatabaseVersion
        {
            get
            {
                return databaseVersion;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223786));
                this.databaseVersion = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223786));
            }
        }
                
		[Foundation.ExportAttribute("dataSourceDescription")]
        public string DataSourceDescription
        {
            get
            {
                return dataSourceDescription;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223817));
                this.dataSourceDescription = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223817));
            }
        }
                
		[Foundation.ExportAttribute("dataSourceExpiration")]
        public string DataSourceExpiration
        {
            get
            {
                return dataSourceExpiration;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223860));
                this.dataSourceExpiration = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223860));
            }
        }
                
		[Foundation.ExportAttribute("department")]
        public string Department
        {
            get
            {
                return department;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223901));
                this.department = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223901));
            }
        }
                
		[Foundation.ExportAttribute("departmentHint")]
        public string DepartmentHint
        {
            get
            {
                return departmentHint;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223922));
                this.departmentHint = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223922));
            }
        }
                
		[Foundation.ExportAttribute("detailInfo")]
        public Client.Scaffolds.RDMODataSourceDetailInfoModel DetailInfo
        {
            get
            {
                return detailInfo;
            }
            
            private set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223951));
                this.detailInfo = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223951));
            }
        }
                
		[Foundation.ExportAttribute("filename")]
        public string Filename
        {
            get
            {
                return filename;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(132817));
                this.filename = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(132817));
            }
        }
                
		[Foundation.ExportAttribute("id")]
        public string ID
        {
            get
            {
                return id;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(131608));
                this.id = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(131608));
            }
        }
                
		[Foundation.ExportAttribute("info")]
        public Client.Scaffolds.RDMODataSourceInfoModel Info
        {
            get
            {
                return info;
            }
            
            private set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223972));
                this.info = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223972));
            }
        }
                
		[Foundation.ExportAttribute("isCustomRoles")]
        public bool IsCustomRoles
        {
            get
            {
                return isCustomRoles;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223981));
                this.isCustomRoles = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(223981));
            }
        }
                
		[Foundation.ExportAttribute("isDatabaseAdministrator")]
        public bool IsDatabaseAdministrator
        {
            get
            {
                return isDatabaseAdministrator;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115947));
                this.isDatabaseAdministrator = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(115947));
            }
        }
                
		[Foundation.ExportAttribute("isSystemAdministrator")]
        public bool IsSystemAdministrator
        {
            get
            {
                return isSystemAdministrator;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(116060));
                this.isSystemAdministrator = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(116060));
            }
        }
                
		[Foundation.ExportAttribute("loginType")]
        public string LoginType
        {
            get
            {
                return loginType;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224008));
                this.loginType = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224008));
            }
        }
                
		[Foundation.ExportAttribute("name")]
        public string Name
        {
            get
            {
                return name;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(7563));
                this.name = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(7563));
            }
        }
                
		[Foundation.ExportAttribute("offlineFilePath")]
        public string OfflineFilePath
        {
            get
            {
                return offlineFilePath;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224027));
                this.offlineFilePath = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224027));
            }
        }
                
		[Foundation.ExportAttribute("offlineFileSize")]
        public string OfflineFileSize
        {
            get
            {
                return offlineFileSize;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224058));
                this.offlineFileSize = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224058));
            }
        }
                
		[Foundation.ExportAttribute("offlineModeDescription")]
        public string OfflineModeDescription
        {
            get
            {
                return offlineModeDescription;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224089));
                this.offlineModeDescription = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224089));
            }
        }
                
		[Foundation.ExportAttribute("offlineModeHint")]
        public string OfflineModeHint
        {
            get
            {
                return offlineModeHint;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224134));
                this.offlineModeHint = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224134));
            }
        }
                
		[Foundation.ExportAttribute("requiresPassword")]
        public bool RequiresPassword
        {
            get
            {
                return requiresPassword;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224165));
                this.requiresPassword = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224165));
            }
        }
                
		[Foundation.ExportAttribute("security")]
        public Client.Scaffolds.CustomSecurityModel Security
        {
            get
            {
                return security;
            }
            
            private set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3834));
                this.security = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3834));
            }
        }
                
		[Foundation.ExportAttribute("sessionsStatus")]
        public string SessionsStatus
        {
            get
            {
                return sessionsStatus;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224198));
                this.sessionsStatus = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224198));
            }
        }
                
		[Foundation.ExportAttribute("subscriptionDescription")]
        public string SubscriptionDescription
        {
            get
            {
                return subscriptionDescription;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224227));
                this.subscriptionDescription = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224227));
            }
        }
                
		[Foundation.ExportAttribute("userDescription")]
        public string UserDescription
        {
            get
            {
                return userDescription;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224274));
                this.userDescription = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224274));
            }
        }
                
		[Foundation.ExportAttribute("userIsAdministrator")]
        public bool UserIsAdministrator
        {
            get
            {
                return userIsAdministrator;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224305));
                this.userIsAdministrator = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224305));
            }
        }
                
		[Foundation.ExportAttribute("userName")]
        public string UserName
        {
            get
            {
                return userName;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674));
                this.userName = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37674));
            }
        }
                
		[Foundation.ExportAttribute("usersStatus")]
        public string UsersStatus
        {
            get
            {
                return usersStatus;
            }
            
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224344));
                this.usersStatus = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(224344));
            }
        }
		}
}
