/*
 * Describes a PAM entry type backed by one AnyIdentity provider template, reached through the
 * wrapped provider descriptor. The display name is the template name run through the localization
 * source. The ID, category and template ID are all derived from that template. Images come from
 * the template's image name first, then its raw bytes, then the base SVG. InitializeConnection
 * writes the template's identity and image onto the connection's PAM settings.
 */
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region AnyIdentityPamDescriptor

    public class AnyIdentityPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        /// <summary>
        /// The provider descriptor must be non-null: its template name is read in the base call,
        /// before the property is set, so a null argument throws during construction.
        /// </summary>
        public AnyIdentityPamDescriptor(AnyIdentityPamProviderTypeDescriptor anyIdentityPamProviderDescriptor) : base(LocalizationManager.Source.GetTranslation(anyIdentityPamProviderDescriptor.PamProviderTemplate.Name), PamConnectionType.AnyIdentity, SvgNames.Template)
        {
            AnyIdentityPamProviderDescriptor = anyIdentityPamProviderDescriptor;
        }

        #endregion

        #region Properties
        public AnyIdentityPamProviderTypeDescriptor AnyIdentityPamProviderDescriptor { get; }
        public override string AnyIdentityTemplateID => AnyIdentityPamProviderDescriptor?.PamProviderTemplate.Id.ToString();
        /// <summary>
        /// Prefixing this type's name keeps the ID apart from the provider descriptor's own ID. For
        /// example, a provider ID of "AnyIdentityPamProviderTypeDescriptor_{guid}" gives
        /// "AnyIdentityPamDescriptor_AnyIdentityPamProviderTypeDescriptor_{guid}".
        /// </summary>
        public override string ID => GetType().Name + "_" + AnyIdentityPamProviderDescriptor.ID;
        /// <summary>
        /// Built-in templates are listed under BuiltIn and every other template under Custom.
        /// </summary>
        public override PamCategoryType PamCategoryType => AnyIdentityPamProviderDescriptor.PamProviderTemplate.IsBuiltIn ? PamCategoryType.BuiltIn : PamCategoryType.Custom;

        #endregion

        #region Methods

        #region Public methods
        /// <summary>
        /// The image name wins over the image bytes, so a template with both shows the named custom
        /// image. Bytes are rendered at 64 here and at 32 for the small image.
        /// </summary>
        public override Drawing.Image GetLargeImage(string connectionSubType)
        {
            if (!string.IsNullOrEmpty(AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageName))
            {
                return CustomImageManager.LoadCustomLargeImage(AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageName);
            }

            if (!AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageBytes.IsNullOrEmpty())
            {
                return ImageManager.GetImageFromImageBytes(AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageBytes, 64);
            }

            // With neither a name nor bytes, falls back to the SVG given to the base constructor.
            return base.GetLargeImage(connectionSubType);
        }

        public override Drawing.Image GetSmallImage(string connectionSubType)
        {
            if (!string.IsNullOrEmpty(AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageName))
            {
                return CustomImageManager.LoadCustomSmallImage(AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageName);
            }

            if (!AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageBytes.IsNullOrEmpty())
            {
                return ImageManager.GetImageFromImageBytes(AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageBytes, 32);
            }

            return base.GetSmallImage(connectionSubType);
        }

        /// <summary>
        /// Writes to the PAM side of the connection (connection.PAM), not the provider side. The
        /// image bytes and name are assigned even when null or empty, replacing whatever image the
        /// connection had.
        /// </summary>
        public override void InitializeConnection(Connection connection)
        {
            connection.PAM.PamType = PamConnectionType.AnyIdentity;
            // The template ID is stored as the Guid's string form, the same text
            // AnyIdentityTemplateID returns.
            connection.PAM.AnyIdentityTemplateID = AnyIdentityPamProviderDescriptor.PamProviderTemplate.Id.ToString();
            connection.Image = AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageBytes;
            connection.ImageName = AnyIdentityPamProviderDescriptor.PamProviderTemplate.ImageName;
        }

        #endregion

        #endregion
    }

    #endregion
}
