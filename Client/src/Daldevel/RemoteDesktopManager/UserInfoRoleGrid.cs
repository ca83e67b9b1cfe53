/*
 * Holds a role's name, description and membership flag as an NSObject, so Cocoa bindings can reach
 * them through exported keys, and supports copying from both .NET and Objective-C.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public class UserInfoRoleGrid : NSObject, ICloneable
    {
        #region Constructors
        public UserInfoRoleGrid() : base()
        {
            IsMember = false;
        }

        /// <summary>
        /// Used when wrapping an existing native object; no property is initialized here.
        /// </summary>
        public UserInfoRoleGrid(IntPtr handle) : base(handle)
        {

        }

        /// <summary>
        /// Copies Name, Description and IsMember only; ID stays Guid.Empty in the copy, and the
        /// same holds for Clone and CopyWithZone.
        /// </summary>
        public UserInfoRoleGrid(UserInfoRoleGrid userInfoRoleGrid)
        {
            Name = userInfoRoleGrid.Name;
            Description = userInfoRoleGrid.Description;
            IsMember = userInfoRoleGrid.IsMember;
        }

        #endregion

        #region Properties

        [Export("description")]
        public string Description { get; set; }

        /// <summary>
        /// Has no Export, so key-value coding and bindings cannot see it.
        /// </summary>
        public Guid ID { get; set; }

        [Export("isMember")]
        public bool IsMember { get; set; }

        [Export("name")]
        public string Name { get; set; }
        #endregion

        #region Interface implementation

        public virtual object Clone()
        {
            return new UserInfoRoleGrid(this);
        }

        #endregion

        #region copy

        [Export("copyWithZone:")]
        public virtual NSObject CopyWithZone(IntPtr zone)
        {
            var copy = (UserInfoRoleGrid)Clone();
            // Returned copies are expected to be owned by the caller, so an extra retain is
            // added.
            copy.DangerousRetain();
            return copy;
        }

        #endregion
    }
}
