/*
 * Holds how a connection reaches its jump host: either a linked connection found by its Guid, or
 * another jump type such as a lookup by name in the user vault. It can also return a shallow copy
 * of itself.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class JumpConnection : BaseConnection
    {
        /// <summary>
        /// XmlSerializer skips writing a member whose value equals its DefaultValue, so on reading,
        /// the missing element leaves this value; setting true here keeps that round trip giving
        /// true.
        /// </summary>
        public JumpConnection() 
        {
            this.FilterIsJumpHost = true;
        }
        
        [XmlIgnore]
        public bool JumpConnectionIDSpecified { get { return this.ShouldSerializeJumpConnectionID(); } set { } }
        
        public Guid ConnectionID { get; set; }

        [DefaultValue(true)]

        public bool FilterIsJumpHost { get; set; }

        [DefaultValue(JumpType.Default)]
        public JumpType JumpType { get; set; }

        /// <summary>
        /// The name the jump host is looked up by in the user vault (jump type SpecificVaultSearch).
        /// </summary>
        public string PrivateVaultSearchString { get; set; }

        /// <summary>
        /// Returns true only for a linked jump whose ConnectionID is set; any other jump type, or
        /// an empty Guid, gives false.
        /// </summary>
        public bool ShouldSerializeJumpConnectionID()
        {
            return this.JumpType == JumpType.LinkedConnection && this.ConnectionID != Guid.Empty;
        }
        public JumpConnection CloneJumpConnection()
        {
            // MemberwiseClone makes a shallow copy, so fields of reference type stay shared with
            // the original.
            var connection = this.MemberwiseClone() as JumpConnection;

            return connection;
        }
    }
}
