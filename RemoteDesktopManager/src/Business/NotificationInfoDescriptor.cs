/*
 * Collects notifications of one kind across vaults. Refresh picks the vaults that the current UI
 * enables and the data source supports, and calls the overridable Process once per vault, passing
 * a shared result list. The base Process adds nothing, so a subclass supplies the actual checks
 * and builds entries with the CreateNotificationInfo helpers, which stamp this descriptor's ID.
 * Refresh also records its engine in CurrentEngine, which View later uses to switch to a
 * notification's connection.
 */
using System.Collections.Generic;

using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationInfoDescriptor
    {
        #region Constructor
        /// <summary>
        /// Both images are left null.
        /// </summary>
        public NotificationInfoDescriptor(string descriptorID) : this(descriptorID, null, null)
        {
        }

        public NotificationInfoDescriptor(string descriptorID, Image smallImage, Image largeImage)
        {
            ID = descriptorID;
            SmallImage = smallImage;
            LargeImage = largeImage;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Base notifications cannot be ignored; subclasses may override this.
        /// </summary>
        public virtual bool CanIgnore => false;

        /// <summary>
        /// Alerts of this kind can be selected in the navigation pane (base alerts are raised on
        /// entries).
        /// </summary>
        public virtual bool CanSelect => true;

        /// <summary>
        /// Alerts of this kind can be viewed (see View).
        /// </summary>
        public virtual bool CanView => true;

        /// <summary>
        /// Null until it is assigned or first read.
        /// </summary>
        private ConnectionEngine privateEngine;
        public ConnectionEngine CurrentEngine
        {
            // On the first read with nothing assigned, this falls back to the data source engine
            // and caches it, so later changes in EngineCurrencyManager are not seen until Refresh
            // or a setter assigns a new engine.
            get => this.privateEngine ?? (this.privateEngine = EngineCurrencyManager.DataSourceEngine);
            set => this.privateEngine = value;
        }
        public string ID { get; private set; }
        public Image LargeImage { get; private set; }
        public Image SmallImage { get; private set; }
        #endregion

        #region Methods
        public virtual NotificationInfo[] Refresh(ConnectionEngine engine)
        {
            var result = new List<NotificationInfo>();
            // A null engine means the data source engine.
            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            // Stored so that View later switches using the same engine this refresh read.
            CurrentEngine = engine;

            var ui = EngineCurrencyManager.CurrentUIEngine;
            // The default vault uses the given engine, while the private and global vaults use
            // their own engines and are skipped when those engines are null. The results are
            // ordered default, then private, then global.
            if (ui.IsDefault)
            {
                this.Process(engine.ConnectionsAllNotSorted, ConnectionDataSourceDestination.DefaultVault, result);
            }
            if (engine.DataSource.Security.IsPrivateVaultSupported && ui.IsPrivate)
            {
                var peVault = EngineCurrencyManager.PrivateVaultEngine;
                if (peVault != null)
                {
                    this.Process(peVault.ConnectionsAllNotSorted, ConnectionDataSourceDestination.PrivateVault, result);
                }
            }
            if (engine.DataSource.IsGlobalVaultSupported && ui.IsGlobal)
            {
                var peVault = EngineCurrencyManager.GlobalEngine;
                if (peVault != null)
                {
                    this.Process(peVault.ConnectionsAllNotSorted, ConnectionDataSourceDestination.GlobalVault, result);
                }
            }

            // The result is an empty array when no vault applies or Process adds nothing.
            return result.ToArray();
        }

        public virtual bool View(NotificationInfo notification)
        {
            // Returns false for a null notification or connection without calling ActionManager;
            // otherwise it returns the switch result.
            return notification?.Connection != null
                   && ActionManager.SwitchConnectionRepository(notification.Connection, this.CurrentEngine);
        }

        /// <summary>
        /// Always uses the generic notification ribbon icon as the small image; the other overload
        /// takes the caller's image.
        /// </summary>
        protected NotificationInfo CreateNotificationInfo(string text, NotificationInfoType notificationType, NotificationInfoLevel level, string svgName = null)
        {
            var result = new NotificationInfo
            {
                DescriptorID = this.ID,
                Text = text,
                NotificationType = notificationType,
                Level = level,
                CustomImageSvgName = svgName,
                SmallImage = ImageResources.GetRibbonSmall(SvgNames.Notification)
            };
            return result;
        }

        protected NotificationInfo CreateNotificationInfo(string text, NotificationInfoType notificationType, NotificationInfoLevel level, Image smallImage, string svgName = null)
        {
            var result = new NotificationInfo
            {
                DescriptorID = this.ID,
                Text = text,
                NotificationType = notificationType,
                Level = level,
                CustomImageSvgName = svgName,
                SmallImage = smallImage
            };
            return result;
        }

        /// <summary>
        /// Receives all connections of one vault, unsorted, and appends any findings to result.
        /// </summary>
        protected virtual void Process(Connection[] connections, ConnectionDataSourceDestination destination, List<NotificationInfo> result)
        {
        }
        #endregion
    }
}
