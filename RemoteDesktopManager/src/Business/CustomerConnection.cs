using System;
using Daldevel;
namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Has no fields of its own, so it carries only what BaseConnection holds.
    /// </summary>
    [Serializable]
    public class CustomerConnection : BaseConnection
    {
        #region Constructors
        public CustomerConnection()
        { }
        #endregion
        #region Override
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public CustomerConnection Clone()
        {
            // Shallow copy; any reference members from the base are shared with the original.
            return this.MemberwiseClone() as CustomerConnection;
        }
        #endregion
    }
}
