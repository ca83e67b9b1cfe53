using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Row model for the role list; the exported names are the key paths the table binds to.
    /// </summary>
    public class UserInfoRoleGrid : NSObject, ICloneable
    {
		#region Properties
		private string description;
        /// <summary>
        /// Exporting "description" replaces the NSObject description selector, so logging the
        /// object prints this text.
        /// </summary>
        [Export("description")]
        public string Description
        {
            get => description;
            set => description = value;
        }


        private Guid id;
        public Guid ID
        {
            get => id;
            set => id = value;
        }


        private bool isMember;
        [Export("isMember")]
        public bool IsMember
        {
            get => isMember;
            set => isMember = value;
        }


        private string name;
        [Export("name")]
        public string Name
        {
            get => name;
            set => name = value;
        }
		#endregion

		public UserInfoRoleGrid(IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// The copy carries over ID, so a clone keeps the same role identity.
		/// </summary>
		public UserInfoRoleGrid(UserInfoRoleGrid userInfoRoleGrid)
        {
            ID = userInfoRoleGrid.ID;
            Name = userInfoRoleGrid.Name;
            Description = userInfoRoleGrid.Description;
            IsMember = userInfoRoleGrid.IsMember;
        }

        public UserInfoRoleGrid()
        {
            IsMember = false;
        }

        public virtual object Clone()
        {
            var inst = new UserInfoRoleGrid(this);
            return inst;
        }

		[Export("copyWithZone:")]
		public virtual NSObject CopyWithZone(IntPtr zone)
		{
			var inst = (UserInfoRoleGrid)Clone();
			// The retain keeps the copy alive after the managed reference is dropped, since
			// copyWithZone callers expect to own the result.
			inst.DangerousRetain();
			return inst;
		}
    }    
}
