/*
 * Provides the SQL Server and Azure SQL data source: it builds connection strings for each login
 * mode, opens connections with a bounded retry on transient errors, authenticates users, and runs
 * maintenance and diagnostic SQL against the repository database. Connection strings flow from
 * ConnectionString or SqlServerConnectionString through the credential-preparation helpers, which
 * may prompt the user, and then into CreateDbConnection and OpenConnection; a non-root vault
 * defers connection building to its SQL Server parent. Instance state such as the cached
 * encryption flag, the prepared index commands and the one-time Azure identity check is kept in
 * private fields between calls, and the static OpeningSqlConnections list is shared by every
 * instance. The backup part writes BackupLog rows keyed by the instance's creation time, so
 * ExecuteDatabaseJob and ExecuteWebJob on the same instance update a single log row when both run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Daldevel.Analytics.EventInfos.DataSource;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using global::RemoteDesktopManager.Business.Shared.Models;
using Microsoft.Data.SqlClient;
using LicenseManager = Daldevel.RemoteDesktopManager.Managers.LicenseManager;
using SecurityManager = Daldevel.RemoteDesktopManager.Managers.SecurityManager;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public partial class SQLServerConnectionDataSource : DatabaseConnectionDataSource
    {
        /// <summary>
        /// SQL commands produced by PrepareIndexRebuild, in the same order as the labels it
        /// returns; IndexRebuild executes one by position, so PrepareIndexRebuild must run first or
        /// IndexRebuild returns false for every index.
        /// </summary>
        private string[] indexes;
        /// <summary>
        /// Lazily cached answer of IsBRAROVANEncryptedDatabase; null means the AppSettings row has
        /// not been read yet on this instance.
        /// </summary>
        private bool? isBRAROVANEncryptedDatabase;
        /// <summary>
        /// Backing field for LoginMode; IntegratedSecurity, UseDBLogin and the ShouldSerialize
        /// methods read or set it directly rather than through the property.
        /// </summary>
        private SqlServerLoginMode loginMode;
        /// <summary>
        /// Once true, ValidateSQLAzureAuthentication returns immediately for the rest of this
        /// instance's life, so the system_user query runs at most until one check succeeds or is
        /// skipped as not applicable.
        /// </summary>
        private bool validatedSQLAzureAuthentication = false;

        /// <summary>
        /// Shared by every instance: CreateDbConnection adds a connection just before Open and
        /// removes it after Open returns or throws, so the list holds only connections whose Open
        /// call is still in progress.
        /// </summary>
        public static readonly List<SqlConnection> OpeningSqlConnections = new List<SqlConnection>();

        /// <summary>
        /// Numbers treated as transient by CreateDbConnection; each call copies them into a new
        /// list and IsTransientError removes a number when it matches, so one number triggers at
        /// most one retry per call. Entries are compared with SqlException.Number, and with
        /// ErrorCode when Number is -1.
        /// </summary>
        private static readonly int[] TRANSIENT_ERROR_NUMBERS =
        {
            -2146232060, 64, 10053, 4060, 40197, 40501, 40613, 49918, 49919, 49920, 4221, 10928, 10929, 40544, 40549,
            40551, 40552, 40553, 1132, 40844, 40857, 40858, 40859, 40860, 40861, 40862, 40864, 40865, 40867, 40868,
            40870, 40873, 40877, 40881, 40889, 40891, 11001, 18456
        };

        /// <summary>
        /// Generates, for every user table, the text of a count query such as "select 123 as
        /// object_id, 'dbo.Foo' as Name, count(*) as [Count] from [dbo].[Foo]"; GetSchemaXml joins
        /// these rows with " union all " and injects them as placeholder {1} of DIAGNOS_SCHEMA.
        /// </summary>
        internal const string DIAGNOS_ROW_COUNT_SQL =
            @"with cteTable as (select object_id, '[' + s.Name + '].[' + t.Name + ']' as Name from sys.tables t inner join sys.schemas s on s.schema_id = t.schema_id)
select 'select ' + cast(object_id as nvarchar(10)) + ' as object_id, ''' + replace(replace(Name, '[', ''), ']', '') + ''' as Name, count(*) as [Count] from ' + Name from cteTable";

        internal const string DIAGNOS_SCHEMA =
            @"
select
    (select 
        @@servername as ServerName
        ,user_name() as UserName
        ,suser_name() as SUserName
        ,@RDMVersion as RDMVersion
        ,(SELECT
            db_name() as DatabaseName
            ,(select DatabaseVersion from DatabaseInfo) as DatabaseVersion
            ,compatibility_level  AS [Compatibility-Level]
            ,collation_name AS [Collation]
            ,create_date AS [Creation-Date]
            ,recovery_model_desc AS RecoveryModel
            ,(select MIN(create_date) AS [First-Create-Date], MAX(modify_date) AS [Last-Create-Date] FROM sys.objects WHERE is_ms_shipped = 0 for xml path(''), type, elements) as [Schema]
            ,(select MIN(CreationDate) AS [First-Create-Date], MAX(CreationDate) AS [Last-Create-Date] FROM dbo.Connections for xml path(''), type, elements) as [Connections]
          FROM sys.databases WHERE name = db_name()
          FOR XML PATH(''), TYPE, ELEMENTS) as [Database]
        ,(SELECT
            sqlserver_start_time AS [Start-Time],
            serverproperty('productversion') AS [Product-Version] ,
            serverproperty('productlevel') AS [Product-Level],
            serverproperty('edition') AS Edition,
            cast(round(committed_kb/1024.0/1024.0, 2) as decimal(20,2)) [Committed-GB],
            cast(round(committed_target_kb/1024.0/1024.0, 2) as decimal(20,2))  [Committed-Target-GB],
            @@VERSION AS [Version]
        FROM sys.dm_os_sys_info
        FOR XML PATH(''), TYPE, ELEMENTS) as SQLServer{0}
       ,(select
            (select max(version) from dbo.Connections) as 'dbo.Connections' , 
            (select max(version) from dbo.ConnectionHistory) as 'dbo.ConnectionHistory'
            ,@@DBTS as [DBTS]
         for xml path(''), type, elements) as Version
    for xml PATH('Meta'), Type)
    -- Data
    ,(select * from (
        select 1 as Tag, null Parent, ID 'Repository!1!ID', null 'Root!2', cast(null as int) 'SessionCount!3', cast(null as binary(8)) 'Version!4' from dbo.Repository
        union
        select distinct 1, null, isnull(RepositoryID, '00000000-0000-0000-0000-000000000000'), null, null, null from dbo.Connections
        union
        select 1, null, '00000000-0000-0000-0000-000000000000', null, null, null
        union
        select 1, null, '00000000-0000-0000-0000-000000910BA1', null, null, null
        union
        select 2, 1, isnull(RepositoryID, '00000000-0000-0000-0000-000000000000'), ID, null, null from dbo.Connections where ConnectionType = 92
        union
        select 3, 1, isnull(RepositoryID, '00000000-0000-0000-0000-000000000000'), null, count(*), null from dbo.Connections group by isnull(RepositoryID, '00000000-0000-0000-0000-000000000000')
        union
        select 4, 1, isnull(RepositoryID, '00000000-0000-0000-0000-000000000000'), null, null, max(version) from dbo.Connections group by isnull(RepositoryID, '00000000-0000-0000-0000-000000000000')
    ) a order by 3, 4, 5, 6 for xml explicit, type) as Repositories
    -- stats
    ,(SELECT s.name as '@Schema', a.type_desc '@Name', count(distinct object_id) '@Count'
        FROM sys.all_objects a
            INNER JOIN sys.schemas s ON s.schema_id = a.schema_id AND s.name NOT IN ('sys', 'INFORMATION_SCHEMA')
        WHERE a.type_desc NOT IN ('SERVICE_QUEUE')
        GROUP BY a.type_desc, s.name
        ORDER BY s.name, a.type_desc
        for xml PATH('ObjectType'), ROOT('Summary'), Type)
    -- tables
    ,(
        select
            s.name as 'Schema', [Table].NAME as 'Name', isnull(c.[Count], 0) as [Count]
            -- columns
            ,(select COLUMN_NAME as Name, COLUMN_DEFAULT as [Default], d.Name as DefaultName, c.IS_NULLABLE as Nullable, c.DATA_TYPE as Type, case when CHARACTER_MAXIMUM_LENGTH = 2147483647 then null else CHARACTER_MAXIMUM_LENGTH end as Length, c.COLLATION_NAME as Collation
            from INFORMATION_SCHEMA.COLUMNS c
                inner join sys.columns c2 on c2.object_id = object_id(c.TABLE_SCHEMA + '.' + c.TABLE_NAME) and c2.name = c.COLUMN_NAME
                left outer join sys.default_constraints d on d.parent_object_id = c2.object_id and d.parent_column_id = c2.column_id
                    where c.TABLE_SCHEMA = s.name and c.TABLE_NAME = [Table].NAME
                    order by 1
                    for xml PATH('Column'), ROOT('Columns'), Type
            )
            -- constraints
            ,(select name as Name,
                (select (select 1 as Tag, null Parent, c.name as [Column!1!!ELEMENT], case when ic.is_included_column = 1 then 'Yes' else null end as [Column!1!Included]
                    from sys.index_columns ic
                        inner join sys.columns c on c.column_id = ic.column_id and c.object_id = ic.object_id
                    where
                        ic.object_id = i.object_id and ic.index_id = i.index_id
                    order by ic.is_included_column asc, ic.key_ordinal
                    for xml explicit, type).query('Column')) as [Columns],
                    lower(type_desc) as Type, case is_unique when 1 then 'YES' else 'NO'  end as [Unique], case is_primary_key when 1 then 'YES' else 'NO' end as PrimaryKey, case is_unique_constraint when 1 then 'YES' else 'NO' end as [UniqueConstraint], case is_disabled when 1 then 'YES' else 'NO' end as [Disabled]
                from sys.indexes i
                where i.object_id = [Table].object_id
                order by 1
                for xml PATH('Constraint'), ROOT('Constraints'), Type
            )
            -- FK
            ,(SELECT f.name AS ForeignKey, 
                   s.Name + '.' + object_name (f.referenced_object_id) AS ReferenceTableName, 
                   (select (select
                        col_name(fc.parent_object_id, fc.parent_column_id) AS [Column], 
                        col_name(fc.referenced_object_id, fc.referenced_column_id) AS Reference
                    from sys.foreign_key_columns as fc
                    where f.object_id = fc.constraint_object_id
                    order by 1, 2
                    for xml PATH('Column'), ROOT('Columns'), Type).query('Columns/Column')) as Columns
                FROM sys.foreign_keys AS f 
                    inner join sys.objects o on o.object_id = f.referenced_object_id
                    inner join sys.schemas s on s.schema_id = o.schema_id
                where f.parent_object_id = [Table].object_id
                order by 1
                for xml PATH('ForeignKey'), ROOT('ForeignKeys'), Type
            )
        from sys.tables [Table]
            inner join sys.schemas s on [Table].schema_id = s.schema_id
            left outer join ({1}) as c on c.object_id = [Table].object_id
        where [Table].Name not in ('sysdiagrams')
        order by Name
        for xml PATH('Table'), Type
    ) as [Tables]
    
    -- functions
    ,(SELECT * FROM (
                SELECT
                    1 AS Tag,
                    NULL AS Parent,
                    NULL AS 'Functions!1!',
                    NULL AS 'Function!2!Schema!ELEMENT',
                    NULL AS 'Function!2!Name!ELEMENT',
                    NULL AS 'Function!2!Code!cdata'
                UNION ALL
                SELECT 2, 1, null, s.name, o.name, definition
                FROM sys.sql_modules AS m 
                    INNER JOIN sys.objects o ON m.object_id = o.object_id
                    INNER JOIN sys.schemas s ON o.schema_id = s.schema_id
                WHERE type_desc like '%function%'
            ) a
        ORDER BY 5
        FOR XML EXPLICIT, TYPE)

    -- procedures
    ,(SELECT * FROM (
                SELECT
                    1 AS Tag,
                    NULL AS Parent,
                    NULL AS 'Procedures!1!',
                    NULL AS 'Procedure!2!Schema!ELEMENT',
                    NULL AS 'Procedure!2!Name!ELEMENT',
                    NULL AS 'Procedure!2!Code!cdata'
                UNION ALL
                SELECT 2, 1, null, s.Name, p.name, c.definition
                FROM sys.procedures AS p
                    LEFT OUTER JOIN sys.all_sql_modules c ON p.object_id = c.object_id
                    INNER JOIN sys.objects o ON p.object_id = o.object_id
                    INNER JOIN sys.schemas s ON o.schema_id = s.schema_id
                WHERE p.name NOT IN ('sp_creatediagram', 'sp_alterdiagram', 'sp_dropdiagram', 'sp_helpdiagramdefinition', 'sp_helpdiagrams', 'sp_renamediagram', 'sp_upgraddiagrams')
            ) a
        ORDER BY 5
        FOR XML EXPLICIT, TYPE)

    -- triggers
    ,(SELECT * FROM (
                SELECT
                    1 AS Tag,
                    NULL AS Parent,
                    NULL AS 'Triggers!1!',
                    NULL AS 'Trigger!2!Schema!ELEMENT',
                    NULL AS 'Trigger!2!Name!ELEMENT',
                    NULL AS 'Trigger!2!Code!cdata'
                UNION ALL
                SELECT 2, 1, null, s.name, t.name, c.definition
                FROM sys.triggers AS t
                    LEFT OUTER JOIN sys.all_sql_modules c ON t.object_id = c.object_id
                    INNER JOIN sys.objects o ON t.object_id = o.object_id
                    INNER JOIN sys.schemas s ON o.schema_id = s.schema_id
            ) a
        ORDER BY 5
        FOR XML EXPLICIT, TYPE)

    -- views
    ,(SELECT * FROM (
                SELECT
                    1 AS Tag,
                    NULL AS Parent,
                    NULL AS 'Views!1!',
                    NULL AS 'View!2!Schema!ELEMENT',
                    NULL AS 'View!2!Name!ELEMENT',
                    NULL AS 'View!2!Code!cdata'
                UNION ALL
                SELECT 2, 1, null, s.name, v.name, c.definition
                FROM sys.views AS v
                    LEFT OUTER JOIN sys.all_sql_modules c ON v.object_id = c.object_id
                    INNER JOIN sys.schemas s ON v.schema_id = s.schema_id
            ) a
        ORDER BY 5
        FOR XML EXPLICIT, TYPE)
FOR XML PATH('Schema'), TYPE";


        /// <summary>
        /// Fragment inserted as {0} right after the SQLServer element; it starts with a comma so it
        /// continues the Meta select list, and it is left out for Azure because OSSchemaInformation
        /// returns null there.
        /// </summary>
        internal const string DIAGNOS_SCHEMA_OS_MEMORY =
@"
        ,(SELECT
           cast(round(total_physical_memory_kb/1024.0/1024.0, 2) as decimal (20,2)) [Memory-Total-GB],
           cast(round(available_physical_memory_kb/1024.0/1024.0, 2) as decimal (20,2)) [Memeory-Available-GB]
        FROM sys.dm_os_sys_memory
        FOR XML PATH(''), TYPE, ELEMENTS) as OS";

        /// <summary>
        /// Template used by DropConstraint with {0} as the dbo table and {1} as the column; it
        /// looks up a foreign key constraint covering that column and drops it through dynamic SQL,
        /// doing nothing when none is found. If several match, the variable assignment keeps only
        /// one name.
        /// </summary>
        internal const string DROP_CONSTRAINT_BY_FIELD_NAME =
@"DECLARE @ConstraintName sysname;
SELECT 
    @ConstraintName = KCU.CONSTRAINT_NAME
FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS AS RC 
    INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KCU ON KCU.CONSTRAINT_CATALOG = RC.CONSTRAINT_CATALOG AND KCU.CONSTRAINT_SCHEMA = RC.CONSTRAINT_SCHEMA  AND KCU.CONSTRAINT_NAME = RC.CONSTRAINT_NAME
WHERE
    KCU.TABLE_NAME = '{0}' AND
    KCU.COLUMN_NAME = '{1}' AND
    KCU.CONSTRAINT_SCHEMA = 'dbo';
IF @ConstraintName IS NOT NULL EXEC('alter table dbo.{0} drop constraint ' + @ConstraintName)";


        /// <summary>
        /// Set once when the instance is created and used as StartDate for backup log rows and as
        /// the base of their end dates (start plus elapsed time), which is how the database and web
        /// backup steps of one instance find the same BackupLog row.
        /// </summary>
        private DateTime roundedDownDateTime = DateTime.UtcNow;

        /// <summary>
        /// Defaults here match the DefaultValue attributes (Timeout 5 seconds, LoginMode Password,
        /// TrustServerCertificateMode Default), so a new instance serializes without those
        /// properties; CommandTimeout is 60 seconds.
        /// </summary>
        public SQLServerConnectionDataSource()
        {
            Timeout = 5; //5s
            CommandTimeout = 60; //60s
            SafeForceConnectionString = string.Empty;
            RememberCredentialsVisible = true;
            LoginMode = SqlServerLoginMode.Password;
            TrustServerCertificateMode = DefaultBoolean.Default;
        }

        /// <summary>
        /// Passing true marks the source as Azure SQL; passing false leaves SqlServerDataSourceType
        /// at its default because the SqlAzure setter ignores false.
        /// </summary>
        public SQLServerConnectionDataSource(bool sqlAzure) : this()
        {
            SqlAzure = sqlAzure;
        }

        public override bool AllowDataSourceSettingsHistory
        {
            get
            {
                return true;
            }
        }

        public override bool AttachmentHistorySupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Held only in memory (XmlIgnore) and carried across by Assign; it is not persisted with
        /// the data source.
        /// </summary>
        [XmlIgnore]
        public SecureString AuthenticationPassword { get; set; }

        /// <summary>
        /// Resolves the connection string by precedence: a SQL Server parent data source for
        /// non-root vaults, then a non-empty ForceConnectionString, then a string built for the
        /// current LoginMode; any mode not handled falls back to a string with empty credentials.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                if (VaultMode != VaultMode.Root)
                {
                    // The parent is used only when it is a SQLServerConnectionDataSource;
                    // otherwise this instance builds its own string from its own settings.
                    var parentDataSource = VaultModeParentDataSource as SQLServerConnectionDataSource;
                    if (parentDataSource != null)
                    {
                        return parentDataSource.ConnectionString;
                    }
                }

                // A forced string replaces every login mode, including the credential preparation
                // steps below, so no prompt appears when it is set.
                if (!string.IsNullOrEmpty(ForceConnectionString))
                {
                    return ForceConnectionString;
                }

                switch (LoginMode)
                {
                    case SqlServerLoginMode.AzureActiveDirectoryPassword:
                        {
                            // PrepareCredentials may show the login dialog and throws
                            // UserCancelConnectionException if the user cancels, so reading
                            // ConnectionString can raise UI and exceptions in this mode.
                            PrepareCredentials();

                            return BuildAzureADPasswordConnectionString();
                        }

                    case SqlServerLoginMode.AzureActiveDirectoryIntegrated:
                        return BuildAzureADIntegratedConnectionString();
                    case SqlServerLoginMode.AzureActiveDirectoryInteractive:
                        {
                            // Fills ConnectionUserName from the session, the prompt or the
                            // expanded User before the builder reads it.
                            PrepareAzureActiveDirectoryInteractiveUsername();

                            return BuildAzureADInteractiveConnectionString();
                        }

                    case SqlServerLoginMode.Password:
                        {
                            // PrepareCredentials must run first so ConnectionUserName and
                            // ConnectionPassword are filled before they are read below.
                            PrepareCredentials();

                            return BuildConnectionString(ConnectionUserName, string.Empty,
                                ConnectionPassword.FromSecureString());
                        }

                    case SqlServerLoginMode.DBLogin:
                        // Uses the DB login credentials from the base class, with variables
                        // expanded in the user name, rather than the prompted connection
                        // credentials.
                        return BuildConnectionString(DBLoginUserName.ExpandVariables(), string.Empty, this.DBLoginPassword);

                    case SqlServerLoginMode.IntegratedSecurity:
                        return BuildIntegratedSecurityConnectionString();
                }

                return BuildConnectionString(string.Empty, string.Empty, string.Empty);
            }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get
            {
                return DataSourceCategory.Simple;
            }
        }

        public override DataSourceType DataSourceType
        {
            get
            {
                return DataSourceType.SQLServer;
            }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get
            {
                return DataSourceUsage.Unlimited;
            }
        }

        /// <summary>
        /// Dashboard icon follows SqlAzure: the Azure image for Azure SQL, the SQL Server image
        /// otherwise, in the base color palette.
        /// </summary>
        public override Daldevel.Drawing.Image DashboardImageLarge
        {
            get
            {
                if (SqlAzure)
                {
                    return ImageResources.GetSvgLargeImage(SvgNames.Azure, ImagePaletteType.BaseColor);
                }

                return ImageResources.GetSvgLargeImage(SvgNames.SQLServer, ImagePaletteType.BaseColor);
            }
        }

        public override string DefaultPrivateVaultSecurityProvider
        {
            get
            {
                return SharedPasswordSecurityProvider.ProviderName;
            }
        }

        public override VaultSyncMode DefaultVaultSyncMode
        {
            get
            {
                return VaultSyncMode.Connection;
            }
        }

        /// <summary>
        /// Picks the user part of the description in order: the localized mode name for integrated
        /// security or Azure AD integrated, then ConnectionUserName if set, then the expanded
        /// stored User; it is combined with the base description and the expanded database name.
        /// </summary>
        public override string Description
        {
            get
            {
                string userDescription;
                if (LoginMode == SqlServerLoginMode.IntegratedSecurity)
                {
                    userDescription = LocalizationManager.GetEnumText(SqlServerLoginMode.IntegratedSecurity);
                }
                else if (LoginMode == SqlServerLoginMode.AzureActiveDirectoryIntegrated)
                {
                    userDescription = LocalizationManager.GetEnumText(SqlServerLoginMode.AzureActiveDirectoryIntegrated);
                }
                else if (!string.IsNullOrEmpty(ConnectionUserName))
                {
                    userDescription = ConnectionUserName;
                }
                else
                {
                    userDescription = VariableManager.ExpandVariables(User);
                }

                return string.Format(MsgResources.SQLServerConnectionDataSourceDescriptionFormat, base.Description, ResolvedDatabase, userDescription);
            }
        }

        public string Domain { get; set; }

        /// <summary>
        /// Plain-text view of SafeForceConnectionString, excluded from XML; reading decrypts and
        /// writing encrypts with Key(), and null or empty maps to an empty stored value.
        /// </summary>
        [XmlIgnore]
        public string ForceConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(SafeForceConnectionString))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeForceConnectionString, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeForceConnectionString = string.Empty;
                    return;
                }

                SafeForceConnectionString = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        /// <summary>
        /// Reports true only for the IntegratedSecurity login mode; setting false is ignored, so it
        /// can switch the mode on but never switches it off.
        /// </summary>
        public bool IntegratedSecurity
        {
            get
            {
                return (this.loginMode == SqlServerLoginMode.IntegratedSecurity) ? true : false;
            }
            set
            {
                if (!value)
                {
                    return;
                }

                this.loginMode = SqlServerLoginMode.IntegratedSecurity;
            }
        }

        /// <summary>
        /// Same Azure or SQL Server choice as DashboardImageLarge, using the light-mode icon
        /// palette.
        /// </summary>
        public override Daldevel.Drawing.Image ImageLarge
        {
            get
            {
                if (SqlAzure)
                {
                    return ImageResources.GetSvgLargeImage(SvgNames.Azure, ImagePaletteType.LightModeIconColor);
                }

                return ImageResources.GetSvgLargeImage(SvgNames.SQLServer, ImagePaletteType.LightModeIconColor);
            }
        }

        public override Daldevel.Drawing.Image ImageSmall
        {
            get
            {
                if (SqlAzure)
                {
                    return ImageResources.GetSvgSmallImage(SvgNames.Azure, ImagePaletteType.LightModeIconColor);
                }

                return ImageResources.GetSvgSmallImage(SvgNames.SQLServer, ImagePaletteType.LightModeIconColor);
            }
        }

        /// <summary>
        /// Interactive Azure AD and integrated security have no stored password to validate, so
        /// readiness comes from ReadyToQueryDatabase; other modes need HasValidatedCredentials.
        /// </summary>
        public override bool IsAccessRequestReady
        {
            get
            {
                if ((LoginMode == SqlServerLoginMode.AzureActiveDirectoryInteractive) || (LoginMode == SqlServerLoginMode.IntegratedSecurity))
                {
                    return ReadyToQueryDatabase;
                }

                return HasValidatedCredentials;
            }
        }

        public override bool IsAdvancedDataSource
        {
            get
            {
                return true;
            }
        }

        public override bool IsConfigureVersionManagementPromptSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsDatabaseUpgradeSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsDefaultVaultSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsDisableSqlUserManagementSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsDuplicateFolderRemovalSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsForceUserSpecificSettingsMigrationSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsGlobalVaultRootSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsIndexRebuildSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsOriginalRepositoryIDSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsPrivateVaultMigrationSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsRootTemplatesSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSyncVaultsSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSystemSettingsPermissionsSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Depends on the logged-in state, unlike the constant feature flags around it.
        /// </summary>
        public override bool IsUserVaultRestrictionSupported
        {
            get
            {
                return IsLogged;
            }
        }

        [DefaultValue(SqlServerLoginMode.Password)]
        public SqlServerLoginMode LoginMode
        {
            get
            {
                return this.loginMode;
            }
            set
            {
                this.loginMode = value;
            }
        }

        public override bool MasterPasswordEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Plain-text view of SafePassword, excluded from XML; reading decrypts and writing
        /// encrypts with Key(), with empty input stored as an empty string.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        public override PrivateVaultConnectionType PrivateVaultConnectionTypeDefaultValue
        {
            get
            {
                return PrivateVaultConnectionType.Credentials;
            }
        }

        public override int RecommendedVaultSize
        {
            get
            {
                return 5000;
            }
        }

        /// <summary>
        /// Any value other than 0 makes CreateDbConnection return a plain SqlConnection without the
        /// retry loop, as does the matching user option.
        /// </summary>
        internal static int DisableResilientDatabaseConnectionHandling { get; set; }

        /// <summary>
        /// UI-only flag excluded from serialization; the constructor sets it to true.
        /// </summary>
        [XmlIgnore]
        public bool RememberCredentialsVisible { get; set; }

        /// <summary>
        /// Expands variables in Database on every read, so the value can change if variable values
        /// change.
        /// </summary>
        public string ResolvedDatabase
        {
            get
            {
                return VariableManager.ExpandVariables(Database);
            }
        }

        /// <summary>
        /// Expands variables in Server on every read; PingOnline and the builder-based connection
        /// strings use this form.
        /// </summary>
        public string ResolvedServer
        {
            get
            {
                return VariableManager.ExpandVariables(this.Server);
            }
        }

        /// <summary>
        /// Encrypted form of ForceConnectionString that is serialized; the empty-string default
        /// keeps it out of the XML when unset.
        /// </summary>
        [DefaultValue("")]
        public string SafeForceConnectionString { get; set; }

        /// <summary>
        /// Encrypted form of Password that is serialized; ShouldSerializeSafePassword limits when
        /// it is written.
        /// </summary>
        public string SafePassword { get; set; }

        /// <summary>
        /// Extra XML text that GetSchemaXml inserts right after the opening Schema tag of the
        /// diagnostic result.
        /// </summary>
        public string SchemaInfo { get; set; }

        public string Server { get; set; }

        public override ServerType ServerType
        {
            get
            {
                return ServerType.Microsoft;
            }
        }

        /// <summary>
        /// True only when SqlServerDataSourceType is SqlAzure; setting true switches the type,
        /// while setting false leaves the current type in place, so an Azure source stays Azure
        /// after SqlAzure = false.
        /// </summary>
        [DefaultValue(false)]
        public bool SqlAzure
        {
            get
            {
                return (SqlServerDataSourceType == SqlServerDataSourceType.SqlAzure);
            }
            set
            {
                SqlServerDataSourceType = value ? SqlServerDataSourceType.SqlAzure : SqlServerDataSourceType;
            }
        }

        /// <summary>
        /// Builds a connection string directly from the stored settings with
        /// SqlConnectionStringBuilder, without prompting or consulting a parent or forced string;
        /// TestConnection uses it when no string is passed in.
        /// </summary>
        public string SqlServerConnectionString
        {
            get
            {
                var connectionStringBuilder = new SqlConnectionStringBuilder();
                connectionStringBuilder.DataSource = this.ResolvedServer.NullToEmpty();
                connectionStringBuilder.InitialCatalog = this.ResolvedDatabase.NullToEmpty();
                connectionStringBuilder.ConnectTimeout = Timeout;

                switch (LoginMode)
                {
                    case SqlServerLoginMode.Password:
                        connectionStringBuilder.UserID = VariableManager.ExpandVariables(User).NullToEmpty();
                        connectionStringBuilder.Password = Password.NullToEmpty();
                        break;

                    // Integrated security here also fills UserID with the domain-qualified user
                    // and the stored Password through
                    // PrepareIntegratedSecuritySqlServerConnectionString.
                    case SqlServerLoginMode.IntegratedSecurity:
                        connectionStringBuilder.IntegratedSecurity = true;
                        PrepareIntegratedSecuritySqlServerConnectionString(connectionStringBuilder);
                        break;

                    case SqlServerLoginMode.DBLogin:
                        connectionStringBuilder.UserID = this.DBLoginUserName.ExpandVariables().NullToEmpty();
                        connectionStringBuilder.Password = this.DBLoginPassword.NullToEmpty();
                        break;

                    case SqlServerLoginMode.AzureActiveDirectoryIntegrated:
                        connectionStringBuilder.Authentication = SqlAuthenticationMethod.ActiveDirectoryIntegrated;
                        break;

                    case SqlServerLoginMode.AzureActiveDirectoryInteractive:
                        PrepareAzureADInteractiveSQLServerConnectionString(connectionStringBuilder);
                        break;

                    case SqlServerLoginMode.AzureActiveDirectoryPassword:
                        connectionStringBuilder.UserID = VariableManager.ExpandVariables(User).NullToEmpty();
                        connectionStringBuilder.Password = this.Password.NullToEmpty();
                        connectionStringBuilder.Authentication = SqlAuthenticationMethod.ActiveDirectoryPassword;
                        break;
                }

                // Azure servers are rewritten to the tcp form with port 1433, for example "srv"
                // becomes "tcp:srv,1433".
                if (SqlAzure)
                {
                    connectionStringBuilder.DataSource = FixConnectionStringDataSource(connectionStringBuilder.DataSource).NullToEmpty();
                }

                var connectionString = connectionStringBuilder.ToString();

                // Advanced settings and the TrustServerCertificate rule are added last, on the
                // already-built string.
                return InjectAdvancedSettings(connectionString);
            }
        }

        [DefaultValue(SqlServerDataSourceType.Default)]
        public SqlServerDataSourceType SqlServerDataSourceType { get; set; }

        /// <summary>
        /// SQL Server spelling of the null-coalescing function used by shared query builders in the
        /// base class.
        /// </summary>
        internal override string SQLIsNullSyntax
        {
            get { return "ISNULL"; }
        }

        /// <summary>
        /// Null for Azure, where the OS memory view is not queried; string.Format in GetSchemaXml
        /// formats null as an empty string, so the OS element is simply dropped.
        /// </summary>
        protected string OSSchemaInformation
        {
            get
            {
                if (SqlAzure)
                {
                    return null;
                }
                return DIAGNOS_SCHEMA_OS_MEMORY;
            }
        }

        public override string SQLTablePrefix
        {
            get
            {
                return "dbo.";
            }
        }

        public override bool SupportAdministrationSecurityDashboard
        {
            get
            {
                return true;
            }
        }

        protected override bool SupportAttachmentCount
        {
            get
            {
                return true;
            }
        }

        public override bool SupportDataSourceInfoHtml
        {
            get
            {
                return true;
            }
        }

        public override bool SupportDatabaseDiagnostic
        {
            get
            {
                return true;
            }
        }

        public override bool SupportDataSourceMigration
        {
            get
            {
                return true;
            }
        }

        public override bool SupportDynamicRootCreation
        {
            get
            {
                return false;
            }
        }

        protected override bool SupportHandbookCount
        {
            get
            {
                return true;
            }
        }

        public override bool SupportIntelligentCaching
        {
            get
            {
                return true;
            }
        }

        public override bool SupportLastUsageLogs
        {
            get
            {
                return true;
            }
        }

        public override bool SupportOfflineDocumentation
        {
            get
            {
                return true;
            }
        }

        public override bool SupportMultiVaultSearch
        {
            get
            {
                return true;
            }
        }

        public override bool SupportPackDataSource
        {
            get
            {
                return true;
            }
        }

        public override bool SupportPingOnline
        {
            get
            {
                return true;
            }
        }

        public override bool SupportPingOnlineVPN
        {
            get
            {
                return true;
            }
        }

        public override bool SupportReportAnIssue
        {
            get
            {
                return true;
            }
        }

        public override bool SupportResetConnectionHistorySQL
        {
            get
            {
                return true;
            }
        }

        public override SupportRoamingSetting SupportRoamingSettings
        {
            get
            {
                return SupportRoamingSetting.AllSettings;
            }
        }

        public override bool SupportsDocumentTemplatesStoredInDatabase
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsForceCheckoutComment
        {
            get
            {
                return true;
            }
        }

        public override bool SupportTimeBasedAccess
        {
            get
            {
                return true;
            }
        }

        protected override bool SupportTodoOpenCount
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Time-based access for users is offered only once credentials have been validated.
        /// </summary>
        public override bool SupportUserTimeBasedAccess
        {
            get
            {
                return HasValidatedCredentials;
            }
        }

        public override bool SupportVaultContentTypeInRepositorySettings
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Icon name follows SqlAzure, the same choice as the image properties.
        /// </summary>
        public override string SvgName
        {
            get
            {
                if (SqlAzure)
                {
                    return SvgNames.Azure;
                }

                return SvgNames.SQLServer;
            }
        }

        /// <summary>
        /// Connect timeout in seconds copied into every builder; CreateDbConnection lowers it for
        /// retries.
        /// </summary>
        [DefaultValue(5)]
        public int Timeout { get; set; }

        /// <summary>
        /// Default lets InjectAdvancedSettings decide: non-Azure strings get
        /// TrustServerCertificate=true unless this is False, while Azure strings get the key only
        /// when this is set explicitly.
        /// </summary>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean TrustServerCertificateMode { get; set; }

        public override string TypeName
        {
            get
            {
                if (SqlAzure)
                {
                    return BusinessResources.DataSourceType_SQLAzure;
                }

                return BusinessResources.DataSourceType_SQLServer;
            }
        }

        /// <summary>
        /// True only in DBLogin mode; setting false is ignored, so it can select DBLogin but not
        /// leave it.
        /// </summary>
        public override bool UseDBLogin
        {
            get
            {
                return (this.loginMode == SqlServerLoginMode.DBLogin) ? true : false;
            }
            set
            {
                if (!value)
                {
                    return;
                }

                this.loginMode = SqlServerLoginMode.DBLogin;
            }
        }

        public string User { get; set; }

        /// <summary>
        /// Opens its own connection, returns the server's "Databases" schema collection and
        /// disposes the connection on return.
        /// </summary>
        public static DataTable GetDatabases(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return connection.GetSchema("Databases");
            }
        }

        /// <summary>
        /// Returns null when a connection opens and a one-row read of dbo.Connections succeeds, and
        /// otherwise returns the exception instead of throwing, so the result doubles as the error;
        /// at basic debug level the string is shown with the password masked.
        /// </summary>
        public static Exception TestDatabaseConnection(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Basic))
                    {
                        var builder = new SqlConnectionStringBuilder(connectionString);
                        if (!string.IsNullOrEmpty(builder.Password))
                        {
                            builder.Password = "*******";
                        }

                        UIService.ShowMessage(string.Format(MsgResources.UsingConnectionStringX, builder));
                    }

                    connection.Open();
                    new SqlCommand("select top 1 * from dbo.Connections", connection).ExecuteReader();
                    return null;
                }
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Usage event data; the repository count is reported as 0 when internet access or usage
        /// sharing is disabled.
        /// </summary>
        public override DataSourceEventInfo GetEventInfo(int numberOfConnections)
        {
            // Reads RepositoryManager only when both conditions allow it.
            var repositoryCount = (!SystemManager.AllowInternetAccess || !OptionManager.Options.ShareUsageData)
                ? 0
                : RepositoryManager.Repositories.Length;

            var userType = Context.IsAdministrator
                ? "Administrator"
                : Context.IsVaultOwner ? "Vault owner" : "Regular user";

            return new DataSourceEventInfo(this.DataSourceType.ToString(), IDString, numberOfConnections,
                new SQLServerEventInfo(LoginMode.ToString(), SqlAzure, repositoryCount), userType);
        }

        /// <summary>
        /// Applies the options chosen when a database is created: does nothing for a null engine or
        /// settings, uses the initial root entry or a new one, blocks the root entry when locked
        /// down by default, then updates and saves the data source settings read from that same
        /// connection string.
        /// </summary>
        public void ApplyCreateDatabaseSettings(ConnectionEngine engine, CreateDatabaseSettings settings,
            string connectionString)
        {
            if (engine == null)
            {
                return;
            }

            if (settings == null)
            {
                return;
            }

            var rootConnection = this.GetInitialConnectionRoot(engine, connectionString);
            if (rootConnection == null)
            {
                rootConnection = Connection.CreateRoot();
            }

            var defaultSecurity = rootConnection;
            // Locking down saves the root entry right away with a Blocked role override; otherwise
            // the root is not saved here.
            if (settings.IsLockedDownByDefault)
            {
                defaultSecurity.Security.RoleOverride = SecurityRoleOverride.Blocked;
                SaveConnection(defaultSecurity, engine);
            }

            var settingsEntity = this.GetDataSourceSettings(connectionString);
            // AllowSubConnection is only ever forced to False here; when the setting allows it,
            // the stored value is left as read.
            if (!settings.AllowSubConnection)
            {
                settingsEntity.AllowSubConnection = DefaultBoolean.False;
            }

            settingsEntity.AllowVirtualGroups = settings.AllowVirtualGroups;
            settingsEntity.AllowLocalPasswordTemplates = settings.AllowLocalPasswordTemplates;
            settingsEntity.AllowLocalTemplates = settings.AllowLocalTemplates;
            settingsEntity.IsLockedDownByDefault = settings.IsLockedDownByDefault;
            // The pwned-password check is only switched on to Read here, never turned off.
            if (settings.EnablePwnedCheckByDefault)
            {
                settingsEntity.PasswordPwnedUsage = PasswordPwnedUsage.Read;
            }

            this.SaveDataSourceSettings(settingsEntity, connectionString);
        }

        /// <summary>
        /// Copies this instance's settings into the given data source, not the other way round; the
        /// target must be a SQLServerConnectionDataSource for the SQL-specific fields, otherwise
        /// only the base fields are copied.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var sqlServerData = dataSource as SQLServerConnectionDataSource;
            if (sqlServerData == null)
            {
                return;
            }

            sqlServerData.Database = Database;
            sqlServerData.Domain = Domain;
            sqlServerData.LoginMode = LoginMode;
            sqlServerData.SafePassword = SafePassword;
            sqlServerData.Server = Server;
            sqlServerData.User = User;
            sqlServerData.AlwaysAskForPassword = AlwaysAskForPassword;
            sqlServerData.SqlServerDataSourceType = SqlServerDataSourceType;
            sqlServerData.AuthenticationPassword = AuthenticationPassword;
            sqlServerData.ConnectionPassword = ConnectionPassword;
            sqlServerData.ConnectionUserName = ConnectionUserName;
            sqlServerData.Timeout = Timeout;
            sqlServerData.CommandTimeout = CommandTimeout;
            sqlServerData.UserNameEditable = UserNameEditable;
            sqlServerData.AdvancedParameters = AdvancedParameters;
            sqlServerData.PingOnlineMethod = PingOnlineMethod;
            sqlServerData.TrustServerCertificateMode = TrustServerCertificateMode;
        }

        /// <summary>
        /// DBLogin with supported security checks the typed credentials against the user table and
        /// then two-factor; other modes only run two-factor. A valid login may then force a
        /// password change, always records the offline hash and user name, and refreshes licensing
        /// only on success.
        /// </summary>
        public override bool Authenticate()
        {
            var sqlCrendentialsAreValid = true;

            UserEntity loggedUser;

            if (LoginMode == SqlServerLoginMode.DBLogin && Security.IsSupported)
            {
                // May prompt; fills ConnectionUserName and ConnectionPassword before the user is
                // looked up.
                PrepareCustomCredentials();
 
                var securityDataSource = (SQLServerSecuritySubDataSource)Security;

                loggedUser = Security.GetUser(false);
                Context.User.LoadCustomSecurityFromUser(securityDataSource, loggedUser);

                // Two-factor validation runs only when the password check passes, because of the
                // short-circuit.
                sqlCrendentialsAreValid = AuthenticateCustom(ConnectionUserName, ConnectionPassword) && ValidateTwoFactor(false);
                // When the stored hash format differs from the format chosen by
                // DatabaseVersionInit, the now-verified password is saved again in the current
                // format inside a transaction; failures are logged and rolled back without failing
                // the login.
                if (sqlCrendentialsAreValid && loggedUser != null && loggedUser.UserAccount.PasswordFormat != securityDataSource.DefaultUserEntityPasswordFormat)
                {
                    // Upgrade the password format if required
                    using (var connection = CreateDbConnection())
                    {
                        IDbTransaction dbTransaction = null;
                        try
                        {
                            OpenConnection(connection);
                            dbTransaction = connection.BeginTransaction();
                            securityDataSource.SavePassword(loggedUser, ConnectionPassword.FromSecureString(), dbTransaction);
                            dbTransaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex, false, true);
                            if (dbTransaction != null)
                            {
                                Rollback(dbTransaction);
                            }
                        }
                    }
                }
            }
            else
            {
                sqlCrendentialsAreValid = this.ValidateTwoFactor(false);
                loggedUser = this.Security.GetUser(false);
            }

            //Change password if expired
            if (sqlCrendentialsAreValid && loggedUser != null)
            {
                // A missing or minimum change date falls back to the account creation date so the
                // expiry test below has a real date.
                if (loggedUser.UserAccount.LastPasswordChangedDate == null ||
                    loggedUser.UserAccount.LastPasswordChangedDate == DateTime.MinValue)
                {
                    loggedUser.UserAccount.LastPasswordChangedDate = loggedUser.UserAccount.CreationDate;
                }

                var ds = Context.DataSourceSettings;
                // Example: with PasswordExpirationTime 90 and a builtin user whose password last
                // changed 100 days ago, the date is older than now minus 90 days and
                // ChangePassword runs; a flagged "must change" account always triggers it.
                if (loggedUser.UserAccount.UserMustChangePasswordAtNextLogon == true ||
                    (loggedUser.UserSecurity.ServerUserType == ServerUserType.Builtin &&
                     ds.PasswordExpirationTime > 0 &&
                     loggedUser.UserAccount.LastPasswordChangedDate <
                     DateTime.UtcNow.AddDays(-(ds.PasswordExpirationTime))))
                {
                    ChangePassword(loggedUser);
                }
            }

            // Set before the validity check, so the offline hash reflects the last attempted
            // password even when authentication fails.
            OfflineEngine.OfflineHash = Managers.EncryptionManager.CreateHash(ConnectionPassword.FromSecureString());
            OfflineEngine.OfflineUserName = ConnectionUserName;

            if (!sqlCrendentialsAreValid)
            {
                return false;
            }

            // License registration is only refreshed for a successful login; a user without a
            // serial leaves Serial null.
            RegistrationManager.LicenseDatasourceID = ID;
            RegistrationManager.Serial = LicenseManager.GetUserSerial(loggedUser)?.Serial;
            RegistrationManager.CheckRegistration();

            return true;
        }

        /// <summary>
        /// Returns false for an unknown user or when Security is not the SQL Server security
        /// provider; otherwise delegates the password comparison to SQLServerSecuritySubDataSource.
        /// </summary>
        public bool AuthenticateCustom(string username, SecureString password)
        {
            var user = Security.GetUserLoginData(username);
            if (user == null)
            {
                return false;
            }

            if (!(Security is SQLServerSecuritySubDataSource))
            {
                return false;
            }

            return SQLServerSecuritySubDataSource.ValidateUserPassword(user, password);
        }

        /// <summary>
        /// Moves or clears tables in the wrong schema before the schema upgrade scripts run.
        /// </summary>
        public override void BeforeUpgrade(bool silent)
        {
            this.FixTablesInWrongSchema();
        }

        /// <summary>
        /// Clears the base credentials and then the stored password, user and domain of this
        /// source.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();

            this.Password = string.Empty;
            User = string.Empty;
            Domain = string.Empty;
        }

        /// <summary>
        /// Non-root vaults hand the request to a database parent so all vaults share the parent's
        /// connection settings; otherwise the base class builds it.
        /// </summary>
        public override IDbConnection CreateDbConnection(bool master, int? connectTimeout = null)
        {
            if (this.VaultMode != VaultMode.Root)
            {
                var parentDataSource = this.VaultModeParentDataSource as DatabaseConnectionDataSource;
                if (parentDataSource != null)
                {
                    return parentDataSource.CreateDbConnection(master, connectTimeout);
                }
            }

            return base.CreateDbConnection(master, connectTimeout);
        }

        /// <summary>
        /// Opens the connection before returning it, through the retrying overload.
        /// </summary>
        public override IDbConnection CreateDbConnection(string connectionString)
        {
            return CreateDbConnection(connectionString, true);
        }

        /// <summary>
        /// Creates, and optionally opens, a connection with up to three attempts: transient
        /// failures clear every pool and retry after a pause, while any other failure is checked
        /// for a user cancel and rethrown. Returns null only when all three attempts hit transient
        /// errors.
        /// </summary>
        public IDbConnection CreateDbConnection(string connectionString, bool openConnection)
        {
            if (this.VaultMode != VaultMode.Root)
            {
                var parentDataSource = this.VaultModeParentDataSource as SQLServerConnectionDataSource;
                if (parentDataSource != null)
                {
                    return parentDataSource.CreateDbConnection(connectionString, openConnection);
                }
            }

            // Either the user option or the static switch bypasses the retry logic and returns an
            // unopened connection even when openConnection is true.
            if (OptionManager.Options.DisableResilientDatabaseConnectionHandling)
            {
                return new SqlConnection(connectionString);
            }
            if (DisableResilientDatabaseConnectionHandling != 0)
            {
                return new SqlConnection(connectionString);
            }


            // IncludeFailoverPartner carries the failover partner from the original string into
            // the builder; the driver-level reconnect is set to 2 retries 10 seconds apart.
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            connectionStringBuilder.IncludeFailoverPartner(connectionString);
            connectionStringBuilder.ConnectRetryCount = 2;
            connectionStringBuilder.ConnectRetryInterval = 10;

            List<int> transientErrors = null;
            double sleepInSeconds = 2.5;

            // Example: attempt 1 runs at once; attempt 2 sleeps 2500 ms and then sets the delay to
            // 1 second; attempt 3 sleeps 1000 ms.
            for (int i = 1; i <= 3; i++)
            {
                SqlConnection sqlConnection = null;
                try
                {
                    if (i > 1)
                    {
                        ProfileManager.LogDebug($"Transient error encountered {i} of 3 (Sleep: {1000d * sleepInSeconds}ms)");
                        System.Threading.Thread.Sleep(Convert.ToInt32(1000d * sleepInSeconds));
                        sleepInSeconds = sleepInSeconds / 2.5;

                        if (i == 2)
                        {
                            // Only the second attempt shortens the timeout: 30 becomes 10, while 5
                            // becomes 1 and is raised back to the 10-second retry interval, so the
                            // third attempt reuses this value.
                            connectionStringBuilder.ConnectTimeout /= 3;
                            if (connectionStringBuilder.ConnectTimeout < connectionStringBuilder.ConnectRetryInterval)
                            {
                                connectionStringBuilder.ConnectTimeout = connectionStringBuilder.ConnectRetryInterval;
                            }
                        }
                    }

                    sqlConnection = new SqlConnection(connectionStringBuilder.ToString());
                    if (openConnection)
                    {
                        // Registered only for the duration of Open; removal is attempted again in
                        // the catch block if Open throws.
                        OpeningSqlConnections.Add(sqlConnection);
                        sqlConnection.Open();
                        try
                        {
                            OpeningSqlConnections.Remove(sqlConnection);
                        }
                        catch
                        {

                        }
                        // Marks the source ready and runs the one-time Azure AD identity check,
                        // which can throw ActiveDirectoryMismatchConnectionException.
                        IsReady = true;
                        ValidateSQLAzureAuthentication(sqlConnection, connectionStringBuilder.UserID);
                    }

                    return sqlConnection;
                }
                catch (Exception ex)
                {
                    // Removing a connection that is not in the list, or null, does nothing, so
                    // this is harmless when the failure came before Add.
                    OpeningSqlConnections.Remove(sqlConnection);
                    if (transientErrors == null)
                    {
                        transientErrors = TRANSIENT_ERROR_NUMBERS.ToList();
                    }
                    // Pools are cleared so the next attempt does not reuse a broken pooled
                    // connection.
                    if (IsTransientError(transientErrors, ex))
                    {
                        SqlConnection.ClearAllPools();
                    }
                    else
                    {
                        // Throws UserCancelConnectionException when the message shows the user
                        // cancelled Azure AD sign-in; otherwise the original exception is
                        // rethrown.
                        IsAuthenticationCancelException(ex);
                        throw;
                    }
                }
            }

            // Reached only after three transient failures in a row.
            return null;
        }

        /// <summary>
        /// Picks the default password hash format from the schema version: 305 gives Unhashed, 306
        /// to 873 give HashedWithUserNamePostfix, and 874 or higher gives Hashed; Authenticate
        /// rewrites passwords stored in any other format.
        /// </summary>
        public override void DatabaseVersionInit(int dbVersion)
        {
            var defaultUserEntityPasswordFormat = UserEntityPasswordFormat.Unhashed;
            if (dbVersion >= 306)
            {
                defaultUserEntityPasswordFormat = UserEntityPasswordFormat.HashedWithUserNamePostfix;
            }
            if (dbVersion >= 874)
            {
                defaultUserEntityPasswordFormat = UserEntityPasswordFormat.Hashed;
            }
            ((SQLServerSecuritySubDataSource)this.Security).DefaultUserEntityPasswordFormat =
                defaultUserEntityPasswordFormat;
        }

        /// <summary>
        /// Drops the saved password and makes every connection prompt for one.
        /// </summary>
        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();

            this.SafePassword = string.Empty;
            AlwaysAskForPassword = true;
        }

        /// <summary>
        /// Builds the command through CreateDbCommand with the given parameters and timeout and
        /// returns the running task; IndexRebuild waits on it.
        /// </summary>
        public Task<int> ExecuteNonQueryAsync(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters,
            int commandTimeout = -1)
        {
            using (var dbCommand = (SqlCommand)CreateDbCommand(sql, dbConnection, parameters, commandTimeout, true))
            {
                return dbCommand.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// A message naming SQLNCLI gets a hint about the missing native client; Azure AD errors,
        /// recognised by "AADSTS" in the base message, are replaced by one generic Azure AD
        /// message.
        /// </summary>
        public override string GetConnectionErrorMessage(Exception exception, bool includeGenericMessage = true)
        {
            if (exception.Message.Contains("'SQLNCLI'"))
            {
                return MsgResources.UnableToConnectToTheServerNativeClientNotInstalled + exception.Message;
            }
            var message = base.GetConnectionErrorMessage(exception, includeGenericMessage);
            if (message != null && message.Contains("AADSTS"))
            {
                return MsgResources.AzureActiveDirectoryAuthenticationWithSqlServerFailed;
            }
            return message;
        }

        /// <summary>
        /// Queries sys.databases for the expanded database name; no row or any error gives false,
        /// and true needs is_encrypted read as 3.
        /// </summary>
        public bool GetDatabaseTransparentDataEncryptionEnabled()
        {
            try
            {
                var sql =
@"SELECT db.name, db.is_encrypted
FROM
    sys.databases db
    LEFT OUTER JOIN sys.dm_database_encryption_keys dm
        ON db.database_id = dm.database_id
WHERE name = @databaseName";

                IDbDataParameter[] parameters = new IDbDataParameter[]
                    {
                        this.CreateParameter("@databaseName", this.ResolvedDatabase)
                    };

                var dt = base.GetData(sql, parameters, ConnectionString);
                if (dt.Rows.Count <= 0)
                {
                    return false;
                }
                return DataRowHelper.GetIntField(dt.Rows[0], "is_encrypted", 0) == 3;
            }
            catch
            {
                return false;
            }
        }

        public override string GetErrorMessageInformation()
        {
            return "Database version: " + this.DatabaseVersion.ToString();
        }

        public override string GetSchemaXml()
        {
            string counts = SqlClientUtils.GetDataSet(DIAGNOS_ROW_COUNT_SQL, ConnectionString).Tables[0]
                .Rows.Cast<System.Data.DataRow>().Select(dr => dr[0].ToString()).Aggregate((c, n) => c + " union all " + n);

            var parameters = new[]
            {
                new SqlParameter
                {
                    ParameterName = "@RDMVersion",
                    Value = SystemManager.AssemblyVersion
                }
            };

            string result = SqlClientUtils.ExecuteScalar<string>(string.Format(DIAGNOS_SCHEMA, OSSchemaInformation, counts), ConnectionString, parameters);
            if (!string.IsNullOrEmpty(this.SchemaInfo) && result != null && result.StartsWith("<Schema>", StringComparison.Ordinal))
            {
                // "<Schema>" has 8 characters, so inserting at index 8 places SchemaInfo as the
                // first content of the root element.
                result = result.Insert(8, this.SchemaInfo);
            }
            return result;
        }

        /// <summary>
        /// Runs the command prepared at this position by PrepareIndexRebuild; a negative index, an
        /// index past the end or no prepared list gives false.
        /// </summary>
        public override bool IndexRebuild(int index)
        {
            if (index < 0)
            {
                return false;
            }
            if (this.indexes.IsNullOrEmpty())
            {
                return false;
            }
            if (index >= this.indexes.Length)
            {
                return false;
            }
            try
            {
                using (var conn = CreateDbConnection())
                {
                    OpenConnection(conn);
                    var task = this.ExecuteNonQueryAsync(this.indexes[index], conn, null);
                    // Keeps the UI responsive while the command runs by pumping events every 100
                    // ms until the task completes.
                    while (!task.IsCompleted)
                    {
                        ApplicationManager.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
                return true;
            }
        }

        /// <summary>
        /// Only the root vault loads overrides, and only when a context and user exist; both
        /// override strings come from the user account before being moved to the sensitive format.
        /// </summary>
        public override void LoadUserOverrides()
        {
            if (VaultMode != VaultMode.Root)
            {
                return;
            }

            var context = this.Context;

            if (context == null)
            {
                return;
            }

            if (context.User == null)
            {
                return;
            }

            var user = context.User.UserEntity.UserAccount;

            context.UserOverride.ConnectionUserOverridesSaverStringLegacy = user.ConnectionOverridesLegacy;
            context.UserOverride.ConnectionUserOverridesSaverString = user.ConnectionOverridesSafe;
            context.UserOverride.MigrateUserOverrideToSensitive();
        }

        /// <summary>
        /// After the base migration, the old BlockConnectionModifications offline mode is mapped to
        /// BlockAllCredentialsAccess.
        /// </summary>
        public override void Migrate()
        {
            base.Migrate();

            if (OfflineMode == OfflineMode.BlockConnectionModifications)
            {
                OfflineMode = OfflineMode.BlockAllCredentialsAccess;
            }
        }

        /// <summary>
        /// Sets IsOfflineCacheDirty and clears it again only when every SQL-specific setting
        /// compared with the original passes; any OriginalCompare returning true, a changed login
        /// mode or a changed editable flag leaves it set. If the base class already marked it
        /// dirty, it stays dirty.
        /// </summary>
        public override void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            base.OfflineCacheDirty(original);

            if (IsOfflineCacheDirty)
            {
                return;
            }

            IsOfflineCacheDirty = true;

            var sqlOriginal = original as SQLServerConnectionDataSource;
            if (sqlOriginal == null)
            {
                return;
            }

            if (OriginalCompare(sqlOriginal.ResolvedDatabase, ResolvedDatabase))
            {
                return;
            }

            if (sqlOriginal.LoginMode != LoginMode)
            {
                return;
            }

            if (OriginalCompare(sqlOriginal.SafePassword, SafePassword))
            {
                return;
            }

            if (OriginalCompare(sqlOriginal.ResolvedServer, ResolvedServer))
            {
                return;
            }

            if (OriginalCompare(sqlOriginal.User, User))
            {
                return;
            }

            if (OriginalCompare(sqlOriginal.ConnectionPassword, ConnectionPassword))
            {
                return;
            }

            if (OriginalCompare(sqlOriginal.ConnectionUserName, ConnectionUserName))
            {
                return;
            }

            if (sqlOriginal.UserNameEditable != UserNameEditable)
            {
                return;
            }

            IsOfflineCacheDirty = false;
        }

        /// <summary>
        /// Opens only a closed SqlConnection, returning quietly for null, other connection types or
        /// already open ones; a user cancel is rethrown, a connection-type error gets one more
        /// Open, and any other error propagates.
        /// </summary>
        public override void OpenConnection(IDbConnection dbConnection)
        {
            if (dbConnection == null)
            {
                return;
            }

            var sqlConnection = dbConnection as SqlConnection;
            if (sqlConnection == null)
            {
                return;
            }

            if (dbConnection.State != ConnectionState.Closed)
            {
                return;
            }

            try
            {
                sqlConnection.Open();
                IsReady = true;
                // Without a user id, the Azure AD check reads the user from this connection's
                // string.
                ValidateSQLAzureAuthentication(sqlConnection, null, sqlConnection.ConnectionString);
            }
            catch (Exception ex)
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }
                if (ErrorManager.IsSqlConnectionTypeException(ex))
                {
                    sqlConnection.Open();
                    IsReady = true;
                    ValidateSQLAzureAuthentication(sqlConnection, null, sqlConnection.ConnectionString);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Decides whether the server is reachable: the default method without forcing, a host
        /// starting with '.' or containing "localhost" counts as online without a probe; otherwise
        /// one probe packet is sent, and any error is logged and reported as offline.
        /// </summary>
        public override bool PingOnline(bool forcePing = false)
        {
            try
            {
                string pingHost;
                int pingPort;

                if (string.IsNullOrEmpty(PingCustomHost))
                {
                    // Drops the instance part first, then splits on a comma for a port; for
                    // example "srv,1444\inst" gives host "srv" and port 1444, and a plain name
                    // keeps port 1433. A port that does not parse keeps 1433.
                    pingHost = ResolvedServer.Split('\\')[0].Trim();
                    pingPort = 1433;
                    // SQL Server IP addresses are typically stored using the format "x.x.x.x,port" or "x.x.x.x\instanceName"
                    if (pingHost.Contains(','))
                    {
                        var items = pingHost.Split(',');

                        pingHost = items[0].Trim();
                        if (items.Length > 1)
                        {
                            pingPort = items[1].Trim().ToInt(pingPort);
                        }
                    }
                }
                else
                {
                    pingHost = PingCustomHost;
                    pingPort = PingCustomPort;
                }

                if (string.IsNullOrEmpty(pingHost))
                {
                    return false;
                }
                // An empty host was already rejected above, so these shortcuts only apply to named
                // hosts.
                if (((PingOnlineMethod == PingOnlineMethod.Default) && (!forcePing)) || pingHost.StartsWith('.') || pingHost.Contains("localhost", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // Connect is used for ConnectAndTraceroute and for a forced default check; every
                // other method uses Traceroute.
                return PingManager.IsOnline(new IsOnlineParameter(pingHost, pingPort)
                {
                    Method = ((PingOnlineMethod == PingOnlineMethod.ConnectAndTraceroute) || (((PingOnlineMethod == PingOnlineMethod.Default) && forcePing))
                    ? PingConnectionMethod.Connect
                    : PingConnectionMethod.Traceroute),
                    PacketCount = 1

                });
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Returns display labels and fills indexes with the matching commands: entry 0 is always
        /// the statistics update, followed by one entry per index at least 15% fragmented, for
        /// example 20% gives reorganize and 45% gives a rebuild with fill factor 75.
        /// </summary>
        public override string[] PrepareIndexRebuild()
        {
            var sources = new List<string>();
            var commands = new List<string>();
            sources.Add("Update statistics");
            commands.Add("EXEC sp_updatestats;");

            using (var conn = CreateDbConnection())
            {
                OpenConnection(conn);

                using (var reader = ExecuteReader(
@"select distinct idx.Name,
   case
     when pst.avg_fragmentation_in_percent <= 30 then
        'alter index [' + idx.Name + '] on [' + schema_name(o.schema_id) + '].[' + object_name(o.object_id) + '] reorganize;'
     when pst.avg_fragmentation_in_percent > 30 then
        'alter index [' + idx.Name + '] on [' + schema_name(o.schema_id) + '].[' + object_name(o.object_id) + '] rebuild with (fillfactor = 75, sort_in_tempdb = on, statistics_norecompute = off);'
     else null end
from sys.dm_db_index_physical_stats(db_id(), null, null, null, 'SAMPLED') as pst
    inner join sys.objects o on o.object_id = pst.object_id
    inner join sys.indexes idx on pst.object_id = idx.object_id and pst.index_id = idx.index_id
where pst.index_id != 0
    and pst.alloc_unit_type_desc IN ( N'IN_ROW_DATA', N'ROW_OVERFLOW_DATA')
    and pst.avg_fragmentation_in_percent >= 15
", conn))
                {
                    try
                    {
                        // A read error is logged and the rows read so far are kept, so labels and
                        // commands stay the same length.
                        while (reader.Read())
                        {
                            sources.Add(DataReaderUtils.ReadString(reader, 0));
                            commands.Add(DataReaderUtils.ReadString(reader, 1));
                        }

                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                    }
                }
            }
            this.indexes = commands.ToArray();
            return sources.ToArray();
        }

        /// <summary>
        /// Removes duplicate folder entries (ConnectionType 25, non-template) that share vault,
        /// group path and name, keeping the oldest by CreationDate; it touches them, trims their
        /// history, deletes them and invalidates the cache IDs, and any SQL error is shown to the
        /// user.
        /// </summary>
        public override void RemoveDuplicateFolders()
        {
            var parameters = new[]
            {
                this.CreateParameter("@Username", DatabaseConnectionDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                this.CreateParameter("@LoggedUserName", DatabaseConnectionDataSource.ToDBString(this.Context.User.CurrentLoggedUserName, 256))
            };

            try
            {
                // Only duplicates with at least one history row enter #Duplicates, because of the
                // inner join; history rows with IDs above the maximum captured before the update
                // are removed, then the entries themselves, then the global cache IDs and those of
                // affected repositories change to one new value.
                this.ExecuteNonQuery(@"
WITH cteDuplicateGroups AS
(
    SELECT
        -- Keep the oldest folder + include Vault in the calculation - jdoe - 2020-07-02
        ID, GroupName, Name, ROW_NUMBER() OVER (Partition by RepositoryID, GroupName, Name ORDER BY CreationDate ASC) AS GroupIndex, CreationDate, RepositoryID
    FROM dbo.Connections
    WHERE ConnectionType = 25 AND IsTemplate = 0
)

SELECT d.ID, MAX(h.ID) AS HID, d.RepositoryID
INTO #Duplicates
FROM cteDuplicateGroups d
    INNER JOIN dbo.ConnectionHistory h ON h.ConnectionID = d.ID
WHERE GroupIndex > 1
GROUP BY d.ID, d.RepositoryID;

UPDATE c
SET ModifiedDate = GETUTCDATE(),
    ModifiedUsername = @UserName,
    ModifiedLoggedUserName = @LoggedUserName,
    Data = Data
FROM dbo.Connections c
    INNER JOIN #Duplicates d on c.ID = d.ID

DELETE h
FROM dbo.ConnectionHistory h
    INNER JOIN #Duplicates d on h.ConnectionID = d.ID AND h.ID > d.HID;

DELETE c
FROM dbo.Connections c
    INNER JOIN #Duplicates d on c.ID = d.ID

DECLARE @ID uniqueidentifier = NEWID(); 

-- Force full resfresh - jdoe - 2020-07-02
-- [RDMW-14589] - These are the old cache IDs, keep them for now - jdoe - 2024-09-09
UPDATE dbo.DatabaseInfo SET ConnectionCacheID = @ID, IntelligentCacheID = @ID; 

-- [RDMW-14589] - These are the new cache IDs, only invalidate repositories that had duplicates - jdoe - 2024-09-09
UPDATE r
SET CacheID = @ID, CacheIDDate = GETUTCDATE(), CacheIDCount = CacheIDCount + 1 
FROM dbo.Repository r 
    INNER JOIN (SELECT DISTINCT RepositoryID FROM #Duplicates) d ON r.ID = d.RepositoryID; 

DROP TABLE #Duplicates;
", parameters);
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Mails the issue to every recipient with an email address, joined as "first;second;" with
        /// duplicates removed, and when the issue is active sets the entry's status and saves it; a
        /// null issue or entry does nothing.
        /// </summary>
        public override void ReportAnIssue(Issue issue, Connection connection)
        {
            if (issue == null || connection == null)
            {
                return;
            }

            var vaultName = connection.GetVaultName();

            string subject =
                string.Format(UIResources.lblRDMIssueReportedOnEntryXInVaultYOfDataSourceZ, connection.Name,
                    vaultName, Server);
            string body = issue.Message;

            var recipients = new List<string>();
            foreach (var userId in issue.RecipientIds)
            {
                // Recipients are resolved through the global data source context, not this
                // instance's.
                var user = ConnectionManager.DataSource.Context.User.GetUser(userId);
                if (user == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(user.Email))
                {
                    continue;
                }
                recipients.Add(user.Email);
            }

            CallManager.MailToMultipleContacts(recipients.Distinct().Aggregate(string.Empty, (current, email) => current + (email + ";")), subject, body);

            if (issue.Status == ConnectionStatusBehavior.Active)
            {
                connection.Status = "{3B07FDA8-FF2A-428B-8D96-24D77365A47E}";
                ConnectionManager.SaveConnection(this, connection);
            }
        }

        /// <summary>
        /// Zeroes the Version of every ConnectionHistory row and rebuilds all connection caches
        /// through the stored procedure, with no practical command timeout.
        /// </summary>
        public override void ResetConnectionHistorySQL()
        {
            LogManager.LogConnectionHistoryVersionReset();

            using (var connection = CreateDbConnection())
            {
                OpenConnection(connection);
                ExecuteNonQuery(
                    $@"UPDATE {SQLTablePrefix}ConnectionHistory SET Version = 0x0000000000000000;

EXEC {SQLTablePrefix}pr_UpdateAllConnectionCaches;", connection, null, Int32.MaxValue);
            }
        }

        public override void SetUser(string username)
        {
            this.User = username;
        }

        /// <summary>
        /// The DB login user name is written only in DBLogin mode and when the base class would
        /// write it.
        /// </summary>
        public override bool ShouldSerializeDBLoginUserName()
        {
            return base.ShouldSerializeDBLoginUserName() && (this.loginMode == SqlServerLoginMode.DBLogin);
        }

        /// <summary>
        /// The IntegratedSecurity flag can be read from XML to set the mode but is never written;
        /// LoginMode carries the mode instead.
        /// </summary>
        public bool ShouldSerializeIntegratedSecurity()
        {
            return false;
        }

        /// <summary>
        /// Written only in DBLogin mode, gated by the same base test as the user name.
        /// </summary>
        public override bool ShouldSerializeSafeDBLoginPassword()
        {
            return base.ShouldSerializeDBLoginUserName() && (this.loginMode == SqlServerLoginMode.DBLogin);
        }

        /// <summary>
        /// The encrypted password is written only when non-empty and only for Azure AD password,
        /// SQL password or DBLogin modes; modes that never use it keep it out of the XML.
        /// </summary>
        public bool ShouldSerializeSafePassword()
        {
            if (!string.IsNullOrEmpty(SafePassword))
            {
                return ((LoginMode == SqlServerLoginMode.AzureActiveDirectoryPassword) ||
                        (((LoginMode == SqlServerLoginMode.Password) && (this.IntegratedSecurity == false)) ||
                         (LoginMode == SqlServerLoginMode.DBLogin)));
            }
            return false;
        }

        public bool ShouldSerializeUser()
        {
            return !string.IsNullOrEmpty(User);
        }

        /// <summary>
        /// The editable flag is omitted for integrated security, which has no typed user name.
        /// </summary>
        public bool ShouldSerializeUserNameEditable()
        {
            return UserNameEditable && !IntegratedSecurity;
        }

        /// <summary>
        /// Opens and disposes a connection using the given string or, when null, the builder-based
        /// SqlServerConnectionString; returns an empty string on success or the error message.
        /// </summary>
        public override string TestConnection(string connectionString = null)
        {
            try
            {
                using (var conn = new SqlConnection(connectionString != null ? connectionString : SqlServerConnectionString))
                {
                    conn.Open();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Only DBLogin needs extra authentication through DataSourceAuthenticationManager; every
        /// other mode passes.
        /// </summary>
        public override bool ValidateAuthentication()
        {
            if (this.LoginMode != SqlServerLoginMode.DBLogin)
            {
                return true;
            }

            return DataSourceAuthenticationManager.Authenticate(this);
        }

        /// <summary>
        /// Counts default, foreign key, primary key, trigger and table objects in dbo; a type with
        /// no objects at all reports 0, and any zero marks the schema as not up to date, which then
        /// counts as valid only if the user picks Retry in the upgrade dialog.
        /// </summary>
        public override bool ValidateDatabase(Action<string> logInfo, Core.IWindow parentWindow, bool showUpgrade)
        {
            var notAvailable = new Dictionary<string, int>();
            bool isFullyUpToDate = true;

            using (var conn = CreateDbConnection())
            {
                OpenConnection(conn);

                using (var reader = ExecuteReader(
@"SELECT o.type_desc Name, ISNULL(COUNT(DISTINCT a.object_id), 0) Count
FROM (SELECT 'DEFAULT_CONSTRAINT' AS type_desc UNION ALL
        SELECT 'FOREIGN_KEY_CONSTRAINT' UNION ALL
        SELECT 'PRIMARY_KEY_CONSTRAINT' UNION ALL
        SELECT 'SQL_TRIGGER' UNION ALL
        SELECT 'USER_TABLE') o
    LEFT OUTER JOIN sys.all_objects a ON o.type_desc = a.type_desc
    LEFT OUTER JOIN sys.schemas s ON s.schema_id = a.schema_id
WHERE a.object_id IS NULL OR s.name = 'dbo'
GROUP BY o.type_desc", conn))
                {
                    while (reader.Read())
                    {
                        try
                        {
                            var name = DataReaderUtils.ReadString(reader, 0);
                            var value = DataReaderUtils.ReadInt(reader, 1);
                            // A repeated type name would make Add throw; the catch logs it and
                            // continues with the next row.
                            notAvailable.Add(name, value);
                            isFullyUpToDate &= (value != 0);
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentError("ValidateDatabase failed with error:", true);
                            LogManager.LogSilentError(ex, true);
                        }
                    }
                }
            }

            if (!isFullyUpToDate)
            {
                isFullyUpToDate = (DialogResult.Retry == ShowUpgradeNotAvailable(parentWindow, notAvailable, showUpgrade, false));
            }

            return isFullyUpToDate;
        }

        /// <summary>
        /// Private vaults default to the shared-password provider, holding the passphrase as a
        /// SecureString.
        /// </summary>
        internal override ISecurityProvider CreateDefaultPrivateVaultSecurityProvider(string defaultPassphrase)
        {
            return new SharedPasswordSecurityProvider
            {
                Passphrase = defaultPassphrase.ToSecureString()
            };
        }

        /// <summary>
        /// Returns null or empty input unchanged; otherwise keeps the failover partner, switches
        /// the database with pooling disabled when one is given, and raises a supplied timeout to
        /// at least 15 seconds, for example 5 gives 15 and 30 stays 30.
        /// </summary>
        internal override string InjectConnectionString(string connectionString, string database = null, int? timeout = null)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }

            var builder = new SqlConnectionStringBuilder(connectionString);
            builder.IncludeFailoverPartner(connectionString);

            if (!string.IsNullOrEmpty(database))
            {
                builder.InitialCatalog = database;
                builder.Pooling = false;
            }

            if (timeout.HasValue)
            {
                builder.ConnectTimeout = Math.Max(timeout.Value, 15);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Produces the TOP clause with surrounding spaces; counts below 1 become 1, so 0 gives "
        /// TOP 1 ".
        /// </summary>
        internal override string SQLTop(int count = 1)
        {
            if (count < 1)
            {
                count = 1;
            }

            return $" TOP {count} ";
        }

        /// <summary>
        /// Formats DROP_CONSTRAINT_BY_FIELD_NAME; both values are inserted as text into the SQL.
        /// </summary>
        internal static string DropConstraint(string table, string field)
        {
            return string.Format(DROP_CONSTRAINT_BY_FIELD_NAME, table, field);
        }

        /// <summary>
        /// Builds a typed SqlParameter, with a size in the second overload, for callers that must
        /// control the SQL type.
        /// </summary>
        protected internal static IDbDataParameter CreateParameter(string parameterName, SqlDbType dbType, object value)
        {
            return new SqlParameter(parameterName, dbType)
            {
                Value = value
            };
        }

        protected internal static IDbDataParameter CreateParameter(string parameterName, SqlDbType dbType, object value, int size)
        {
            return new SqlParameter(parameterName, dbType, size)
            {
                Value = value
            };
        }

        /// <summary>
        /// These factory overrides supply the SQL Server versions of the sub data sources;
        /// migration and password history use the shared database versions.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new SQLServerAttachmentSubDataSource();
        }

        protected override DashboardSubDataSource CreateDashboardSubDataSource()
        {
            return new SQLServerDashboardSubDataSource();
        }

        protected override DatabaseUpdater CreateDatabaseUpdater()
        {
            return new SQLServerDatabaseUpdater(this);
        }

        /// <summary>
        /// The command is expected to be a SqlCommand; any other type leaves SelectCommand null.
        /// </summary>
        protected override IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
        {
            return new SqlDataAdapter
            {
                SelectCommand = dbCommand as SqlCommand
            };
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new SQLServerHandbookSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new SQLServerInformationSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new SQLServerLogSubDataSource();
        }

        protected override MigrateDataSourceSubDataSource CreateMigrationSubDataSource()
        {
            return new DatabaseMigrateDataSourceSubDataSource();
        }

        protected override SELROVIASubDataSource CreateSELROVIASubDataSource()
        {
            return new SQLServerSELROVIASubDataSource();
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new DatabasePasswordHistorySubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SQLServerSecuritySubDataSource();
        }

        protected override StateSubDataSource CreateStateSubDataSource()
        {
            return new SQLServerStateSubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new SQLServerTodoSubDataSource();
        }

        /// <summary>
        /// After the base settings, adds TrustServerCertificate only if the string does not contain
        /// it yet: for Azure only when the mode is explicit (true or false), for other servers
        /// always, as true unless the mode is False.
        /// </summary>
        protected override string InjectAdvancedSettings(string connectionString)
        {
            connectionString = base.InjectAdvancedSettings(connectionString);

            if (SqlAzure)
            {
                if (TrustServerCertificateMode != DefaultBoolean.Default && !connectionString.Contains("TrustServerCertificate="))
                {
                    var trustServerCertificate = TrustServerCertificateMode.ToString().ToLower();
                    connectionString = connectionString.EnsureTraillingString(";");
                    connectionString = connectionString + "TrustServerCertificate=" + trustServerCertificate + ";";
                }
            }
            else if (!connectionString.Contains("TrustServerCertificate="))
            {
                var trustServerCertificate = TrustServerCertificateMode != DefaultBoolean.False ? "true" : "false";
                connectionString = connectionString.EnsureTraillingString(";");
                connectionString = connectionString + "TrustServerCertificate=" + trustServerCertificate + ";";
            }

            return connectionString;
        }

        /// <summary>
        /// Reads the EncryptData app setting once and caches it; a missing value converts to false,
        /// and a value other than "true" or "false" makes Convert.ToBoolean throw.
        /// </summary>
        protected override bool IsBRAROVANEncryptedDatabase()
        {
            if (!this.isBRAROVANEncryptedDatabase.HasValue)
            {
                this.isBRAROVANEncryptedDatabase = Convert.ToBoolean(this.ExecuteScalar<string>($"SELECT Value FROM {SQLTablePrefix}AppSettings WHERE Name='EncryptData'"));
            }

            return this.isBRAROVANEncryptedDatabase.Value;
        }

        /// <summary>
        /// Every mode except Azure AD interactive is ready at once; interactive waits for
        /// ReadyToQueryDatabase.
        /// </summary>
        protected override bool IsReadyToQueryDatabase()
        {
            return ReadyToQueryDatabase || LoginMode != SqlServerLoginMode.AzureActiveDirectoryInteractive;
        }

        /// <summary>
        /// Normalizes an Azure server to "tcp:host,1433" by adding the prefix and port when absent;
        /// empty input is returned as is, and other text is trimmed first.
        /// </summary>
        private static string FixConnectionStringDataSource(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            value = value.Trim();
            if (!value.StartsWith("tcp:", StringComparison.Ordinal))
            {
                value = "tcp:" + value;
            }
            if (!value.EndsWith(",1433", StringComparison.Ordinal))
            {
                value += ",1433";
            }

            return value;
        }

        /// <summary>
        /// Turns an Azure AD cancel or sign-in failure message into UserCancelConnectionException
        /// by throwing it; any other exception gives false.
        /// </summary>
        private static bool IsAuthenticationCancelException(Exception ex)
        {
            if (ErrorManager.IsSQLException(ex, new[] { "Failed to authenticate the user  in Active Directory", "User canceled authentication", "authentication_canceled" }))
            {
                throw new UserCancelConnectionException(ex);
            }

            return false;
        }

        /// <summary>
        /// Matches by removing the number from the list, so the same number is transient only the
        /// first time within one CreateDbConnection call; an empty or null list never matches.
        /// </summary>
        private static bool IsTransientError(List<int> errors, int number)
        {
            if (errors.IsNullOrEmpty())
            {
                return false;
            }

            if (errors.Remove(number))
            {
                ProfileManager.LogDebug($"{number}: transient occurred.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same value is passed to EncryptBasic and DecryptBasic for both Password and
        /// ForceConnectionString, so stored Safe* values depend on it.
        /// </summary>
        private static string Key()
        {
            return "REPLACE_WITH_OBFUSCATION_KEY";
        }

        /// <summary>
        /// Deletes the master, tempdb, model and msdb rows from a table with a database_name
        /// column, walking backwards so removed rows do not shift rows still to be visited; tables
        /// without that column are left alone.
        /// </summary>
        private static void RemoveSystemDatabases(DataTable sources)
        {
            if (sources == null)
            {
                return;
            }

            if (!sources.Columns.Contains("database_name"))
            {
                return;
            }

            for (int i = sources.Rows.Count - 1; i >= 0; i--)
            {
                var row = sources.Rows[i];
                var databaseName = (string)row["database_name"];
                if (databaseName == "master" || databaseName == "tempdb" || databaseName == "model" || databaseName == "msdb")
                {
                    row.Delete();
                }
            }
        }

        /// <summary>
        /// Lists known application tables that exist outside dbo: a table found only in another
        /// schema is moved to dbo, and a copy in another schema next to a dbo table is dropped only
        /// if it is empty. Each table is handled on its own, so one failure is logged without
        /// stopping the others.
        /// </summary>
        private void FixTablesInWrongSchema()
        {
            DataTable tables = null;
            try
            {
                tables = GetData(
@"select a.[Schema], b.[Schema] as OtherSchema, isnull(a.[Table], b.[Table]) as [Table]
from
(select s.Name as [Schema], o.Name as [Table] from sys.objects o
    inner join sys.schemas s on o.schema_id = s.schema_id
where o.Name in ('Attachment' ,'ConnectionGroup' ,'ConnectionHistory' ,'ConnectionLog' ,'Connections' ,'Credential' ,'CustomImage' ,'DatabaseInfo' ,'DataSourceSettingHistory' ,'Department' ,'DepartmentHistory' ,'Repository' ,'RepositoryHistory' ,'GroupInfo' ,'GroupInfoHistory' ,'Inventory' ,'LoginAttempt' ,'LoginHistory' ,'LogMessage' ,'Subscription' ,'SubscriptionEvent' ,'Todo' ,'TodoHistory' ,'TodoUsers' ,'UserAccount' ,'UserGroupInfo' ,'UserInfo' ,'UserInfoHistory' ,'UserProfile' ,'UserSecurity')
  and s.Name = 'dbo') a
full join (select s.Name as [Schema], o.Name as [Table] from sys.objects o
    inner join sys.schemas s on o.schema_id = s.schema_id
where o.Name in ('Attachment' ,'ConnectionGroup' ,'ConnectionHistory' ,'ConnectionLog' ,'Connections' ,'Credential' ,'CustomImage' ,'DatabaseInfo' ,'DataSourceSettingHistory' ,'Department' ,'DepartmentHistory' ,'Repository' ,'RepositoryHistory' ,'GroupInfo' ,'GroupInfoHistory' ,'Inventory' ,'LoginAttempt' ,'LoginHistory' ,'LogMessage' ,'Subscription' ,'SubscriptionEvent' ,'Todo' ,'TodoHistory' ,'TodoUsers' ,'UserAccount' ,'UserGroupInfo' ,'UserInfo' ,'UserInfoHistory' ,'UserProfile' ,'UserSecurity')
  and s.Name <> 'dbo') b on a.[Table] = b.[Table];");
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }

            if (tables == null)
            {
                return;
            }

            if (tables.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow row in tables.Rows)
            {
                try
                {
                    if (row.IsNull("OtherSchema"))
                    {
                        continue;
                    }

                    // Closing brackets are doubled for bracket quoting, for example a name x]y
                    // becomes [x]]y].
                    var otherSchema = row["OtherSchema"].ToString().Replace("]", "]]");
                    var table = row["Table"].ToString().Replace("]", "]]");

                    if (row.IsNull("Schema"))
                    {
                        ExecuteNonQuery($"alter schema [dbo] TRANSFER [{otherSchema}].[{table}]");
                        continue;
                    }

                    ExecuteNonQuery($"if ((select count(*) from [{otherSchema}].[{table}]) = 0) begin drop table [{otherSchema}].[{table}]; end");
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                }
            }
        }

        /// <summary>
        /// Reads the Settings column of DatabaseInfo using the given connection string and converts
        /// it through ProcessDataSourceSettings.
        /// </summary>
        private DataSourceSettings GetDataSourceSettings(string connectionString)
        {
            var dataTable = base.GetData("SELECT Settings FROM dbo.DatabaseInfo", null, connectionString);
            return ProcessDataSourceSettings(dataTable);
        }

        /// <summary>
        /// NullReferenceException always counts as transient; an AggregateException is transient if
        /// any inner one is, and every inner one is checked; a SqlException is checked by Number,
        /// or by ErrorCode when Number is -1.
        /// </summary>
        private bool IsTransientError(List<int> errors, Exception exception)
        {
            if (ErrorManager.IsException<NullReferenceException>(exception))
            {
                return true;
            }

            var aggregateException = exception as AggregateException;
            if (aggregateException != null)
            {
                var isTransient = false;
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    isTransient |= IsTransientError(errors, innerException);
                }
                return isTransient;
            }

            var sqlException = exception as SqlException;
            if (sqlException != null)
            {
                if (IsTransientError(errors, sqlException.Number))
                {
                    return true;
                }
                if (sqlException.Number == -1 && IsTransientError(errors, sqlException.ErrorCode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses the interactive Azure AD user from the session state first, then a prompt if the
        /// name is editable and still empty, then the expanded stored User, and records the result
        /// in the session state with no password.
        /// </summary>
        private void PrepareAzureActiveDirectoryInteractiveUsername()
        {
            var sessionState = DataSourceManager.CurrentSessionState;
            if (!string.IsNullOrEmpty(sessionState?.UserName))
            {
                ConnectionUserName = sessionState.UserName;
            }
            else if (UserNameEditable && string.IsNullOrEmpty(ConnectionUserName))
            {
                PromptForCredentials(User);
            }
            else
            {
                ConnectionUserName = VariableManager.ExpandVariables(User);
            }

            DataSourceManager.AddSessionState(new DataSourceSessionState(IDString, ConnectionUserName, string.Empty, null));
        }

        /// <summary>
        /// Prompts when credentials were not validated yet and the user must always be asked or the
        /// stored user or password is missing; otherwise fills ConnectionPassword from the stored
        /// password if it is empty. Missing user name and domain come from stored values before the
        /// session state is recorded.
        /// </summary>
        private void PrepareCredentials()
        {
            if (!HasValidatedCredentials && (AlwaysAskForPassword || string.IsNullOrEmpty(User) || string.IsNullOrEmpty(this.Password)))
            {
                PromptForCredentials(User);
            }
            else if (ConnectionPassword.IsNullOrEmpty())
            {
                ConnectionPassword = this.Password.ToSecureString();
            }

            if (string.IsNullOrEmpty(ConnectionUserName))
            {
                ConnectionUserName = VariableManager.ExpandVariables(User);
            }

            if (string.IsNullOrEmpty(ConnectionDomain))
            {
                ConnectionDomain = Domain;
            }

            DataSourceManager.AddSessionState(new DataSourceSessionState(IDString, ConnectionUserName, string.Empty, ConnectionPassword));
        }

        /// <summary>
        /// PowerShell-supplied credentials win; a prompt is shown only if the connection
        /// credentials are still incomplete and the stored ones cannot be used, and the final user
        /// name always has variables expanded.
        /// </summary>
        private void PrepareCustomCredentials()
        {
            var credentials = DataSourceManager.FindPowerShellCredentials(IDString);
            if (credentials != null)
            {
                ConnectionUserName = credentials.UserName;
                ConnectionPassword = credentials.Password;
            }

            if ((ConnectionPassword.IsNullOrEmpty() || string.IsNullOrEmpty(ConnectionUserName)) &&
                (AlwaysAskForPassword || string.IsNullOrEmpty(User) || string.IsNullOrEmpty(this.Password)))
            {
                PromptForCustomCredentials(User);
            }
            else if (ConnectionPassword.IsNullOrEmpty())
            {
                ConnectionPassword = this.Password.ToSecureString();
            }

            if (string.IsNullOrEmpty(ConnectionUserName))
            {
                ConnectionUserName = User;
            }

            ConnectionUserName = VariableManager.ExpandVariables(ConnectionUserName);

            if (string.IsNullOrEmpty(ConnectionDomain))
            {
                ConnectionDomain = Domain;
            }

            DataSourceManager.AddSessionState(new DataSourceSessionState(IDString, ConnectionUserName, string.Empty, ConnectionPassword));
        }

        /// <summary>
        /// For Azure SQL with Azure AD integrated or interactive login, compares the requested user
        /// with system_user on the open connection; a mismatch clears that pool and throws, and a
        /// match stores system_user as ConnectionUserName. Other setups are marked validated
        /// without a query.
        /// </summary>
        private void ValidateSQLAzureAuthentication(SqlConnection sqlConnection, string userId, string connectionString = null)
        {
            if (this.validatedSQLAzureAuthentication)
            {
                return;
            }

            if (SqlServerDataSourceType != SqlServerDataSourceType.SqlAzure ||
                (LoginMode != SqlServerLoginMode.AzureActiveDirectoryIntegrated && LoginMode != SqlServerLoginMode.AzureActiveDirectoryInteractive))
            {
                this.validatedSQLAzureAuthentication = true;
                return;
            }

            // With neither a user id nor a connection string the check ends without setting the
            // flag, so it runs again on the next open.
            if (userId == null)
            {
                if (connectionString == null)
                {
                    return;
                }

                var builder = new SqlConnectionStringBuilder(connectionString);
                builder.IncludeFailoverPartner(connectionString);
                userId = builder.UserID;
            }

            var systemUser = base.ExecuteScalar<string>("SELECT system_user", sqlConnection, null);
            // An empty requested user skips the comparison and simply adopts the server's user
            // name.
            if (!string.IsNullOrEmpty(userId) && !string.Equals(userId, systemUser, StringComparison.OrdinalIgnoreCase))
            {
                SqlConnection.ClearPool(sqlConnection);
                throw new ActiveDirectoryMismatchConnectionException(userId, systemUser);
            }

            ConnectionUserName = systemUser;
            this.validatedSQLAzureAuthentication = true;
        }

        /// <summary>
        /// Integrated Azure AD string with the tcp-normalized server; no user or password is
        /// included.
        /// </summary>
        private string BuildAzureADIntegratedConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = FixConnectionStringDataSource(ResolvedServer),
                InitialCatalog = ResolvedDatabase,
                Authentication = SqlAuthenticationMethod.ActiveDirectoryIntegrated,
                ConnectTimeout = Timeout
            };

            return InjectAdvancedSettings(builder.ToString());
        }

        /// <summary>
        /// The user hint falls back from ConnectionUserName to the stored User to the session
        /// state's user name, and is added only if one is found after expansion.
        /// </summary>
        private string BuildAzureADInteractiveConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = FixConnectionStringDataSource(ResolvedServer),
                InitialCatalog = ResolvedDatabase,
                ConnectTimeout = Timeout,
                Authentication = SqlAuthenticationMethod.ActiveDirectoryInteractive
            };

            var user = ConnectionUserName;
            if (string.IsNullOrEmpty(user))
            {
                user = this.User;
            }
            if (string.IsNullOrEmpty(user))
            {
                user = DataSourceManager.CurrentSessionState?.UserName;
            }
            user = user.ExpandVariables();
            if (!string.IsNullOrEmpty(user))
            {
                builder.UserID = user;
            }

            return InjectAdvancedSettings(builder.ToString());
        }

        /// <summary>
        /// Expects PrepareCredentials to have filled ConnectionUserName and ConnectionPassword
        /// before it is called.
        /// </summary>
        private string BuildAzureADPasswordConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = FixConnectionStringDataSource(ResolvedServer),
                InitialCatalog = ResolvedDatabase,
                Authentication = SqlAuthenticationMethod.ActiveDirectoryPassword,
                ConnectTimeout = Timeout,
                UserID = ConnectionUserName,
                Password = ConnectionPassword.FromSecureString()
            };

            return InjectAdvancedSettings(builder.ToString());
        }

        /// <summary>
        /// Integrated security ignores the given credentials; otherwise the string is formatted,
        /// advanced settings are added, and the password is set through the builder so the builder
        /// quotes it if needed.
        /// </summary>
        private string BuildConnectionString(string userName, string domain, string password)
        {
            if (IntegratedSecurity)
            {
                return BuildIntegratedSecurityConnectionString();
            }

            var connectionString = string.Format("Server={0};Database={1};User id={2};Connect Timeout={3};",
                this.Server,
                Database, userName, Timeout);

            connectionString = InjectAdvancedSettings(connectionString);

            var builder = new SqlConnectionStringBuilder(connectionString)
            {
                Password = password
            };

            return builder.ToString();
        }

        /// <summary>
        /// Uses the expanded server and database with Windows authentication and no connect timeout
        /// of its own.
        /// </summary>
        private string BuildIntegratedSecurityConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = ResolvedServer,
                InitialCatalog = ResolvedDatabase,
                IntegratedSecurity = true
            };

            return InjectAdvancedSettings(builder.ToString());
        }

        /// <summary>
        /// Shows the change-password dialog; success clears the "must change" flag, and refusal
        /// throws UserCancelConnectionException, which stops the login.
        /// </summary>
        private void ChangePassword(UserEntity user)
        {
            if (UIService.ShowChangePassword(this.Security, user, user.UserSecurity.ServerUserType == ServerUserType.Builtin, true))
            {
                user.UserAccount.UserMustChangePasswordAtNextLogon = false;
                return;
            }

            throw new UserCancelConnectionException();

        }

        /// <summary>
        /// Sets the interactive method with the expanded stored user as a hint.
        /// </summary>
        private void PrepareAzureADInteractiveSQLServerConnectionString(SqlConnectionStringBuilder builder)
        {
            builder.UserID = VariableManager.ExpandVariables(User).NullToEmpty();
            builder.Authentication = SqlAuthenticationMethod.ActiveDirectoryInteractive;
        }

        /// <summary>
        /// Pairs the domain-qualified user name with the stored password.
        /// </summary>
        private void PrepareIntegratedSecuritySqlServerConnectionString(SqlConnectionStringBuilder builder)
        {
            builder.UserID = DomainManager.GetUserFullName(Domain, User.ExpandVariables()).NullToEmpty();
            builder.Password = this.Password;
        }

        /// <summary>
        /// Gives the user up to three tries: PowerShell credentials end the loop at once, cancel
        /// throws, and each try is tested by opening a real connection. After a failure the error
        /// dialog can cancel, go offline or retry, and running out of tries throws
        /// UserCancelConnectionException.
        /// </summary>
        private void PromptForCredentials(string user)
        {
            var login = 3;

            do
            {
                login--;

                var scoped = true;

                var credentials = DataSourceManager.FindPowerShellCredentials(this.ID.ToString());
                if (credentials != null)
                {
                    ConnectionUserName = credentials.UserName;
                    ConnectionPassword = credentials.Password;
                    return;
                }

                var loginResult = UIService.ShowSQLServerLogin(VariableManager.ExpandVariables(User), this.UserNameEditable, this.Database, Domain, this.IntegratedSecurity, false, false, scoped);
                if (loginResult.Cancel)
                {
                    throw new UserCancelConnectionException();
                }

                // Remembered credentials are saved as the stored User and Password and stop future
                // prompts.
                if (loginResult.RememberCredentials)
                {
                    User = loginResult.UserName;
                    Password = loginResult.Password;

                    AlwaysAskForPassword = false;
                    UserNameEditable = false;
                }

                string errorMessage;
                if (TestConnection(loginResult.UserName, loginResult.Domain, loginResult.Password, out errorMessage))
                {
                    ConnectionUserName = loginResult.UserName;
                    ConnectionPassword = loginResult.Password.ToSecureString();
                    ConnectionDomain = loginResult.Domain;
                    return;
                }

                var result = UIService.ShowUnableToConnectToDataSource(this, errorMessage, true);
                if (result == DialogResult.Cancel)
                {
                    throw new UserCancelConnectionException();

                }
                if (result == DialogResult.Yes)
                {
                    throw new GoOfflineException();
                }
            } while (login > 0);

            throw new UserCancelConnectionException();
        }

        /// <summary>
        /// Same three-try prompt as PromptForCredentials, but each try is checked against the
        /// application's user table through AuthenticateCustom instead of opening a connection; the
        /// third failure throws UserCancelConnectionException.
        /// </summary>
        private void PromptForCustomCredentials(string user)
        {
            var login = 3;

            do
            {
                var scoped = true;

                var loginResult = UIService.ShowSQLServerLogin(VariableManager.ExpandVariables(user), this.UserNameEditable, this.Database, this.Domain, this.IntegratedSecurity, false, false, scoped);
                if (loginResult.Cancel)
                {
                    throw new UserCancelConnectionException();
                }

                login--;
                if (!AuthenticateCustom(loginResult.UserName, loginResult.Password.ToSecureString()))
                {
                    if (login > 0)
                    {
                        continue;

                    }

                    throw new UserCancelConnectionException();
                }

                if (loginResult.RememberCredentials)
                {
                    this.User = loginResult.UserName;
                    this.Password = loginResult.Password;

                    this.AlwaysAskForPassword = false;
                    this.UserNameEditable = false;
                }

                ConnectionUserName = loginResult.UserName;
                ConnectionPassword = loginResult.Password.ToSecureString();
                ConnectionDomain = loginResult.Domain;
                return;

            } while (login > 0);

            throw new UserCancelConnectionException();
        }

        private void ShowUpgradeNotAvailable(Dictionary<string, int> values)
        {
            
        }

        /// <summary>
        /// CreateDbConnection(string) already opens the connection with retries, so OpenConnection
        /// here finds it open and does nothing; any exception becomes false with its message.
        /// </summary>
        private bool TestConnection(string userName, string domain, string password, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                using (var conn = CreateDbConnection(BuildConnectionString(userName, domain, password)))
                {
                    OpenConnection(conn);
                    return true;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                LogManager.LogDebug(ex, false, true);
                return false;
            }
        }

        /// <summary>
        /// Formats type, message and stack trace, then recurses into inner exceptions with a dashed
        /// separator; null gives an empty string.
        /// </summary>
        public static string BuildErrorMessage(Exception exception)
        {
            if (exception == null)
            {
                return string.Empty;
            }

            var result = $"{exception.GetType().Name} - {exception.Message}\r\n\r\n{exception.StackTrace}";

            if (exception.InnerException != null)
            {
                result += "\r\n\r\n------------------------------------------\r\n\r\n" + BuildErrorMessage(exception.InnerException);
            }

            return result;
        }

        /// <summary>
        /// Zips the "temp" folder under folderName into folderName plus the zip name, so folderName
        /// must end with a separator; nothing happens if folderName does not exist.
        /// </summary>
        public static void CreateZipFileFromFolder(string folderName, string fileZipName)
        {
            if (!Directory.Exists(folderName))
            {
                return;
            }
            ZipHelper.CreateZipFileFromFolder(folderName + "temp", folderName + fileZipName);
        }

        /// <summary>
        /// Returns null for a missing row or an empty ID; other fields fall back to the helper
        /// defaults, such as 0 and false.
        /// </summary>
        public static BackupJobEntity ToBackupJobEntity(DataRow dataRow)
        {
            if (dataRow == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(DataRowHelper.GetStringField(dataRow, "ID")))
            {
                return null;
            }

            return new BackupJobEntity
            {
                ID = DataRowHelper.GetGuidField(dataRow, "ID"),
                StartDateTime = DataRowHelper.GetDateTimeField(dataRow, "StartDateTime"),
                Interval = DataRowHelper.GetDateTimeField(dataRow, "Interval"),
                HistoryLength = DataRowHelper.GetIntField(dataRow, "HistoryLength", 0),
                SuccessNotification = DataRowHelper.GetBoolField(dataRow, "SuccessNotification", false),
                FailureNotification = DataRowHelper.GetBoolField(dataRow, "FailureNotification", false),
                IsEnabled = DataRowHelper.GetBoolField(dataRow, "IsEnabled", false),
                Path = DataRowHelper.GetStringField(dataRow, "Path"),
                IsEnabledDatabase = DataRowHelper.GetBoolField(dataRow, "IsEnabledDatabase", false),
                PathDatabase = DataRowHelper.GetStringField(dataRow, "PathDatabase"),
                TruncateLog = DataRowHelper.GetBoolField(dataRow, "TruncateLog", false),
                CopyOnly = DataRowHelper.GetBoolField(dataRow, "CopyOnly", false),
                SQLBackupTimeout = DataRowHelper.GetIntField(dataRow, "SQLBackupTimeout", 0),
                CreationDate = DataRowHelper.GetDateTimeField(dataRow, "CreationDate"),
                CreationUsername = DataRowHelper.GetStringField(dataRow, "CreationUsername"),
                CreationLoggedUserName = DataRowHelper.GetStringField(dataRow, "CreationLoggedUserName"),
                ModifiedDate = DataRowHelper.GetDateTimeField(dataRow, "ModifiedDate"),
                ModifiedUsername = DataRowHelper.GetStringField(dataRow, "ModifiedUsername"),
                ModifiedLoggedUserName = DataRowHelper.GetStringField(dataRow, "ModifiedLoggedUserName")
            };
        }

        /// <summary>
        /// Same null and empty-ID rules as ToBackupJobEntity, mapping a BackupLog row.
        /// </summary>
        public static BackupLogEntity ToBackupLogEntity(DataRow dataRow)
        {
            if (dataRow == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(DataRowHelper.GetStringField(dataRow, "ID")))
            {
                return null;
            }

            return new BackupLogEntity
            {
                ID = DataRowHelper.GetGuidField(dataRow, "ID"),
                BackupJobID = DataRowHelper.GetGuidField(dataRow, "BackupJobID"),
                StartDate = DataRowHelper.GetDateTimeField(dataRow, "StartDate"),
                EndDate = DataRowHelper.GetDateTimeField(dataRow, "EndDate"),
                Notes = DataRowHelper.GetStringField(dataRow, "Notes"),
                Success = DataRowHelper.GetBoolField(dataRow, "Success", false),
                Archived = DataRowHelper.GetBoolField(dataRow, "Archived", false),
                FileName = DataRowHelper.GetStringField(dataRow, "FileName"),
                DatabaseFileName = DataRowHelper.GetStringField(dataRow, "DatabaseFileName")
            };
        }

        /// <summary>
        /// Deletes the database and web backup files of the job's log rows that are not among the
        /// newest historyLength by StartDate; for example with 5 rows and a length of 3 the 2
        /// oldest lose their files. Every error is ignored.
        /// </summary>
        public void CleanupFiles(string backupJobId, int historyLength)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("select * from BackupLog where BackupJobID = @BackupJobID ");

            stringBuilder.Append(
                "and id not in(select top (@historyLength) id from BackupLog where BackupJobID = @BackupJobID order by StartDate desc) ");

            IDbDataParameter[] parameters =
                {
                    CreateParameter("@historyLength", historyLength),
                    CreateParameter("@BackupJobID", backupJobId)
                };

            try
            {
                var dt = GetData(stringBuilder.ToString(), parameters.ToArray());
                if (dt == null || dt.Rows.Count == 0)
                {
                    return;
                }
                foreach (DataRow row in dt.Rows)
                {
                    var databaseFileName = row["DatabaseFileName"] as string;
                    var fileName = row["FileName"] as string;

                    if (!string.IsNullOrEmpty(databaseFileName) && databaseFileName.FileIsValid())
                    {
                        File.Delete(databaseFileName);
                    }

                    if (!string.IsNullOrEmpty(fileName) && fileName.FileIsValid())
                    {
                        File.Delete(fileName);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs a full backup of the current database into PathDatabase and records the outcome on
        /// the BackupLog row it inserts first; a disabled database job returns true so it does not
        /// count as a failure. Missing file name, missing folder, missing output file or any
        /// exception give false.
        /// </summary>
        public bool ExecuteDatabaseJob(BackupJobEntity job, string fileName)
        {
            if (!job.IsEnabledDatabase)
            {
                return true;
            }

            var connectionString = this.ConnectionString;
            var connectionBuilder = new SqlConnectionStringBuilder(connectionString);
            connectionBuilder.IncludeFailoverPartner(connectionString);

            // The row's StartDate is the instance's creation time, which ExecuteWebJob later uses
            // to find and update the same row.
            var dbLogId = CreateDatabaseBackupLog(job, this.roundedDownDateTime, fileName);

            var stopWatch = Stopwatch.StartNew();
            if (string.IsNullOrEmpty(fileName))
            {
                stopWatch.Stop();
                UpdateDatabaseBackupLog(dbLogId, false, $"{job.PathDatabase}\\{fileName}.bak", MsgResources.UnableToRetrieveBackupFileNameInformation,
                    stopWatch.Elapsed);
                return false;
            }

            using (var dbConnection = CreateDbConnection())
            {
                try
                {
                    if (!Directory.Exists(job.PathDatabase))
                    {
                        stopWatch.Stop();
                        UpdateDatabaseBackupLog(dbLogId, false, $"{job.PathDatabase}\\{fileName}.bak", MsgResources.InvalidBackupPath,
                            stopWatch.Elapsed);

                        if (job.FailureNotification)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheDatabaseBackupPathIsInvalid);
                        }
                        return false;
                    }

                    this.OpenConnection(dbConnection);
                    var command = dbConnection.CreateCommand();
                    command.CommandTimeout = job.SQLBackupTimeout;
                    command.CommandType = CommandType.Text;
                    // Standard + medianame & name
                    command.CommandText =
                        $"backup database @DatabaseName to disk=@BackupFileName {(job.CopyOnly ? "with COPY_ONLY" : "with FORMAT")}, medianame=@MediaName, name=@BackupName";
                    command.Parameters.Add(CreateParameter("@DatabaseName", connectionBuilder.InitialCatalog));
                    command.Parameters.Add(CreateParameter("@BackupFileName", $"{job.PathDatabase}\\{fileName}.bak"));
                    command.Parameters.Add(CreateParameter("@MediaName", connectionBuilder.InitialCatalog));
                    command.Parameters.Add(CreateParameter("@BackupName", $"Full backup of {connectionBuilder.InitialCatalog}"));
                    command.ExecuteNonQuery();

                    // The file is checked after the command, since the server writes it and a
                    // command without error does not prove it is there.
                    if ($"{job.PathDatabase}\\{fileName}.bak".FileIsValid() == false)
                    {
                        stopWatch.Stop();
                        UpdateDatabaseBackupLog(dbLogId, false, $"{job.PathDatabase}\\{fileName}.bak", MsgResources.BackupFileNotCreated,
                            stopWatch.Elapsed);

                        if (job.FailureNotification)
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToCreateDatabaseBackupFile);
                        }
                        return false;
                    }

                    // Only a verified backup triggers file cleanup and archiving of older log
                    // rows.
                    this.CleanUp(job.ID.ToString(), job.HistoryLength);
                }
                catch (Exception ex)
                {
                    stopWatch.Stop();
                    UpdateDatabaseBackupLog(dbLogId, false, $"{job.PathDatabase}\\{fileName}.bak", ex.Message,
                        stopWatch.Elapsed);

                    if (job.FailureNotification)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }
                    return false;
                }
                finally
                {
                    dbConnection.Close();
                }
            }

            stopWatch.Stop();
            UpdateDatabaseBackupLog(dbLogId, true, $"{job.PathDatabase}\\{fileName}.bak", MsgResources.DatabaseBackupCompleted,
                stopWatch.Elapsed);
            return true;
        }

        /// <summary>
        /// Copies the web application folder into a temp folder under job.Path, zips it as
        /// fileName.zip and records the result on the log row shared with the database step; the
        /// temp folder is always deleted afterwards.
        /// </summary>
        public void ExecuteWebJob(BackupJobEntity job, string fileName, bool databaseBackupJobSuccess)
        {
            if (!job.IsEnabled)
            {
                return;
            }

            var stopWatch = Stopwatch.StartNew();
            // Reuses the database job's log row when one has the same StartDate, otherwise inserts
            // one.
            var webLogId = CreateBackupLog(job.ID, this.roundedDownDateTime, fileName);

            var tempPath = FileUtils.Combine(job.Path, "temp");

            try
            {
                if (!Directory.Exists(tempPath))
                {
                    if (!FileUtils.CreateDirectory(tempPath))
                    {
                        UpdateWebBackupLog(webLogId, false, $"{job.Path}\\{fileName}.zip", MsgResources.InvalidBackupPath,
                            stopWatch.Elapsed);
                        stopWatch.Stop();

                        if (job.FailureNotification)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheWebBackupPathIsInvalid);
                        }
                        return;
                    }
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    stopWatch.Stop();
                    UpdateWebBackupLog(webLogId, false, $"{job.Path}\\{fileName}.zip", MsgResources.UnableToRetrieveBackupFileNameInformation,
                        stopWatch.Elapsed);
                    return;
                }

                if (string.IsNullOrWhiteSpace(this.WebAppPhysicalPath))
                {
                    stopWatch.Stop();
                    UpdateWebBackupLog(webLogId, false, $"{job.Path}\\{fileName}.zip", MsgResources.UnableToRetrieveWebApplicationPhysicalPath,
                        stopWatch.Elapsed);
                    return;
                }
                if (!FileUtils.CopyFiles(this.WebAppPhysicalPath, tempPath))
                {
                    stopWatch.Stop();
                    UpdateWebBackupLog(webLogId, false, $"{job.Path}\\{fileName}.zip", MsgResources.BackupFileNotCreated,
                        stopWatch.Elapsed);

                    if (job.FailureNotification)
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToCreateBRAROVANBackupZipFiles);
                    }
                    return;
                }

                CreateZipFileFromFolder(job.Path.EnsureTraillingSlash(), fileName + ".zip");

                stopWatch.Stop();
                // The final success value is the database step's result, and UpdateWebBackupLog
                // keeps an earlier failure, so the row shows success only when both steps
                // succeeded.
                UpdateWebBackupLog(webLogId, databaseBackupJobSuccess, $"{job.Path}\\{fileName}.zip", MsgResources.DPSBackupCompleted,
                    stopWatch.Elapsed);

                CleanUp(job.ID.ToString(), job.HistoryLength);
            }
            catch (Exception ex)
            {
                stopWatch.Stop();
                UpdateWebBackupLog(webLogId, false, $"{job.Path}\\{fileName}.zip", ex.Message, stopWatch.Elapsed);

                if (job.FailureNotification)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }
            }
            finally
            {
                FileUtils.DeleteDirectory(tempPath, true);
            }
        }

        /// <summary>
        /// Returns the first BackupJob row, or null when there is none or the query fails; failures
        /// are reported to the server log with the full exception chain.
        /// </summary>
        public BackupJobEntity GetDatabaseBackupJob()
        {
            try
            {
                var dt = GetData("select * from dbo.BackupJob");
                if (dt == null || dt.Rows.Count == 0)
                {
                    return null;
                }
                return ToBackupJobEntity(dt.Rows[0]);
            }
            catch(Exception ex)
            {
                var title = ex.GetType().Name + " - " + ex.Message;
                var message = BuildErrorMessage(ex);
                Log.LogToServer(new LogServerInfo(title, message, LogMessageCategory.BRAROVAN, LogMessageType.Error, null));
            }

            return null;
        }

        /// <summary>
        /// Removes old files first and then archives the same log rows; the rows stay in the table.
        /// </summary>
        private void CleanUp(string backupJobId, int historyLength)
        {
            this.CleanupFiles(backupJobId, historyLength);
            this.CleanupDatabaseLog(backupJobId, historyLength);
        }

        /// <summary>
        /// Sets Archived = 1 on the job's log rows outside the newest historyLength by StartDate;
        /// errors are ignored.
        /// </summary>
        private void CleanupDatabaseLog(string backupJobId, int historyLength)
        {
            var sqlStringBuilder = new StringBuilder();
            sqlStringBuilder.Append("update dbo.BackupLog set Archived = 1 where BackupJobID = @BackupJobID ");

            sqlStringBuilder.Append(
                "and id not in(select top (@historyLength) id from BackupLog where BackupJobID = @BackupJobID ");

            sqlStringBuilder.Append("order by StartDate desc) ");

            IDbDataParameter[] parameters =
                {
                    this.CreateParameter("@historyLength", historyLength),
                    this.CreateParameter("@BackupJobID", backupJobId)
                };

            try
            {
                this.ExecuteNonQuery(sqlStringBuilder.ToString(), parameters);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the row whose StartDate matches and returns its ID, or inserts a new row when
        /// none matches; on insert the batch selects nothing, so the null scalar result returns the
        /// new ID.
        /// </summary>
        private Guid CreateBackupLog(Guid backupJobId, DateTime startDateTime, string fileName)
        {
            var sqlStringBuilder = new StringBuilder();

            sqlStringBuilder.Append("update dbo.BackupLog ");
            sqlStringBuilder.Append("set FileName = @FileName ");
            sqlStringBuilder.Append("where StartDate = @StartDate ");
            sqlStringBuilder.Append("if @@rowcount = 0 ");
            sqlStringBuilder.Append("begin ");
            sqlStringBuilder.Append("insert into dbo.BackupLog ");
            sqlStringBuilder.Append("(ID, BackupJobID, StartDate, Success, Archived, FileName) ");
            sqlStringBuilder.Append("values ");
            sqlStringBuilder.Append("(@ID, @BackupJobID, @StartDate, @Success, @Archived, @FileName) ");
            sqlStringBuilder.Append("end ");
            sqlStringBuilder.Append("else ");
            sqlStringBuilder.Append("begin ");
            sqlStringBuilder.Append("select ID from dbo.BackupLog where StartDate = @StartDate ");
            sqlStringBuilder.Append("end; ");

            var newId = Guid.NewGuid();
            IDbDataParameter[] parameters =
                {
                    this.CreateParameter("@ID", newId),
                    this.CreateParameter("@BackupJobID", backupJobId),
                    this.CreateParameter("@StartDate", startDateTime),
                    this.CreateParameter("@Success", true),
                    this.CreateParameter("@Archived", false),
                    this.CreateParameter("@FileName", fileName)
                };

            var id = this.ExecuteScalar<Guid?>(sqlStringBuilder.ToString(), parameters);

            if (id == null)
            {
                return newId;
            }

            return id.Value;
        }

        /// <summary>
        /// Always inserts a new row marked unsuccessful until UpdateDatabaseBackupLog records the
        /// real result.
        /// </summary>
        private Guid CreateDatabaseBackupLog(BackupJobEntity backupJob, DateTime startDateTime, string fileName)
        {
            var sqlStringBuilder = new StringBuilder();
            sqlStringBuilder.Append(
                "insert into dbo.BackupLog (ID, BackupJobID, StartDate, Success, Archived, DatabaseFileName) values (");
            sqlStringBuilder.Append("@ID, ");
            sqlStringBuilder.Append("@BackupJobID, ");
            sqlStringBuilder.Append("@StartDate, ");
            sqlStringBuilder.Append("@Success, ");
            sqlStringBuilder.Append("@Archived, ");
            sqlStringBuilder.Append("@DatabaseFileName) ");
            var id = Guid.NewGuid();
            IDbDataParameter[] parameters =
                {
                    this.CreateParameter("@ID", id),
                    this.CreateParameter("@BackupJobID", backupJob.ID),
                    this.CreateParameter("@StartDate", startDateTime),
                    this.CreateParameter("@Success", false),
                    this.CreateParameter("@Archived", false),
                    this.CreateParameter("@DatabaseFileName", fileName)
                };

            this.ExecuteNonQuery(sqlStringBuilder.ToString(), parameters);

            return id;
        }


        /// <summary>
        /// Saves the job by updating the row with the same ID and inserting it when no row was
        /// updated; all user name columns come from ConnectionUserName and the result is the
        /// affected row count.
        /// </summary>
        private int UpdateBackupJob(BackupJobEntity backupJob)
        {
            var sqlStringBuilder = new StringBuilder();
            sqlStringBuilder.Append("update dbo.BackupJob ");
            sqlStringBuilder.Append("set StartDateTime = @StartDateTime, ");
            sqlStringBuilder.Append("Interval = @Interval, ");
            sqlStringBuilder.Append("HistoryLength = @HistoryLength, ");
            sqlStringBuilder.Append("SuccessNotification = @SuccessNotification, ");
            sqlStringBuilder.Append("FailureNotification = @FailureNotification, ");
            sqlStringBuilder.Append("IsEnabled = @IsEnabled, ");
            sqlStringBuilder.Append("Path = @Path, ");
            sqlStringBuilder.Append("IsEnabledDatabase = @IsEnabledDatabase, ");
            sqlStringBuilder.Append("PathDatabase = @PathDatabase, ");
            sqlStringBuilder.Append("TruncateLog = @TruncateLog, ");
            sqlStringBuilder.Append("CopyOnly = @CopyOnly, ");
            sqlStringBuilder.Append("SQLBackupTimeout = @SQLBackupTimeout, ");
            sqlStringBuilder.Append("ModifiedDate = @ModifiedDate, ");
            sqlStringBuilder.Append("ModifiedUsername = @ModifiedUsername, ");
            sqlStringBuilder.Append("ModifiedLoggedUserName = @ModifiedLoggedUserName ");
            sqlStringBuilder.Append("where id = @Id ");
            sqlStringBuilder.Append("if @@rowcount = 0 ");
            sqlStringBuilder.Append("begin ");
            sqlStringBuilder.Append("INSERT INTO dbo.BackupJob ");
            sqlStringBuilder.Append(
                "(ID,StartDateTime,Interval,HistoryLength,SuccessNotification,FailureNotification ");
            sqlStringBuilder.Append(",IsEnabled,Path,IsEnabledDatabase,PathDatabase,TruncateLog,CopyOnly ");
            sqlStringBuilder.Append(",SQLBackupTimeout,CreationUsername,CreationLoggedUserName ");
            sqlStringBuilder.Append(",ModifiedDate,ModifiedUsername,ModifiedLoggedUserName) ");
            sqlStringBuilder.Append("VALUES ");
            sqlStringBuilder.Append(
                "(@Id,@StartDateTime,@Interval,@HistoryLength,@SuccessNotification ");
            sqlStringBuilder.Append(
                ",@FailureNotification,@IsEnabled,@Path,@IsEnabledDatabase ");
            sqlStringBuilder.Append(
                ",@PathDatabase,@TruncateLog,@CopyOnly,@SQLBackupTimeout ");
            sqlStringBuilder.Append(
                ",@CreationUsername,@CreationLoggedUserName ");
            sqlStringBuilder.Append(
                ",@ModifiedDate,@ModifiedUsername,@ModifiedLoggedUserName) ");
            sqlStringBuilder.Append("end;");

            var parameters = new List<IDbDataParameter>();
            parameters.AddRange(new[]
                {
                    this.CreateParameter("@StartDateTime", backupJob.StartDateTime),
                    this.CreateParameter("@Interval", backupJob.Interval),
                    this.CreateParameter("@HistoryLength", backupJob.HistoryLength),
                    this.CreateParameter("@SuccessNotification", backupJob.SuccessNotification),
                    this.CreateParameter("@FailureNotification", backupJob.FailureNotification),
                    this.CreateParameter("@IsEnabled", backupJob.IsEnabled),
                    this.CreateParameter("@Path", backupJob.Path),
                    this.CreateParameter("@IsEnabledDatabase", backupJob.IsEnabledDatabase),
                    this.CreateParameter("@PathDatabase", backupJob.PathDatabase),
                    this.CreateParameter("@TruncateLog", backupJob.TruncateLog),
                    this.CreateParameter("@CopyOnly", backupJob.CopyOnly),
                    this.CreateParameter("@SQLBackupTimeout", backupJob.SQLBackupTimeout),
                    this.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    this.CreateParameter("@CreationUsername", this.ConnectionUserName),
                    this.CreateParameter("@CreationLoggedUserName", this.ConnectionUserName),
                    this.CreateParameter("@ModifiedUsername", this.ConnectionUserName),
                    this.CreateParameter("@ModifiedLoggedUserName", this.ConnectionUserName),
                    this.CreateParameter("@Id", backupJob.ID)
                });

            var result = this.ExecuteNonQuery(sqlStringBuilder.ToString(), parameters.ToArray());
            return result;
        }

        /// <summary>
        /// End date is the instance's start time plus the elapsed time, for example a start of
        /// 10:00:00 and 90 seconds gives 10:01:30; success, file name and notes are overwritten.
        /// </summary>
        private void UpdateDatabaseBackupLog(Guid id, bool success, string databaseFileName, string notes,
            TimeSpan timeElapse)
        {
            var roundedEndDateTime = this.roundedDownDateTime.Add(timeElapse);

            var sqlStringBuilder = new StringBuilder();

            sqlStringBuilder.Append(
                "update dbo.BackupLog set endDate = @endDate, success = @success, databasefilename = @databasefilename, notes = @notes where ID = @id");

            IDbDataParameter[] parameters =
                {
                    this.CreateParameter("@endDate", roundedEndDateTime),
                    this.CreateParameter("@success", success),
                    this.CreateParameter("@databasefilename", databaseFileName),
                    this.CreateParameter("@notes", notes),
                    this.CreateParameter("@id", id)
                };

            this.ExecuteNonQuery(sqlStringBuilder.ToString(), parameters);
        }

        /// <summary>
        /// Unlike the database update, success can only drop, since a stored 0 stays 0, and notes
        /// are appended after " | " to any earlier notes instead of replacing them.
        /// </summary>
        private void UpdateWebBackupLog(Guid id, bool success, string fileName, string notes, TimeSpan timeElapse)
        {
            var roundedEndDateTime = this.roundedDownDateTime.Add(timeElapse);

            var sqlStringBuilder = new StringBuilder();

            sqlStringBuilder.Append(
                "update dbo.BackupLog set endDate = @endDate, success = IIF(Success = 0, 0, @success), filename = @filename, notes = IIF(Notes is not null, Notes + ' | ', '') + @notes From dbo.BackupLog where ID = @id");

            IDbDataParameter[] parameters =
                {
                    this.CreateParameter("@endDate", roundedEndDateTime),
                    this.CreateParameter("@success", success),
                    this.CreateParameter("@filename", fileName),
                    this.CreateParameter("@notes", notes),
                    this.CreateParameter("@id", id)
                };

            this.ExecuteNonQuery(sqlStringBuilder.ToString(), parameters);
        }

        /// <summary>
        /// Folder copied by ExecuteWebJob; a blank value fails the web backup with its own log
        /// note.
        /// </summary>
        public string WebAppPhysicalPath { get; set; }
    }
}
