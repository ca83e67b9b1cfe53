/*
 * Data types for sessions and environment variables. SessionID ties an open session to its
 * connection's ID and group, adds a random UniqueID and an open time for each session, and defines
 * equality over group, ID and UniqueID, so two sessions of the same connection stay distinct. The
 * two definition classes only hold names, descriptions, examples or values.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.ComponentModel;

    using Business;

    /// <summary>
    ///     Identifies a session
    /// </summary>
    public class SessionID : IEquatable<SessionID>
    {
        /// <summary>
        /// Set to local time only by the private constructor; an instance made with the public
        /// constructor keeps default(DateTime). It takes no part in equality or hashing.
        /// </summary>
        public DateTime OpenDate;
        #region Constructors

        private SessionID(Connection connection)
            : this(connection.ID, connection.GroupMain)
        {
        }

        private SessionID(Guid connectionID, string connectionGroupMain)
        {
            ConnectionID = connectionID;
            ConnectionGroupMain = connectionGroupMain;
            // An empty connection ID gives an empty UniqueID, so all empty SessionIDs with the
            // same group compare equal; otherwise each call draws a new Guid, so two sessions of
            // one connection don't compare equal.
            UniqueID = connectionID == Guid.Empty ? Guid.Empty : Guid.NewGuid();
            OpenDate = DateTime.Now;
        }

        public SessionID()
        {
        }

        #endregion
        #region Properties

        /// <summary>
        ///     An empty SessionID
        /// </summary>
        public static SessionID Empty
        {
            // A new instance on every read, with group string.Empty; the public constructor leaves
            // the group null, so new SessionID() does not equal Empty.
            get { return new SessionID(Guid.Empty, string.Empty); }
        }

        /// <summary>
        ///     Gets or sets the connection group main.
        /// </summary>
        /// <value>The connection group main.</value>
        public string ConnectionGroupMain { get; set; }

        /// <summary>
        ///     Gets the connection ID.
        /// </summary>
        /// <value>The connection ID.</value>
        public Guid ConnectionID { get; set; }

        /// <summary>
        ///     Gets the unique ID.
        /// </summary>
        /// <value>The unique ID.</value>
        public Guid UniqueID { get; set; }

        #endregion
        #region Methods

        /// <summary>
        ///     Generates a SessionID from a connection
        /// </summary>
        /// <param name="connection">The connection.</param>
        public static SessionID FromConnection(Connection connection)
        {
            // A null connection throws NullReferenceException when the chained constructor reads
            // connection.ID.
            return new SessionID(connection);
        }

        #endregion

        #region IEquatable<SessionID> Members

        public bool Equals(SessionID other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(ConnectionGroupMain, other.ConnectionGroupMain)
                   && ConnectionID.Equals(other.ConnectionID)
                   && UniqueID.Equals(other.UniqueID);
        }

        #endregion

        #region Operators

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a class derived from SessionID never
            // equals a plain SessionID.
            if (obj.GetType() != GetType()) return false;
            return Equals((SessionID)obj);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // UniqueID is left out of the hash, so equal objects still hash alike, while
                // sessions of the same connection share a hash and only Equals tells them apart.
                return ((ConnectionGroupMain != null ? ConnectionGroupMain.GetHashCode() : 0) * 397) ^ ConnectionID.GetHashCode();
            }
        }
        public static bool operator ==(SessionID x, SessionID y)
        {
            // Resolves to static object.Equals, which returns true for two nulls and false for one
            // null, and otherwise calls the virtual Equals(object).
            return Equals(x, y);
        }

        public static bool operator !=(SessionID x, SessionID y)
        {
            return !Equals(x, y);
        }

        #endregion
    }

    public class EnvironmentVariableDefinition
    {
        public EnvironmentVariableDefinition(string name, string example)
        {
            // The @ only escapes the identifier; with this constructor Description stays null.
            Example = @example;
            Name = name;
        }

        public EnvironmentVariableDefinition(string name, string description, string example)
        {
            Description = description;
            Example = @example;
            Name = name;
        }

        public string Description { get; set; }
        public string Example { get; set; }
        public string Name { get; set; }
    }

    public class UnixEnvironmentVariableDefinition
    {
        public UnixEnvironmentVariableDefinition(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
