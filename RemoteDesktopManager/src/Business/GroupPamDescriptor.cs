/*
 * Describes the group PAM entry, drawn with the folder icon and folder palette. It reports the
 * Group category and is the only PamTypeDescriptor here whose IsCreatable returns false.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region GroupPamDescriptor

    public class GroupPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public GroupPamDescriptor() : base(BusinessResources.PamConnectionType_Group, PamConnectionType.Group, SvgNames.Folder)
        {
        }

        #endregion

        #region Properties
        public override ImagePaletteType ImagePaletteType => ImagePaletteType.Folder;

        public override bool IsCreatable => false;

        public override PamCategoryType PamCategoryType => PamCategoryType.Group;

        #endregion
    }

    #endregion
}
