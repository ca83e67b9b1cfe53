/*
 * Holds one property value of an asset entry, identified by a definition key. The value sits in
 * whichever typed array fits: booleans, dates, integers, strings or nested entries. Each typed
 * constructor chains to the key-only constructor, which sets SafeProperty to empty and
 * HasSensitiveData to false, and then sets the type and one value array. IsSensitive is derived
 * from the Sensitive flag in PropertyTypeID. CloneForSerialization deep-copies nested entries
 * through their own clone method but shares the other arrays, and the ShouldSerialize methods keep
 * null or empty arrays out of serialized output.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator]
    public class AssetProperty : ICloneableForSerialization
    {
        public AssetProperty()
            : this(String.Empty)
        {
        }

        public AssetProperty(string propertyDefinitionKey)
        {
            PropertyDefinitionKey = propertyDefinitionKey;
            SafeProperty = String.Empty;
            HasSensitiveData = false;
        }

        public AssetProperty(string propertyDefinitionKey, AssetPropertyType propertyTypeID)
            : this(propertyDefinitionKey)
        {
            PropertyTypeID = propertyTypeID;
        }

        /// <summary>
        /// Overload resolution prefers a non-params overload. So a call with only a key and a type
        /// binds to the two-argument constructor, not to one of these, and every value array stays
        /// null.
        /// </summary>
        public AssetProperty(string propertyDefinitionKey, AssetPropertyType propertyTypeID, params bool[] values)
            : this(propertyDefinitionKey, propertyTypeID)
        {
            BooleanValues = values;
        }

        public AssetProperty(string propertyDefinitionKey, AssetPropertyType propertyTypeID, params DateTime[] values)
            : this(propertyDefinitionKey, propertyTypeID)
        {
            DateValues = values;
        }

        /// <summary>
        /// No PropertyTypeID is set here, so it stays null and IsSensitive reports false.
        /// </summary>
        public AssetProperty(string propertyDefinitionKey, params AssetEmbeddedOrReferencedEntry[] values)
            : this(propertyDefinitionKey)
        {
            Entries = values;
        }

        public AssetProperty(string propertyDefinitionKey, AssetPropertyType propertyTypeID, params long[] values)
            : this(propertyDefinitionKey, propertyTypeID)
        {
            IntegerValues = values;
        }

        public AssetProperty(string propertyDefinitionKey, AssetPropertyType propertyTypeID, params string[] values)
            : this(propertyDefinitionKey, propertyTypeID)
        {
            StringValues = values;
        }

        public bool[] BooleanValues { get; set; }
        public DateTime[] DateValues { get; set; }
        public AssetEmbeddedOrReferencedEntry[] Entries { get; set; }

        [DefaultValue(false)]
        public bool HasSensitiveData { get; set; }

        public long[] IntegerValues { get; set; }

        /// <summary>
        /// Tests the Sensitive bit with a mask, so a type that combines Sensitive with other flags
        /// still counts as sensitive. A null PropertyTypeID gives false.
        /// </summary>
        public bool IsSensitive
        {
            get
            {
                if (PropertyTypeID.HasValue)
                {
                    return ((PropertyTypeID.Value & AssetPropertyType.Sensitive) == AssetPropertyType.Sensitive);
                }
                return false;
            }
        }

        [DefaultValue("")]
        public string PropertyDefinitionKey { get; set; }
        public AssetPropertyType? PropertyTypeID { get; set; }

        [DefaultValue("")]
        public string SafeProperty { get; set; }
        public string[] StringValues { get; set; }

        /// <summary>
        /// Nested entries are cloned one by one, with null slots kept in place. A null or empty
        /// Entries gives null in the copy.
        /// </summary>
        public AssetProperty CloneForSerialization(bool ignoreImmutableProperties)
        {
            AssetEmbeddedOrReferencedEntry[] values = null;

            if ((Entries?.Length ?? 0) > 0)
            {
                values = new AssetEmbeddedOrReferencedEntry[Entries.Length];
                for (int i = 0; i < Entries.Length; i++)
                {
                    var value = Entries[i];
                    if (value != null)
                    {
                        value = value.CloneForSerialization(ignoreImmutableProperties);
                    }
                    values[i] = value;
                }
            }
            // The boolean, date, integer and string arrays are assigned by reference, so the copy
            // and the original share those array instances. HasSensitiveData is not copied and
            // stays false from the constructor.
            return new AssetProperty()
            {
                BooleanValues = this.BooleanValues,
                DateValues = this.DateValues,
                Entries = values,
                IntegerValues = this.IntegerValues,
                PropertyDefinitionKey = this.PropertyDefinitionKey,
                PropertyTypeID = this.PropertyTypeID,
                StringValues = this.StringValues,
                SafeProperty = this.SafeProperty
            };
        }

        /// <summary>
        /// Each ShouldSerialize method returns false for both null and zero-length arrays, so
        /// serializers that honor the convention leave out either case.
        /// </summary>
        public bool ShouldSerializeBooleanValues()
        {
            return (BooleanValues?.Length ?? 0) > 0;
        }

        public bool ShouldSerializeDateValues()
        {
            return (DateValues?.Length ?? 0) > 0;
        }

        public bool ShouldSerializeEntries()
        {
            return (Entries?.Length ?? 0) > 0;
        }

        public bool ShouldSerializeIntegerValues()
        {
            return (IntegerValues?.Length ?? 0) > 0;
        }

        public bool ShouldSerializeStringValues()
        {
            return (StringValues?.Length ?? 0) > 0;
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
