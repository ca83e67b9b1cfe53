/*
 * Keeps a named favorites folder as two lists: lowercase connection ID strings and
 * FavoriteItemPayload snapshots of those connections. Add, Remove and UpdatePayload keep the two
 * lists in step. The IDList, IDs and Payloads setters each replace one list wholesale without
 * touching the other. Payload lookup ignores case, and CreateFromPayload rebuilds a Connection
 * from a stored payload. The ShouldSerialize methods leave empty lists out of the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Daldevel.Utils;

using D = System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute(AssemblyName = "Core.XmlSerializers")]
    public class FavoriteFolder : ValidatableBusinessEntity, ICustomConnectionFolder {
        public FavoriteFolder() {

        }

        public FavoriteFolder(string folderName) {
            this.Name = folderName;
        }

        /// <summary>
        /// Constructor that let building a subfolder easily
        /// </summary>
        /// <param name="parent">Optional parent path</param>
        /// <param name="name">The folder name</param>
        public FavoriteFolder(string parent, string name) {
            if (!string.IsNullOrEmpty(parent)) {
                name = parent.EnsureTraillingSlash() + name;
            }

            this.Name = name;
        }

        private string name;
        private readonly List<string> idList = new List<string>();
        private readonly List<FavoriteItemPayload> payloads = new List<FavoriteItemPayload>();

        public string IDList {
            get {
                return this.idList.ToArray().Concat(";");
            }

            // Lowercases before splitting on ';', so "A1;b2" becomes ["a1", "b2"]. A null or empty
            // value passes null to IDs, which clears the list.
            set {
                string[] result = null;
                if (!string.IsNullOrEmpty(value)) {
                    result = value.ToLower().Split(';');
                }

                this.IDs = result;
            }
        }

        [XmlIgnore]
        public string[] IDs {
            get {
                return this.idList.ToArray();
            }
            // Clears first, so assigning null or an empty array leaves no IDs. Unlike the IDList
            // setter and Add, this setter stores entries without lowercasing them.
            set {
                this.idList.Clear();

                if (value.IsNullOrEmpty()) {
                    return;
                }

                this.idList.AddRange(value);
            }
        }

        [XmlAttribute()]
        public string Name {
            get {
                // Never returns null, even before a name is set.
                if (this.name == null) {
                    return String.Empty;
                }
                return this.name;
            }
            set {
                this.name = value;
            }
        }

        public FavoriteItemPayload[] Payloads {
            get {
                // ToArray returns a new array, so adding to or removing from it does not change
                // the folder; the payload objects themselves are shared.
                return this.payloads.ToArray();
            }
            set {
                this.payloads.Clear();

                if (value.IsNullOrEmpty()) {
                    return;
                }

                this.payloads.AddRange(value);
            }
        }

        /// <summary>
        /// Add an connection to this list
        /// </summary>
        /// <param name="connection">The connection to add</param>
        public void Add(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (connection == null) {
                return;
            }

            // Removing first keeps each ID in the list only once and moves a re-added connection
            // to the end. It also drops the old payload, so UpdatePayload builds a new one.
            this.Remove(connection);

            var strID = connection.ID.ToString().ToLowerInvariant();
            this.idList.Add(strID);
            this.UpdatePayload(connection);
        }

        /// <summary>
        /// Update a favorite payload based on its connection
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>True if the payload has been modified</returns>
        public bool UpdatePayload(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (connection == null) {
                return false;
            }

            var payload = this.FindPayload(connection.ID.ToString());
            var modified = false;

            if (payload == null) {
                modified = true;
                payload = new FavoriteItemPayload();
                this.payloads.Add(payload);
            }

            // SetFromConnection sits on the left of || so it runs every time; with the operands
            // swapped, a newly created payload would short-circuit and never be filled.
            modified = payload.SetFromConnection(connection) || modified;

            return modified;
        }

        /// <summary>
        /// Remove a connection from the favorite list
        /// </summary>
        /// <param name="connection">The cnnection to remove</param>
        public void Remove(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (connection == null) {
                return;
            }

            this.idList.Remove(connection.ID.ToString().ToLowerInvariant());
            // The ID list is matched on the lowercase string, the payload through the
            // case-insensitive FindPayload; when no payload matches, the list is searched for null
            // and nothing is removed.
            this.payloads.Remove(this.FindPayload(connection.ID.ToString()));
        }

        /// <summary>
        /// Linear scan that returns the first payload whose ID matches ignoring case, or null for a
        /// null or empty ID.
        /// </summary>
        public FavoriteItemPayload FindPayload(string connectionId) {
            if (string.IsNullOrEmpty(connectionId)) {
                return null;
            }

            foreach (FavoriteItemPayload payload in this.payloads) {
                if (payload.ID.AreCaseInsensitiveEquals(connectionId)) {
                    return payload;
                }
            }

            return null;
        }

        /// <summary>
        /// XmlSerializer calls these by naming convention and writes IDList or Payloads only when
        /// the list has entries.
        /// </summary>
        public bool ShouldSerializeIDList() { return this.idList.Count > 0; }
        public bool ShouldSerializePayloads() { return this.payloads.Count > 0; }

        public Connection CreateFromPayload(String id) {
            var payload = this.FindPayload(id);

            if (payload == null) {
                return null;
            }

            // A payload whose repository is Favorite is dropped from the payload list and null is
            // returned; its ID stays in the ID list.
            if (payload.Repository == Connection.RepositoryType.Favorite) {
                this.payloads.Remove(payload);
                return null;
            }

            return payload.ToConnection();
        }
    }
}
