using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's image service derives from to take BusinessManager.ImageService (ServiceInitializer
    /// sets it): the core's service with the image lookups the front end answers itself. GetRepositoryImage is the
    /// core service's virtual member.
    /// </summary>
    public abstract class BusinessImageServiceBase : BusinessImageService
    {
        public abstract string GetImageNameFromDefaultDirectory(string fileName);

        public abstract Image GetUserImage(UserEntity entity, int size);

        public abstract Image GetUserImage(string display, int size, string email = null, string gravatarEmail = null);
    }
}
