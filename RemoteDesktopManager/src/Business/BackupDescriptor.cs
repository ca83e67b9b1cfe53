/*
 * Base description of one backup destination. Every operation has a default that reports failure
 * or absence (false, null, empty arrays, Error or Invalid results), so a subclass overrides only
 * what its destination supports. The data source is taken from ConnectionManager on first read
 * unless one is assigned, and support is judged from that source. Descriptors are identified by
 * their runtime type name and copied with Clone.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BackupDescriptor
    {
        #region Variables

        /// <summary>
        /// Cached source; null until it is assigned or until DataSource is first read.
        /// </summary>
        BaseConnectionDataSource dataSource;
        string subType;

        #endregion Variables

        public BackupDescriptor(BackupConnectionType backupConnectionType)
        {
            // Starts the subtype as empty rather than null; subclasses may set their own.
            this.SubType = string.Empty;
            BackupConnectionType = backupConnectionType;
        }

        #region Properties

        public BackupConnectionType BackupConnectionType { get; private set; }

        public BaseConnectionDataSource DataSource
        {
            // On the first read with nothing assigned, takes ConnectionManager.DataSource and
            // stores it; assigning null makes the next read fetch it again.
            get { return dataSource ?? (dataSource = ConnectionManager.DataSource); }
            set { dataSource = value; }
        }

        public virtual string DestinationName
        {
            get { return string.Empty; }
        }

        public string ID
        {
            // Runtime type name, so each subclass gets its own ID, for example
            // "HtmlExportBackupDescriptor" or "NoBackupDescriptor".
            get { return GetType().Name; }
        }

        public virtual bool IsConfigured
        {
            get { return false; }
        }

        public virtual bool IsConnected
        {
            get { return true; }
        }

        public virtual bool IsDeprecated
        {
            get { return false; }
        }

        public virtual bool IsExpired
        {
            get { return false; }
        }

        public virtual bool IsRecommended
        {
            get { return false; }
        }

        public virtual bool IsSupported
        {
            // Reads the field, not the property, so it gives false until DataSource has been read
            // or assigned.
            get { return dataSource?.SupportBackup ?? false; }
        }

        public string Name { get; protected init; }

        public string SubType
        {
            get { return subType.NullToEmpty(); }
            protected set { subType = value; }
        }

        #endregion Properties

        #region Methods

        public virtual bool CanDoBackup()
        {
            return false;
        }

        public virtual void CleanBackups() { }

        public BackupDescriptor Clone()
        {
            // Shallow copy: the clone shares the same data source object and the same Name and
            // SubType values as the original.
            return MemberwiseClone() as BackupDescriptor;
        }

        public virtual RDMODeleteResult DeleteBackupHistory(BackupHistory backupHistory)
        {
            return RDMODeleteResult.Error;
        }

        public virtual bool EnsureReady()
        {
            // Readiness defaults to the connection state, which is true unless a subclass
            // overrides IsConnected.
            return IsConnected;
        }

        public virtual BackupHistory[] GetBackupHistory()
        {
            return null;
        }

        /// <summary>
        /// The history as items read when first used; by default each item of GetBackupHistory, already read.
        /// </summary>
        public virtual Lazy<BackupHistory>[] GetBackupHistoryLazy()
        {
            // Returns null when GetBackupHistory returns null, not an empty array.
            return GetBackupHistory()?.Select(history => new Lazy<BackupHistory>(() => history)).ToArray();
        }

        public virtual bool ImportFrom(BackupDescriptor fromDescriptor)
        {
            return false;
        }

        public virtual byte[] ProtectBackup(string data, string masterKey)
        {
            // The default result is an empty array rather than null.
            return new byte[] { };
        }

        public virtual Connection[] Restore(BackupHistory backupHistory, bool promptInvalidMasterKey = true)
        {
            return null;
        }

        public virtual RDMOSaveBackupResult SaveBackupHistoryNote(BackupHistory backupHistory, string note)
        {
            return RDMOSaveBackupResult.Error;
        }

        public virtual RDMOSaveBackupResult SaveBackupInfo(SaveBackupInfo backupInfo, byte[] protectedData)
        {
            // The default save reports Invalid, unlike the Error default of the note and star
            // methods.
            return RDMOSaveBackupResult.Invalid;
        }

        public virtual RDMOSaveBackupResult StarBackupHistory(BackupHistory backupHistory, bool star)
        {
            return RDMOSaveBackupResult.Error;
        }

        public virtual byte[] UnProtectBackup(byte[] data, string masterKey, bool promptInvalidMasterKey = true)
        {
            return new byte[] { };
        }

        public virtual bool ValidateDataSource()
        {
            return true;
        }

        #endregion Methods
    }
}
