using Foundation;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Scaffolds
{
    /// <summary>
    /// A user's row in a licence's user list; ticking IsMember assigns the licence to the user (written straight into
    /// the wrapped assignment, with the change notified for the seat count).
    /// </summary>
    public class LicenseAssignmentEntityModel : NSObject
    {
        private readonly LicenseAssignmentEntity _licenseAssignmentEntity;

        public LicenseAssignmentEntityModel(LicenseAssignmentEntity licenseAssignmentEntity)
        {
            _licenseAssignmentEntity = licenseAssignmentEntity;
        }

        [Export("IsMember")]
        public bool IsMember
        {
            get => _licenseAssignmentEntity.IsMember;
            set
            {
                WillChangeValue("IsMember");
                _licenseAssignmentEntity.IsMember = value;
                DidChangeValue("IsMember");
            }
        }
    }
}
