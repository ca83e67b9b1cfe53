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

        /// <summary>Opens the entry without its VPN.</summary>
        public bool NoVPN { get; set; }

        public bool WarnOnMultipleOpen
        {
            get;
            set;
        }

        /// <summary>The comment and ticket number the user gave when opening, logged with the session.</summary>
        public string Comment { get; set; }

        public string TicketNumber { get; set; }

        /// <summary>True when the entry is opened before its data source finished loading.</summary>
        public bool IsBeforeDataSourceLoad { get; set; }

        /// <summary>The entry and message the activity log records instead of the opened ones.</summary>
        public Connection LogConnectionOverride { get; set; }

        public string LogMessageOverride { get; set; }

        /// <summary>The privileged account, folder and gateway a PAM session opens with.</summary>
        public PamOpenParameters PamOpenParameters { get; set; }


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
