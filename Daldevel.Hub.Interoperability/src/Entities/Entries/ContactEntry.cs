/*
 * Maps a contact record between AssetEntry and twenty typed fields, each tagged with the property
 * key it is stored under. The AssetEntry constructor copies the known keys into fields, and
 * ToAsset writes all twenty back in a fixed order. Each key string therefore appears in the
 * attribute, in the switch and in ToAsset, and all three must match for a value to round-trip.
 * UpdateDescription sets the description from the job title.
 */
using System;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Serializers;
using Daldevel.Hub.Interoperability.Attributes;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!Contact")]
    public class ContactEntry : HubEntry
    {
        [PropertyDefinitionKey(PropertyDefinitionKey = "!FirstName")]
        public string FirstName { get; set; }

        /// <summary>
        /// Gender is stored as an integer selector rather than as text. It is read from
        /// IntegerValues, written with the SelectorInteger type, and stays 0 when the asset has no
        /// "!Gender".
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Gender")]
        public Int64 Gender { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!MiddleName")]
        public string MiddleName { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Prefix")]
        public string Prefix { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!LastName")]
        public string LastName { get; set; }

        /// <summary>
        /// JobTitle starts as an empty string rather than null, so UpdateDescription yields "" on a
        /// new contact.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!JobTitle")]
        public string JobTitle { get; set; } = "";
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!CustomerNum")]
        public string CustomerNum { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Company")]
        public string Company { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Address")]
        public string Address { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!City")]
        public string City { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!State")]
        public string State { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!ZipCode")]
        public string ZipCode { get; set; }
        
        /// <summary>
        /// New contacts default to "US". A "!Country" property read from an asset replaces it,
        /// while an asset without one leaves "US" in place.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Country")]
        public string Country { get; set; } = "US";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Email")]
        public string Email { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!HomePhone")]
        public string HomePhone { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!WorkPhone")]
        public string WorkPhone { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Mobile")]
        public string Mobile { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Fax")]
        public string Fax { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Skype")]
        public string Skype { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Website")]
        public string Website { get; set; }

        public ContactEntry() : base()
        {
            // Only this parameterless constructor sets the definition key from the class attribute
            // ("!Contact"). The other two constructors leave it to the base class.
            EntryDefinitionKey = ((EntryDefinitionKeyAttribute)GetType().GetCustomAttribute(typeof(EntryDefinitionKeyAttribute))).EntryDefinitionKey;
        }

        /// <summary>
        /// Builds from summary data only and reads no properties. Every field keeps its default:
        /// Country "US", JobTitle "", Gender 0 and the rest null.
        /// </summary>
        public ContactEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {

        }

        /// <summary>
        /// Property initializers run before the base constructor and this body, so any field whose
        /// key is absent from assetEntry keeps its initializer value.
        /// </summary>
        public ContactEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // Keys not named below fall through to default and are ignored. When a key appears
            // twice, the later value wins.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!FirstName":
                        // Each case reads only the first value. First() throws
                        // InvalidOperationException on an empty list, which aborts the whole
                        // constructor.
                        FirstName = p.StringValues.First();
                        break;
                    case "!Gender":
                        // "!Gender" is read from IntegerValues, matching the SelectorInteger type
                        // that ToAsset writes it with. Every other key here uses StringValues.
                        Gender = p.IntegerValues.First();
                        break;
                    case "!MiddleName":
                        MiddleName = p.StringValues.First();
                        break;
                    case "!Prefix":
                        Prefix = p.StringValues.First();
                        break;
                    case "!LastName":
                        LastName = p.StringValues.First();
                        break;
                    case "!JobTitle":
                        JobTitle = p.StringValues.First();
                        break;
                    case "!CustomerNum":
                        CustomerNum = p.StringValues.First();
                        break;
                    case "!Company":
                        Company = p.StringValues.First();
                        break;
                    case "!Address":
                        Address = p.StringValues.First();
                        break;
                    case "!City":
                        City = p.StringValues.First();
                        break;
                    case "!State":
                        State = p.StringValues.First();
                        break;
                    case "!ZipCode":
                        ZipCode = p.StringValues.First();
                        break;
                    case "!Country":
                        Country = p.StringValues.First();
                        break;
                    case "!Email":
                        Email = p.StringValues.First();
                        break;
                    case "!HomePhone":
                        HomePhone = p.StringValues.First();
                        break;
                    case "!WorkPhone":
                        WorkPhone = p.StringValues.First();
                        break;
                    case "!Mobile":
                        Mobile = p.StringValues.First();
                        break;
                    case "!Fax":
                        Fax = p.StringValues.First();
                        break;
                    case "!Skype":
                        Skype = p.StringValues.First();
                        break;
                    case "!Website":
                        Website = p.StringValues.First();
                        break;
                    default:
                        break;
                }
                return true;
            });
        }

        public override string GetEntryTypeName()
        {
            // Returns a fixed label, which is distinct from the "!Contact" definition key used in
            // storage.
            return "Contact";
        }

        public override AssetEntry ToAsset()
        {
            AssetEntry entryToSave = base.ToAsset();

            // Every field is written even when it is null or empty. The result therefore always
            // holds twenty properties in this order, whatever keys the source asset carried.
            var ps = new System.Collections.Generic.List<AssetProperty>();

            ps.Add(new AssetProperty("!FirstName", AssetPropertyType.String, FirstName));
            ps.Add(new AssetProperty("!Gender", AssetPropertyType.SelectorInteger, Gender));
            ps.Add(new AssetProperty("!MiddleName", AssetPropertyType.String, MiddleName));
            ps.Add(new AssetProperty("!Prefix", AssetPropertyType.String, Prefix));
            ps.Add(new AssetProperty("!LastName", AssetPropertyType.String, LastName));
            ps.Add(new AssetProperty("!JobTitle", AssetPropertyType.String, JobTitle));
            ps.Add(new AssetProperty("!CustomerNum", AssetPropertyType.String, CustomerNum));
            ps.Add(new AssetProperty("!Company", AssetPropertyType.String, Company));
            ps.Add(new AssetProperty("!Address", AssetPropertyType.String, Address));
            ps.Add(new AssetProperty("!City", AssetPropertyType.String, City));
            ps.Add(new AssetProperty("!State", AssetPropertyType.String, State));
            ps.Add(new AssetProperty("!ZipCode", AssetPropertyType.String, ZipCode));
            ps.Add(new AssetProperty("!Country", AssetPropertyType.String, Country));

            ps.Add(new AssetProperty("!Email", AssetPropertyType.String, Email));
            ps.Add(new AssetProperty("!HomePhone", AssetPropertyType.String, HomePhone));
            ps.Add(new AssetProperty("!WorkPhone", AssetPropertyType.String, WorkPhone));
            ps.Add(new AssetProperty("!Mobile", AssetPropertyType.String, Mobile));
            ps.Add(new AssetProperty("!Fax", AssetPropertyType.String, Fax));
            ps.Add(new AssetProperty("!Skype", AssetPropertyType.String, Skype));
            ps.Add(new AssetProperty("!Website", AssetPropertyType.String, Website));

            // The new array replaces whatever properties base.ToAsset set.
            entryToSave.Properties = ps.ToArray();

            return entryToSave;
        }

        public override string UpdateDescription()
        {
            // The description is the job title alone, not any of the name fields. Assignment and
            // return happen in one step, so the caller receives the new Description.
            return Description = JobTitle;
        }
    }
}
