using System;
namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Options for opening a connection; focusing and warning on multiple opens are on by default.
    /// </summary>
    [Serializable()]
    public class OpenConnectionParameter
    {
        public OpenConnectionParameter()
            : this(OpenConnectionMode.Default)
        {
        }

        public OpenConnectionParameter(OpenConnectionMode mode)
        {
            this.FocusApplication = true;
            this.Mode = mode;
            this.WarnOnMultipleOpen = true;
        }

        public bool FocusApplication
        {
            get;
            set;
        }

        public Connection Jump
        {
            get;
            set;
        }

        public OpenConnectionMode Mode
        {
            get;
            set;
        }

        public bool WarnOnMultipleOpen
        {
            get;
            set;
        }


        /// <summary>
        /// Jump is cloned separately so the copy does not share the jump connection with the
        /// original.
        /// </summary>
        public OpenConnectionParameter CloneConnection()
        {
            OpenConnectionParameter retConnection = this.MemberwiseClone() as OpenConnectionParameter;
            if (retConnection == null) return null;

            retConnection.Jump = this.Jump == null ? null : this.Jump.CloneConnection(false);

            return retConnection;
        }


    }
}
