/*
 * Describes one session recording: the connection, repository and log entry it belongs to, plus
 * duration, size, hash, start time and type, with the local file names kept out of XML. Values
 * without a property of their own live in the Attributes list. GetAttribute and SetAttribute give
 * one name-based text view over both: a name matching a public property of this class is converted
 * to and from text, and any other name goes to the list. CopyFrom copies the core values, and the
 * copy constructor adds the host, file names and a fresh attribute list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data.SQLite;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class SessionRecordingInfo
    {
        public SessionRecordingInfo()
        {
            RecordingType = SessionRecordingType.WebM;
            ConnectionID = string.Empty;
            RepositoryID = string.Empty;
            ConnectionLogID = string.Empty;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so the three IDs are stored exactly as
        /// given, null included.
        /// </summary>
        public SessionRecordingInfo(string connectionID, string repositoryID, string connectionLogID)
        {
            ConnectionID = connectionID;
            RepositoryID = repositoryID;
            ConnectionLogID = connectionLogID;
        }

        [DefaultValue("")]
        public string ConnectionID { get; set; }

        [DefaultValue("")]
        public string ConnectionLogID { get; set; }

        [DefaultValue(0)]
        public int Duration { get; set; }

        [DefaultValue(0)]
        public long FileSize { get; set; }

        public byte[] HashValue { get; set; }

        [DefaultValue(0)]
        public int ItemIndex { get; set; }

        [XmlIgnore]
        public string LocalDataFileName { get; set; }

        [XmlIgnore]
        public string LocalInfoFileName { get; set; }

        [DefaultValue(SessionRecordingType.WebM)]
        public SessionRecordingType RecordingType { get; set; }
        
        [DefaultValue("")]
        public string RepositoryID { get; set; }
        
        [DefaultValue(0)]
        public int StartTime { get; set; }
      
        /// <summary>
        /// A copy of info, its attributes included.
        /// </summary>
        public SessionRecordingInfo(SessionRecordingInfo info) : this()
        {
            // this() runs first, so the string IDs start empty. info must be non-null: CopyFrom
            // ignores null, but the lines below read its members directly.
            CopyFrom(info);
            RepositoryID = info.RepositoryID;
            Host = info.Host;
            LocalDataFileName = info.LocalDataFileName;
            LocalInfoFileName = info.LocalInfoFileName;
            // Each attribute is rebuilt as a new object, so editing the copy's list or its entries
            // leaves the source untouched. HashValue is different, since CopyFrom shares its
            // array.
            Attributes = info.Attributes.Select(a => new SessionRecordingAttribute { Name = a.Name, Value = a.Value }).ToList();
        }

        /// <summary>
        /// The values without a property of their own (storage type, destination, flags...).
        /// </summary>
        public List<SessionRecordingAttribute> Attributes { get; set; } = new List<SessionRecordingAttribute>();

        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// A value by name as text: a property of that name (HashValue in Base64, enums as their
        /// number), else the stored attribute; null when neither exists.
        /// </summary>
        public string GetAttribute(string name)
        {
            // Reflection looks only at typeof(SessionRecordingInfo), not the runtime type, so
            // subclass properties such as SessionRecordingDetail's Folder or ID are served from
            // Attributes. The lookup is case-sensitive, so "duration" also falls through to the
            // list, and the name Attributes is routed there too.
            var property = typeof(SessionRecordingInfo).GetProperty(name);
            if (property == null || property.Name == nameof(Attributes))
                return Attributes.FirstOrDefault(a => a.Name == name)?.Value;

            var value = property.GetValue(this);
            // Examples: Duration 90 gives "90"; HashValue {1,2,3} gives "AQID"; RecordingType
            // gives its underlying number, not its name; a null Host gives null. Invariant culture
            // keeps the text parseable the same way on any machine.
            return value switch
            {
                null => null,
                byte[] bytes => Convert.ToBase64String(bytes),
                Enum enumValue => Convert.ToInt32(enumValue).ToString(),
                _ => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
            };
        }

        /// <summary>
        /// Sets a value by name from its text, the reverse of GetAttribute.
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            var property = typeof(SessionRecordingInfo).GetProperty(name);
            // Unknown names, read-only properties and Attributes are stored as text. RemoveAll
            // first drops every entry of that name, so after the Add exactly one remains and it
            // sits at the end of the list.
            if (property == null || !property.CanWrite || property.Name == nameof(Attributes))
            {
                Attributes.RemoveAll(a => a.Name == name);
                Attributes.Add(new SessionRecordingAttribute { Name = name, Value = value });
                return;
            }

            var type = property.PropertyType;
            // The order matters. Strings take the value as is, even null, while for every other
            // type null or empty text yields null before any parse. byte[] expects Base64, and
            // enums accept a member name or the number GetAttribute produces. The rest go through
            // ChangeType, so "1024" for FileSize becomes 1024L. Malformed text throws from the
            // converter before SetValue, leaving the property unchanged.
            object converted = type == typeof(string) ? value
                : string.IsNullOrEmpty(value) ? null
                : type == typeof(byte[]) ? Convert.FromBase64String(value)
                : type.IsEnum ? Enum.Parse(type, value)
                : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            // A null result becomes the default for value types, so SetAttribute("Duration", "")
            // sets 0, while HashValue is set to null.
            property.SetValue(this, converted ?? (type.IsValueType ? Activator.CreateInstance(type) : null));
        }

        public void CopyFrom(SessionRecordingInfo info)
        {
            // A null source is ignored and the object keeps its current values.
            if (info == null)
                return;

            ConnectionID = info.ConnectionID;
            RepositoryID = info.RepositoryID;
            ConnectionLogID = info.ConnectionLogID;
            Duration = info.Duration;
            FileSize = info.FileSize;
            // The array reference is assigned, not duplicated, so both objects point at the same
            // hash bytes.
            HashValue = info.HashValue;
            ItemIndex = info.ItemIndex;
            RecordingType = info.RecordingType;
            StartTime = info.StartTime;
        }
    }
}
