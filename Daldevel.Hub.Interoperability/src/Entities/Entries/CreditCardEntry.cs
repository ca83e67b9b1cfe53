/*
 * Maps a payment-card record between AssetEntry and typed fields, including two dates. The
 * AssetEntry constructor reads the text keys from StringValues and the two date keys from
 * DateValues. ToAsset writes them back, marking the number, codes, password and PIN as Secret and
 * the owner, type, phones and bank as plain String. UpdateDescription builds a masked label from
 * the card number.
 */
using System;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Serializers;
using Daldevel.Hub.Interoperability.Attributes;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!CreditCard")]
    public class CreditCardEntry : HubEntry
    {
        [PropertyDefinitionKey(PropertyDefinitionKey = "!CardOwner")]
        public string CardOwner { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!CardType")]
        public string CardType { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!CardNumber")]
        public string CardNumber { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!ValidationCode")]
        public string ValidationCode { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Password")]
        public string Password { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!PIN")]
        public string PIN { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SecureCode")]
        public string SecureCode { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!VerifiedBy")]
        public string VerifiedBy { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!CustomerPhone")]
        public string CustomerPhone { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IssuingBank")]
        public string IssuingBank { get; set; }
        
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IntlPhone")]
        public string InternationalPhone { get; set; }

        /// <summary>
        /// DateTime defaults to MinValue, which ToAsset treats as not set. A card read from an
        /// asset without "!ValidFrom" therefore keeps MinValue and is saved without that property.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!ValidFrom")]
        public DateTime ValidFrom { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ValidUntil")]
        public DateTime ValidUntil { get; set; }

        public CreditCardEntry() : base()
        {
            // The key comes from the class attribute, so for this class it is "!CreditCard".
            EntryDefinitionKey = ((EntryDefinitionKeyAttribute)GetType().GetCustomAttribute(typeof(EntryDefinitionKeyAttribute))).EntryDefinitionKey;
        }

        public CreditCardEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {

        }

        public CreditCardEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // Keys outside this list are ignored, and for a repeated key the later value is kept.
            // Assignment follows the asset's property order, not the order of the cases.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!CardType":
                        // First() throws on an empty value list and stops construction. Only the
                        // first of several values is kept.
                        CardType = p.StringValues.First();
                        break;
                    case "!CardOwner":
                        CardOwner = p.StringValues.First();
                        break;
                    case "!CardNumber":
                        CardNumber = p.StringValues.First();
                        break;
                    case "!ValidationCode":
                        ValidationCode = p.StringValues.First();
                        break;
                    case "!ValidFrom":
                        // Both dates come from DateValues rather than StringValues, and ToAsset
                        // writes them back with the DateOnly type.
                        ValidFrom = p.DateValues.First();
                        break;
                    case "!ValidUntil":
                        ValidUntil = p.DateValues.First();
                        break;
                    case "!Password":
                        Password = p.StringValues.First();
                        break;
                    case "!PIN":
                        PIN = p.StringValues.First();
                        break;
                    case "!SecureCode":
                        SecureCode = p.StringValues.First();
                        break;
                    case "!VerifiedBy":
                        VerifiedBy = p.StringValues.First();
                        break;
                    case "!CustomerPhone":
                        CustomerPhone = p.StringValues.First();
                        break;
                    case "!IssuingBank":
                        IssuingBank = p.StringValues.First();
                        break;
                    case "!IntlPhone":
                        InternationalPhone = p.StringValues.First();
                        break;
                    default:
                        break;
                }
                return true;
            });
        }

        public override string GetEntryTypeName()
        {
            // The label "Credit Card" contains a space and is distinct from the "!CreditCard"
            // storage key.
            return "Credit Card";
        }

        public override AssetEntry ToAsset()
        {
            AssetEntry entryToSave = base.ToAsset();

            var ps = new System.Collections.Generic.List<AssetProperty>();

            ps.Add(new AssetProperty("!CardOwner", AssetPropertyType.String, CardOwner));
            ps.Add(new AssetProperty("!CardType", AssetPropertyType.String, CardType));
            // The six keys from card number through verified-by are written as Secret, and the
            // rest as String. Moving a field between the two groups changes the type stored with
            // it.
            ps.Add(new AssetProperty("!CardNumber", AssetPropertyType.Secret, CardNumber));
            ps.Add(new AssetProperty("!ValidationCode", AssetPropertyType.Secret, ValidationCode));
            ps.Add(new AssetProperty("!Password", AssetPropertyType.Secret, Password));
            ps.Add(new AssetProperty("!PIN", AssetPropertyType.Secret, PIN));
            ps.Add(new AssetProperty("!SecureCode", AssetPropertyType.Secret, SecureCode));
            ps.Add(new AssetProperty("!VerifiedBy", AssetPropertyType.Secret, VerifiedBy));
            ps.Add(new AssetProperty("!CustomerPhone", AssetPropertyType.String, CustomerPhone));
            ps.Add(new AssetProperty("!IssuingBank", AssetPropertyType.String, IssuingBank));
            ps.Add(new AssetProperty("!IntlPhone", AssetPropertyType.String, InternationalPhone));

            // Dates are appended last, and only when set. The array holds eleven properties with
            // no dates, twelve with one and thirteen with both.
            if (ValidFrom != DateTime.MinValue)
                ps.Add(new AssetProperty("!ValidFrom", AssetPropertyType.DateOnly, ValidFrom));
            if (ValidUntil != DateTime.MinValue)
                ps.Add(new AssetProperty("!ValidUntil", AssetPropertyType.DateOnly, ValidUntil));

            // The new array replaces any properties base.ToAsset set.
            entryToSave.Properties = ps.ToArray();

            return entryToSave;
        }

        public override string UpdateDescription()
        {
            // A null or empty number clears Description as well as returning "".
            if (string.IsNullOrEmpty(CardNumber))
                return Description = "";
            
            // The last four characters are dropped and "****" is appended, so the leading part
            // stays visible: "123456789" (9 characters) becomes "12345****". A number of four
            // characters or fewer becomes just "****".
            return Description = CardNumber.Length > 4 ? CardNumber.Remove(CardNumber.Length - 4, 4) + "****" : "****";
        }
    }
}
