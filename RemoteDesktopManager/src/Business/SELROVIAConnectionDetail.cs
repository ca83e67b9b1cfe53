/*
 * Wraps a connection and a date as one row of display data, with text and images taken from the
 * connection. Each getter returns an empty string or a blank image while Connection is null. The
 * entry image and the repository image are fetched once and cached in fields. RepositoryImage also
 * fills the repository name cache that RepositoryName reads first, so which of the two is read
 * first can decide the name returned.
 */
using System;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SELROVIAConnectionDetail
    {
        private Image image;
        private Image repositoryImage;
        private string repositoryName;

        public Connection Connection { get; set; }

        public DateTime Date { get; set; }

        public string DateSince
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.FormatManager.ToAgoString(this.Date, false);
            }
        }

        public string GroupName
        {
            get
            {
                if (this.Connection is null)
                {
                    return string.Empty;
                }

                // For a legacy child the text is the main group with the parent, then a backslash
                // and the parent's formatted name.
                if (this.Connection.IsChildLegacy)
                {
                    return $"{this.Connection.GetGroupMainWithParent()}\\{this.Connection.ParentLegacy.GetNameFormatted()}";
                }

                return this.Connection.GetGroupNameFormatted();
            }
        }

        public string Header
        {
            get
            {
                return UIResources.butSELROVIAConnections;
            }
        }

        public Image Image
        {
            get
            {
                if (this.Connection is null)
                {
                    return ImageResources.Blank;
                }

                // On high DPI the small image is used, otherwise the large one. Whichever is
                // fetched first stays cached.
                if (DpiManager.IsHDPI)
                {
                    return this.image ?? (this.image = this.Connection.GetSmallImage());
                }

                return this.image ?? (this.image = this.Connection.GetLargeImage());
            }
        }

        public string Name
        {
            get
            {
                if (this.Connection is null)
                {
                    return string.Empty;
                }

                return this.Connection.GetNameExpanded();
            }
        }

        public Image RepositoryImage
        {
            get
            {
                if (this.Connection is null)
                {
                    return ImageResources.Blank;
                }

                // Only entries in an external repository or the private vault get a repository
                // image. Other entries show blank and leave the name cache untouched.
                if (!this.Connection.IsExternalRepository && !this.Connection.IsPrivate)
                {
                    return ImageResources.Blank;
                }

                // A private entry gets the user vault image. Otherwise the name is looked up from
                // the repository ID parsed as a nullable Guid. Both branches set repositoryName
                // too.
                if (this.repositoryImage is null)
                {
                    if (!this.Connection.IsPrivate)
                    {
                        this.repositoryName = RepositoryManager.GetRepositoryName(this.Connection.RepositoryID.ToGuidNullable());
                        this.repositoryImage = AvatarManager.GetRepositoryMediumImage(this.repositoryName);
                    }
                    else
                    {
                        this.repositoryName = UIResources.lblPrivateVault;
                        this.repositoryImage = AvatarManager.GetRepositoryMediumImage("UserVaultRepository", true);
                    }
                }

                return this.repositoryImage;
            }
        }

        public string RepositoryName
        {
            get
            {
                // string.Empty is stored as a result as well, so an empty name is cached and not
                // computed again.
                if (this.repositoryName != null)
                {
                    return this.repositoryName;
                }

                if (this.Connection is null)
                {
                    return this.repositoryName = string.Empty;
                }

                if (this.Connection.IsPrivate)
                {
                    return this.repositoryName = UIResources.lblPrivateVault;
                }

                // An entry in the current repository shows no name. The ID match ignores case.
                if (string.Equals(this.Connection.RepositoryID, RepositoryManager.RepositoryID, StringComparison.OrdinalIgnoreCase))
                {
                    return this.repositoryName = string.Empty;
                }

                return this.repositoryName = RepositoryManager.GetRepositoryName(this.Connection.RepositoryID);
            }
        }
    }
}
