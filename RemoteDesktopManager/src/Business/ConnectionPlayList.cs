/*
 * Keeps an ordered list of play-list items, at most one per connection ID, plus a name,
 * description, wait time, execution mode and optional image. Items enter only through AddItem,
 * reached from AddItemRange, the List setter, Clone and the constructors, so null items and
 * repeated IDs are dropped even when loading from XML. An image is kept either as bytes with a
 * cached MD5 or as a reference by ImageName. The two Specified properties let XmlSerializer write
 * the bytes and hash only when no ImageName is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Utils;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class ConnectionPlayList : ICloneable
    {
        /// <summary>
        /// The List getter returns a copy of this list, so editing that array leaves the play list
        /// unchanged.
        /// </summary>
        private readonly List<ConnectionPlayListItem> list = new List<ConnectionPlayListItem>();
        /// <summary>
        /// This caches the hash of Image. Assigning new Image bytes does not reset it, so set
        /// ImageMD5 to null or empty to make the getter compute it again.
        /// </summary>
        private string imageMd5 = null;

        public ConnectionPlayList()
        {
            this.WaitTime = 1000;
            this.Name = string.Empty;
            this.Description = string.Empty;
        }

        /// <summary>
        /// A call with only a name binds here rather than to the optional-parameter overloads,
        /// because C# prefers a candidate that needs no omitted arguments. A bare null second
        /// argument is ambiguous between the two array overloads.
        /// </summary>
        public ConnectionPlayList(string name)
            : this()
        {
            this.WaitTime = 1000;
            this.Description = string.Empty;
            this.Name = name;
            this.ImageName = string.Empty;
            this.ImageMD5 = string.Empty;
        }

        public ConnectionPlayList(string name, ConnectionPlayListItem[] items = null)
            : this()
        {
            this.WaitTime = 1000;
            this.Description = string.Empty;
            this.Name = name;
            this.AddItemRange(items);
        }

        /// <summary>
        /// Each connection becomes an item built from its DataSourceID, ID and GroupMain.
        /// Connections that share an ID collapse to the first one.
        /// </summary>
        public ConnectionPlayList(string name, Connection[] connections = null)
            : this()
        {
            this.WaitTime = 1000;
            this.Description = string.Empty;
            this.Name = name;
            if (connections == null || connections.Length == 0)
                return;

            var connList = new List<ConnectionPlayListItem>();
            foreach (var connection in connections)
            {
                connList.Add(new ConnectionPlayListItem(connection.DataSourceID, connection.ID, connection.GroupMain));
            }

            this.AddItemRange(connList.ToArray());
        }


        /// <summary>
        /// XmlSerializer's Specified convention decides here whether Image is written. The empty
        /// setter means loading never changes anything through it.
        /// </summary>
        [XmlIgnore]
        public bool ImageSpecified
        {
            get
            {
                return this.HasImageData();
            }
            set
            {
            }
        }

        [XmlIgnore]
        public bool ImageMD5Specified
        {
            get
            {
                return this.HasImageMD5();
            }
            set
            {
            }
        }

        /// <summary>
        /// Built fresh on each get, in list order.
        /// </summary>
        public Guid[] ConnectionIDs
        {
            get
            {
                var result = new List<Guid>();
                foreach (var item in this.list)
                    result.Add(item.ConnectionID);

                return result.ToArray();
            }
        }

        [DefaultValue("")]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike HasImageData, this ignores ImageName and looks only at the bytes.
        /// </summary>
        public bool HasImage
        {
            get
            {
                return  this.Image != null && this.Image.Length > 0;
            }
        }

        public byte[] Image
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ImageMD5
        {
            get
            {
                // If the bytes are empty, the result is empty even when a hash was stored. For
                // example, an assigned "abc" with a null Image reads back as "".
                if (this.Image.IsNullOrEmpty())
                    return string.Empty;

                if (imageMd5.IsNullOrEmpty())
                    this.imageMd5 = Managers.EncryptionManager.CalculateMD5(this.Image);

                return this.imageMd5;
            }
            set
            {
                this.imageMd5 = value;
            }
        }

        [DefaultValue("")]
        public string ImageName
        {
            get;
            set;
        }

        public ConnectionPlayListItem[] List
        {
            get
            {
                return this.list.ToArray();
            }
            set
            {
                // Clearing first makes the assigned array replace the contents. Repeated IDs and
                // null entries in it are dropped, and assigning null leaves the list empty.
                this.list.Clear();

                this.AddItemRange(value);
            }
        }

        [DefaultValue(MacroExecutionMode.Default)]
        public MacroExecutionMode MacroExecutionMode
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Name
        {
            get;
            set;
        }

        [DefaultValue(1000)]
        public int WaitTime
        {
            get;
            set;
        }

        public bool AddItem(ConnectionPlayListItem item)
        {
            // For example, adding an item whose ConnectionID is already present returns false and
            // leaves the list as it was.
            if (item != null && !this.Exists(item.ConnectionID))
            {
                this.list.Add(item);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns how many items were actually added. For [A, B, C with A's ID, null], the result
        /// is 2.
        /// </summary>
        public int AddItemRange(ConnectionPlayListItem[] items)
        {
            int result = 0;

            if (items != null && items.Length > 0)
            {
                foreach (var item in items)
                {
                    if (this.AddItem(item))
                        result++;
                }
            }

            return result;
        }

        public void ClearItemList()
        {
            this.list.Clear();
        }

        public object Clone()
        {
            // The List setter re-adds the items from a copied array, so the clone has its own list
            // holding the same item objects. The Image array is shared, and reading ImageMD5
            // computes the hash if none is cached yet.
            return new ConnectionPlayList() { Description = this.Description, ImageName = this.ImageName, Image = this.Image, ImageMD5 = this.ImageMD5, List = this.List, MacroExecutionMode = this.MacroExecutionMode, Name = this.Name, WaitTime = this.WaitTime };
        }

        /// <summary>
        /// Nulling ImageMD5 also empties the cache, so a later Image gets a fresh hash.
        /// </summary>
        public void DeleteImage()
        {
            this.Image = null;
            this.ImageMD5 = null;
            this.ImageName = null;
        }

        /// <summary>
        /// This is a linear scan comparing ConnectionID only.
        /// </summary>
        public bool Exists(Guid itemID)
        {
            foreach (var item in this.list)
            {
                if (item.ConnectionID == itemID)
                    return true;
            }

            return false;
        }

        public void RemoveItem(Guid itemID)
        {
            foreach (var item in this.list)
            {
                if (item.ConnectionID == itemID)
                {
                    // The break is needed: the list's enumerator throws if the loop continues
                    // after Remove has changed the list.
                    this.list.Remove(item);
                    break;
                }
            }
        }

        public void RemoveItem(ConnectionPlayListItem item)
        {
            if(item!= null)
                this.RemoveItem(item.ConnectionID);
        }

        /// <summary>
        /// A set ImageName wins: with a name and non-empty bytes, the result is false, so the bytes
        /// are not serialized.
        /// </summary>
        public bool HasImageData()
        {
            if (!string.IsNullOrEmpty(this.ImageName)) return false;

            return !this.Image.IsNullOrEmpty();
        }

        /// <summary>
        /// The same rule applies: the hash is reported only when no ImageName is set.
        /// </summary>
        public bool HasImageMD5()
        {
            if (!string.IsNullOrEmpty(this.ImageName)) return false;

            return !string.IsNullOrEmpty(this.ImageMD5);
        }
    }
}
