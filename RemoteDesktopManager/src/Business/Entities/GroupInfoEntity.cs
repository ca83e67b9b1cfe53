/*
 * Describes a user group that is read from a DataRow or from XML and written back to XML. ToEntity
 * builds an instance from a row. FromXml and ToXml convert to and from XML through
 * SerializationManager. ShouldSerialize methods leave dates that were never set out of the XML.
 * The Name setter remembers the first name that is replaced, in OriginalName. Permission flags and
 * image properties carry XmlIgnore, so they exist only in memory.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [RuleSetable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public class GroupInfoEntity : ICloneable
    {
        public GroupInfoEntity()
        {
            this.CreatedByLoggedUserName = string.Empty;
            this.CreatedByUserName = string.Empty;
            this.Description = string.Empty;
            this.ID = Guid.NewGuid();
            this.ModifiedLoggedUserName = string.Empty;
            this.ModifiedUserName = string.Empty;
        }

        [DefaultValue("")]
        public string CreatedByLoggedUserName { get; set; }

        [DefaultValue("")]
        public string CreatedByUserName { get; set; }

        public DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid ID { get; set; }

        /// <summary>
        /// XmlSerializer calls a public ShouldSerializeX method to decide whether to write X. A
        /// CreationDate still at DateTime.MinValue, which is never assigned, is therefore left out.
        /// </summary>
        public bool ShouldSerializeCreationDate()
        {
            return this.CreationDate != DateTime.MinValue;
        }

        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// An unset ModifiedDate is left out of the XML rather than written as an empty element.
        /// </summary>
        public bool ShouldSerializeModifiedDate()
        {
            return this.ModifiedDate.HasValue;
        }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUserName { get; set; }

        [XmlIgnore]
        public bool Add { get; set; }

        [XmlIgnore]
        public bool Delete { get; set; }

        [XmlIgnore]
        public bool Edit { get; set; }

        [DefaultValue("")]
        public string Name
        {
            get
            {
                return this.name ?? string.Empty;
            }

            // OriginalName is captured only once: the first time a non-empty name is replaced by a
            // different value. For example, with the name "A", setting it to "B" stores "A". A
            // later change to "C" keeps "A". Setting the first name on an empty group records
            // nothing.
            set
            {
                if (string.IsNullOrEmpty(this.OriginalName) && !string.IsNullOrEmpty(this.Name) && this.Name != value)
                    this.OriginalName = this.name;
                
                this.name = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps this out of XML, so a group built by FromXml or ToEntity starts with
        /// OriginalName null.
        /// </summary>
        [XmlIgnore]
        public string OriginalName { get; private set; }

        [XmlIgnore]
        public bool View { get; set; }

        /// <summary>
        /// The image lists show for the group.
        /// </summary>
        [XmlIgnore]
        public string SvgName => Managers.SvgNames.UserGroups;

        [XmlIgnore]
        public Daldevel.Drawing.Image SmallImage => Managers.ImageResources.GetSvgSmallImage(SvgName);
         
        /// <summary>
        /// Any exception during parsing yields null, unless failOnBadXml is true. In that case the
        /// bare throw passes on the original exception with its stack.
        /// </summary>
        public static GroupInfoEntity FromXml(string xml, bool failOnBadXml = false)
        {
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    // Numeric Add attribute values are rewritten as boolean text before
                    // deserializing. The leading space in each pattern restricts the match to an
                    // attribute named exactly Add.
                    xml = xml.Replace(" Add=\"0\"", " Add=\"false\"");
                    xml = xml.Replace(" Add=\"1\"", " Add=\"true\"");
                }

                return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<GroupInfoEntity>(xml, true);
            }
            catch
            {
                if (failOnBadXml)
                    throw;
                return null;
            }
        }

        public static GroupInfoEntity ToEntity(DataRow row)
        {
            if (row == null)
                return null;

            var entity = new GroupInfoEntity();
            // The Guid constructor throws when the text is null or not a valid Guid, so a row
            // without a usable ID fails here.
            entity.ID = new Guid(DataRowHelper.GetStringField(row, "ID"));
            var creationDate = DataRowHelper.GetNullableDateTimeField(row, "CreationDate");
            // A null CreationDate leaves the property at DateTime.MinValue, which
            // ShouldSerializeCreationDate then leaves out of the XML.
            if (creationDate.HasValue)
                entity.CreationDate = creationDate.Value;
            entity.CreatedByLoggedUserName = (DataRowHelper.GetStringField(row, "CreatedByLoggedUserName") ?? string.Empty);
            entity.CreatedByUserName = (DataRowHelper.GetStringField(row, "CreatedByUserName") ?? string.Empty);
            entity.Description = DataRowHelper.GetStringField(row, "Description");
            var modifiedDate = DataRowHelper.GetNullableDateTimeField(row, "ModifiedDate");
            if (modifiedDate.HasValue)
                entity.ModifiedDate = modifiedDate.Value;
            entity.ModifiedLoggedUserName = (DataRowHelper.GetStringField(row, "ModifiedLoggedUserName") ?? string.Empty);
            entity.ModifiedUserName = (DataRowHelper.GetStringField(row, "ModifiedUserName") ?? string.Empty);
            // Name is set last, on a new entity whose name is empty, so the setter does not record
            // an OriginalName.
            entity.Name = DataRowHelper.GetStringField(row, "Name");

            return entity;
        }

        /// <summary>
        /// MemberwiseClone copies every field shallowly, including the name backing field,
        /// OriginalName and the permission flags. The copy therefore starts with the same rename
        /// state as the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public string ToXml()
        {
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(this);
        }

        /// <summary>
        /// Backing field for Name. The getter turns a null value into an empty string.
        /// </summary>
        private string name;
    }
}
