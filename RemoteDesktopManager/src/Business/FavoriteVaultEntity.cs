/*
 * Wraps either a repository entity or a PAM team folder view model as one row of a vault picker,
 * exposing its name, ID, images, favorite icon and grouping. Each constructor sets one source and
 * leaves the other null, and most properties read Repository first, then fall back to PamVault or
 * Name. UICategory drives both the group label and a prefixed sort key that orders favorites, then
 * business units, then all vaults. Images and the business unit name are looked up lazily and
 * cached in fields on first read.
 */
using System;
using System.ComponentModel;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The constructor used decides the source: Repository or PamVault is set, never both, so every
    /// member must cope with either one being null.
    /// </summary>
    public class FavoriteVaultEntity : ISelectRow
    {
        /// <summary>
        /// Lazily filled caches for the getters below; Clone is memberwise, so a clone shares these
        /// cached references.
        /// </summary>
        private Image favoriteImageWhite;
        private Image favoriteImageYellow;
        private Image largeImage;
        private Image smallImage;
        /// <summary>
        /// An empty string does not count as cached, so a row with no business unit repeats the
        /// lookup on every read.
        /// </summary>
        private String businessUnitName;

        public bool IsFavoriteSupported { get; set; } = true;

        public FavoriteVaultEntity(RepositoryEntity entity)
        {
            Repository = entity;
        }

        public FavoriteVaultEntity(PamTeamFolderViewModel entity)
        {
            PamVault = entity;
        }

        public String Description => Repository != null ? Repository.Description : String.Empty;
        /// <summary>
        /// For a PAM row this falls back to Name, which comes from PamVault.Name.
        /// </summary>
        public String DisplayName => Repository != null ? Repository.DisplayName : Name;
                
        /// <summary>
        /// Rows for the none repository get a blank icon. Otherwise IsFavorite chooses between two
        /// icons that are each built once, so toggling IsFavorite swaps cached images without
        /// reloading them.
        /// </summary>
        public Image FavoriteImage
        {
            get
            {
                if (IsNoneRepository)
                {
                    return ImageResources.Blank;
                }

                if (IsFavorite)
                {
                    return favoriteImageYellow ??= ImageResources.GetSvgSmallImage(SvgNames.Favorites, ImagePaletteType.VaultDefaultConnection);
                }

                return favoriteImageWhite ??= ImageResources.GetSvgSmallImage(SvgNames.Favorites2, ImagePaletteType.Standard_PopUp_Dropdown_Icons);
            }
        }

        public String GroupName
        {
            get
            {
                switch (this.UICategory)
                {
                    case VaultUICategory.BusinessUnit: return BusinessUnitName;
                    case VaultUICategory.Favorite: return UIResources.lblFavorites;
                    // Default and any unlisted category both fall back to the all-vaults label.
                    case VaultUICategory.Default: 
                    default: return UIResources.butAllVaults;
                }
            }
        }
        public String BusinessUnitID => Repository != null ? Repository.BusinessUnitID : String.Empty;

        public String BusinessUnitName
        {
            get
            {
                if (!String.IsNullOrEmpty(this.businessUnitName))
                {
                    return this.businessUnitName;
                }

                if (this.Repository == null)
                {
                    return String.Empty;
                }

                // The business unit is found by the repository's BusinessUnitID string converted
                // to a Guid.
                var businessUnit = RepositoryManager.FindBusinessUnit(this.Repository.BusinessUnitID.ToGuid());

                if (businessUnit == null)
                {
                    return this.businessUnitName = String.Empty;
                }

                return this.businessUnitName = businessUnit.Name;
            }
        }
        
        /// <summary>
        /// The numeric prefix sets the group order. For example, "1.&lt;favorites label&gt;" sorts
        /// before "2.&lt;unit name&gt;", which sorts before "3.&lt;all vaults label&gt;", and
        /// business units sort by name among themselves.
        /// </summary>
        public String GroupNameSort
        {
            get
            {
                switch (this.UICategory)
                {
                    case VaultUICategory.BusinessUnit: return "2." + this.GroupName;
                    case VaultUICategory.Favorite: return "1." + this.GroupName;
                    case VaultUICategory.Default: 
                    default: return "3." + this.GroupName;
                }
            }
        }
        public VaultUICategory UICategory { get; set; }

        /// <summary>
        /// The repository ID is tried first, then the PAM folder ID, and Guid.Empty when neither is
        /// set.
        /// </summary>
        public Guid ID => this.Repository?.ID ?? this.PamVault?.Id ?? Guid.Empty;

        public String IDString => ID.ToString();

        public bool IsBeginGroup { get; set; }

        public bool IsFavorite { get; set; }

        /// <summary>
        /// A PAM row passes a null ID here.
        /// </summary>
        public bool IsNoneRepository => RepositoryConsts.IsNoneRepositoryID(this.Repository?.ID);

        public bool HasBusinessUnit => !String.IsNullOrEmpty(BusinessUnitName);

        /// <summary>
        /// This is a 32-pixel image, looked up by repository when there is one and by Name for PAM
        /// rows, then cached.
        /// </summary>
        public Image LargeImage => largeImage ??= this.Repository != null
            ? BusinessManager.ImageService.GetRepositoryImage(this.Repository, 32)
            : BusinessManager.ImageService.GetRepositoryImage(this.Name, 32);

        public String Name => this.Repository?.Name ?? this.PamVault?.Name;

        public PamTeamFolderViewModel PamVault { get; }
        public RepositoryEntity Repository { get; }

        public Image SmallImage => smallImage ??= this.Repository != null
            ? BusinessManager.ImageService.GetRepositoryImage(this.Repository, 16)
            : BusinessManager.ImageService.GetRepositoryImage(this.Name, 16);

        /// <summary>
        /// Any theme other than Dark yields "lightMode".
        /// </summary>
        public String Theme => Kernel.UIService.Theme != Daldevel.RemoteDesktopManager.Theme.Dark ? "lightMode" : "darkMode";

        /// <summary>
        /// This is a shallow copy: Repository, PamVault and the cached images are shared with the
        /// original.
        /// </summary>
        public FavoriteVaultEntity Clone()
        {
            return this.MemberwiseClone() as FavoriteVaultEntity;
        }

        /// <summary>
        /// Matching is delegated to whichever source is set; it returns false when neither is set.
        /// </summary>
        public bool Select(Guid? id)
        {
            return this.Repository?.Select(id) ?? this.PamVault?.Select(id) ?? false;
        }

        public override String ToString()
        {
            return this.Repository?.ToString() ?? this.PamVault?.ToString();
        }

        /// <summary>
        /// These values feed GroupName and GroupNameSort.
        /// </summary>
        public enum VaultUICategory
        {
            Default,
            BusinessUnit,
            Favorite,
        }
    }
}
