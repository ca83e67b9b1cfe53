/*
 * Holds one notification entry shown to the user: its type, level, texts, dates, source, and
 * related connection, to-do or license ids. Enum values become display text through
 * LocalizationManager. The type text and the source-destination text are computed once and cached,
 * and their setters clear the cache so the next read recomputes them. Setting Connection also
 * fills Group from it. StateSmallImage picks an icon and a palette from NotificationType and Level
 * on every read, so changing either one changes the next icon returned.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationInfo
    {
        /// <summary>
        /// Backing field of NotificationType, kept separate so its setter can reset
        /// notificationTypeText.
        /// </summary>
        private Daldevel.RemoteDesktopManager.NotificationInfoType notificationType;

        /// <summary>
        /// Cache for NotificationTypeText; null means it has not been computed yet or was cleared
        /// by a type change.
        /// </summary>
        private string notificationTypeText;

        private Connection connection;

        private Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination sourceDestination;

        /// <summary>
        /// Cache for SourceDestinationText; null means it is rebuilt from sourceDestination on the
        /// next read.
        /// </summary>
        private string sourceDestinationText;

        public Connection Connection { 
            get {
                return this.connection;
            }
            // Group has a private setter, so this is the only place it changes. A null connection
            // gives an empty Group, and any other connection supplies its GroupMain. Until
            // Connection is first set, Group stays null rather than empty.
            set {
                this.connection = value;
                if (value == null)
                {
                    this.Group = string.Empty;
                    return;
                }
                this.Group = value.GroupMain;
            }
        }

        public string CustomImageSvgName { 
            get;
            set;
        }

        public DateTime? Date { 
            get;
            set;
        }

        /// <summary>
        /// Starts at -1 when nothing assigns a day count; the to-do and trial descriptors overwrite
        /// it with their remaining days.
        /// </summary>
        public int Days
        {
            get;
            set;
        } = -1;

        public string DescriptorID { 
            get;
            set;
        }

        public string Details { 
            get;
            set;
        }

        public string Group { 
            get;
            private set;
        }

        public bool IsDataSource { 
            get;
            set;
        }

        public Daldevel.RemoteDesktopManager.NotificationInfoLevel Level { 
            get;
            set;
        }

        /// <summary>
        /// Unlike the type and source texts, this is not cached: the localized level name is looked
        /// up on every read.
        /// </summary>
        public string LevelText { 
            get {
                return LocalizationManager.GetEnumText<Daldevel.RemoteDesktopManager.NotificationInfoLevel>(this.Level);
            }
        }

        public string LicenseID { 
            get;
            set;
        }

        public Daldevel.RemoteDesktopManager.NotificationInfoType NotificationType { 
            get {
                return this.notificationType;
            }
            // Clearing the cache keeps NotificationTypeText in step with the type; without it, the
            // old type's text would still be returned after a change.
            set {
                this.notificationType = value;
                this.notificationTypeText = null;
            }
        }

        public string NotificationTypeText { 
            get {
                // Lazy cache: the first read after construction, or after a type change, asks
                // LocalizationManager, and later reads return the stored string.
                string text = this.notificationTypeText;
                if (text == null)
                {
                    string enumText = LocalizationManager.GetEnumText<Daldevel.RemoteDesktopManager.NotificationInfoType>(this.NotificationType);
                    this.notificationTypeText = enumText;
                    text = enumText;
                }
                return text;
            }
        }

        public Func<bool> ResolveAction { 
            get;
            set;
        }

        public Image SmallImage { 
            get;
            set;
        }

        public Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination SourceDestination { 
            get {
                return this.sourceDestination;
            }
            set {
                this.sourceDestination = value;
                this.sourceDestinationText = null;
            }
        }

        public string SourceDestinationText { 
            get {
                if (this.sourceDestinationText == null)
                {
                    // None maps to an empty string instead of a localized name, so entries with no
                    // source show nothing. The result stays cached until SourceDestination is set
                    // again.
                    if (this.SourceDestination == Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination.None)
                    {
                        this.sourceDestinationText = string.Empty;
                    }
                    else
                    {
                        this.sourceDestinationText = LocalizationManager.GetEnumText<Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination>(this.SourceDestination);
                    }
                }
                return this.sourceDestinationText;
            }
        }

        public string SourceName { 
            get;
            set;
        }

        public Image StateSmallImage { 
            get {
                Image svgSmallImage;
                switch (this.NotificationType)
                {
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.LoadFailed:
                        {
                            svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.BrokenEntry, ImagePaletteType.Purple, ImageEffect.None, new int?());
                            break;
                        }
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.Trial:
                        {
                            // Trial: ActionRequired gives the purple Expiring icon, and any other
                            // level gives the red Expired icon.
                            if (this.Level != NotificationInfoLevel.ActionRequired)
                            {
                                svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Expired, ImagePaletteType.Red, ImageEffect.None, new int?());
                            }
                            else
                            {
                                svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Expiring, ImagePaletteType.Purple, ImageEffect.None, new int?());
                            } 
                            break;
                        }
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.Error:
                        {
                            svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Red, ImageEffect.None, new int?());
                            break;
                        }
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.Warning:
                        {
                            svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Warning, ImagePaletteType.Purple, ImageEffect.None, new int?());
                            break;
                        }
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.Notification:
                        {
                            svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Notification, ImagePaletteType.Yellow, ImageEffect.None, new int?());
                            break;
                        }
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.Information:
                        {
                            svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Information, ImagePaletteType.Yellow, ImageEffect.None, new int?());
                            break;
                        }
                    case Daldevel.RemoteDesktopManager.NotificationInfoType.Todo:
                        {
                            string svgName = SvgNames.Todo;
                            ImagePaletteType imagePaletteType = ImagePaletteType.Red;
                            if (this.Level == NotificationInfoLevel.ActionRequired)
                            {
                                imagePaletteType = ImagePaletteType.Purple;
                            }
                            svgSmallImage = ImageResources.GetSvgSmallImage(svgName, imagePaletteType, ImageEffect.None, new int?());
                            break;
                        }
                    default:
                        {
                            // Any type value not matched above falls back to the yellow
                            // Information icon.
                            svgSmallImage = ImageResources.GetSvgSmallImage(SvgNames.Information, ImagePaletteType.Yellow, ImageEffect.None, new int?());
                            break;
                        }
                }
                return svgSmallImage;
            }
        }

        public string Text { 
            get;
            set;
        }

        public string TodoID { 
            get;
            set;
        }

        public NotificationInfo()
        {
        }
    }
}
