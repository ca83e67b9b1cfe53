using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Entries.Property;
using Daldevel.Hub.Interoperability.Entities.Instances;
using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    public abstract class HubEntry : ISensitiveDataHolder
    {
        public PropCredential Credential { get; set; } = new PropCredential();

        protected HubEntry() { }

        protected HubEntry(AssetEntry assetEntry)
        {
            if (assetEntry == null)
                return;

            ID = assetEntry.ID;
            VaultID = assetEntry.ParentFolderID;
            EntryDefinitionKey = assetEntry.EntryDefinitionKey;

            Name = assetEntry.Name;
            Description = assetEntry.Description;

            Credential = new PropCredential()
            {
                Domain = assetEntry.Credentials.Domain,
                Password = assetEntry.Credentials.Password,
                Username = assetEntry.Credentials.Username,
                PasswordQuality = assetEntry.Credentials.PasswordQuality,
                passwordTemplateEnforcementEnum = (PasswordTemplateEnforcementEnum)assetEntry.Credentials.PasswordTemplateEnforcement,
                PasswrodTemplateSelectionEnum = (PasswordTemplateSelectionEnum)assetEntry.Credentials.PasswordTemplateSelection,
            };

            if (assetEntry.Credentials.PasswordTemplate != null)
                this.Credential.PasswordTemplateID = assetEntry.Credentials.PasswordTemplate.ID;

            if (assetEntry.Credentials.SourceEntry != null)
                this.Credential.SourceCredentialID = assetEntry.Credentials.SourceEntry.ID;

            Tags = assetEntry.Tags;
            SecurityRight = assetEntry.SecurityRightKeys;
        }

        protected HubEntry(AssetEntrySummary assetEntrySummary)
        {
            if (assetEntrySummary == null)
                return;

            ID = assetEntrySummary.ID;
            VaultID = assetEntrySummary.ParentFolderID;
            EntryDefinitionKey = assetEntrySummary.EntryDefinitionKey;

            Name = assetEntrySummary.Name;
            Description = assetEntrySummary.Description;
            Tags = assetEntrySummary.Tags;
        }

        public Guid? VaultID { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Documentation { get; set; }

        /// <summary>
        /// This is used to ensure the Entry object returned by Get() has the same type as the object sent for Set(), without needing to differentiate
        /// between a general entry and a derived entry on the server side. Thus, the correct properties will always be filtered on the client side only.
        /// </summary>
        public string EntryDefinitionKey { get; set; }

        public string[] Tags { get; set; }

        public string[] SecurityRight { get; set; }


        public virtual AssetEntry ToAsset()
        {
            this.UpdateDescription();


            var assetEntry = new AssetEntry()
            {
                Name = Name,
                EntryDefinitionKey = EntryDefinitionKey,
                ParentFolderID = VaultID,

                ID = ID,

                Tags = Tags,
                SecurityRightKeys = SecurityRight,

                Description = Description,
            };

            return assetEntry;
        }
        public virtual string UpdateDescription() => string.Empty;

        public virtual string GetEntryTypeName() => "";
        public virtual void Encrypt(HubInstance instance)
        {
        }
        public virtual void Decrypt(HubInstance instance)
        {
        }

        public AssetEntry ToAsset(AssetEntry assetEntryToUpdate)
        {
            AssetEntry assetEntryAllProperties = this.ToAsset();

            //Update all properties. Including here the correct entry type in EntryDefinitionKey
            assetEntryToUpdate.ID = ID;
            assetEntryToUpdate.ParentFolderID = VaultID;

            assetEntryToUpdate.EntryDefinitionKey = EntryDefinitionKey;
            assetEntryToUpdate.Name = Name;
            assetEntryToUpdate.Description = this.UpdateDescription();

            /* ##################################################################################################
               #####                            UPDATE CREDENTIALS FIELD                                    #####
               #################################################################################################*/
            //Set an entry as the source of credentials
            if ((Credential.SourceCredentialID != Guid.Empty))
            {
                assetEntryToUpdate.Credentials.Source = AssetCredentialsSource.Entry;
                AssetEntrySummary sourceEntry = new AssetEntrySummary()
                {
                    ID = Credential.SourceCredentialID,
                };
                assetEntryToUpdate.Credentials.SourceEntry = sourceEntry;
            }
            //Use the entry's own credentials
            else
            {
                assetEntryToUpdate.Credentials.Source = AssetCredentialsSource.InternalFields;

                assetEntryToUpdate.Credentials.Domain = Credential.Domain;
                assetEntryToUpdate.Credentials.Password = Credential.Password;
                assetEntryToUpdate.Credentials.Username = Credential.Username;
            }

            //Common credentials properties
            assetEntryToUpdate.Credentials.PasswordQuality = Credential.PasswordQuality;

            /* ##################################################################################################
               #####                        END UPDATE CREDENTIALS FIELD                                    #####
               #################################################################################################*/

            // Tags
            assetEntryToUpdate.Tags = Tags;

            //Add security Right
            assetEntryToUpdate.SecurityRightKeys = SecurityRight;

            //Add PasswordTemplateSelection
            assetEntryToUpdate.Credentials.PasswordTemplateSelection = (AssetPasswordTemplateSelection)Credential.PasswrodTemplateSelectionEnum;
            assetEntryToUpdate.Credentials.PasswordTemplateEnforcement = (AssetPasswordTemplateEnforcement)Credential.passwordTemplateEnforcementEnum;
            if (Credential.PasswrodTemplateSelectionEnum == PasswordTemplateSelectionEnum.UseSpecificDefinedTemplate && Credential.PasswordTemplateID != Guid.Empty)
                assetEntryToUpdate.Credentials.PasswordTemplate = new AssetPasswordTemplateSummary
                {
                    ID = Credential.PasswordTemplateID,
                };
            else
                assetEntryToUpdate.Credentials.PasswordTemplate = new AssetPasswordTemplateSummary
                {
                    ID = Guid.Empty,
                };

            if (assetEntryToUpdate.HasDocument)
            {
                //Set properties of documents
                assetEntryToUpdate.DocumentWithContent.Content = ((DocumentEntry)this).File;
                assetEntryToUpdate.DocumentWithContent.MediaType = ((DocumentEntry)this).MediaType;
                assetEntryToUpdate.DocumentWithContent.Filename = ((DocumentEntry)this).Filename;
            }

            var assetEntryToUpdatePropertiesList = assetEntryToUpdate.Properties.ToList();

            // For each HubEntry Properties we will look if we can found a corresponding attribute PropertyDefinitionKey on the HubEntryProperty
            //if a PropertyDefinitionKey attribute is found then we will update the AssetEntry with the HubEntry .
            // If no corresponding Property is found on AssetEntry, it is taken from the full property list when the value is set.
            GetType()
            .GetProperties()
            .Where(p => p.GetCustomAttribute<PropertyDefinitionKeyAttribute>() != null)
            .All(p =>
            {
                dynamic value = p.GetValue(this);

                var assetPropertiesToUpdate = assetEntryToUpdate.Properties.FirstOrDefault(pp =>
                {
                    return pp != null && pp.PropertyDefinitionKey == p.GetCustomAttribute<PropertyDefinitionKeyAttribute>()?.PropertyDefinitionKey;
                });

                if (assetPropertiesToUpdate != null)
                {
                    SetHubPropertyToAssetEntryProperty(value, ref assetPropertiesToUpdate);
                }
                ///////////////////////////////
                //Correct DateTime Min Value Bug
                ///////////////////////////////

                else if (value != null && (value?.GetType() != typeof(DateTime) || (value?.GetType() == typeof(DateTime) && value != DateTime.MinValue)))
                {
                    var assetEntryPropertiesToUpdate = assetEntryAllProperties.Properties.FirstOrDefault(ppp => ppp.PropertyDefinitionKey == p.GetCustomAttribute<PropertyDefinitionKeyAttribute>()?.PropertyDefinitionKey);

                    assetEntryToUpdatePropertiesList.Add(assetEntryPropertiesToUpdate);
                    assetEntryToUpdate.Properties = assetEntryToUpdatePropertiesList.ToArray();
                }
                return true;
            });


            //WORKAROUND FOR NOW
            //Embedded Type Properties are not supported by web interop
            //So if we find a SSH PortForward empty, we remove it
            if (assetEntryToUpdate.EntryDefinitionKey == "!SshPortForward")
            {
                assetEntryToUpdatePropertiesList.RemoveAt(assetEntryToUpdatePropertiesList.FindIndex(pf => pf.PropertyDefinitionKey == "!PortForwards"));
                var assetEmbeddedOrReferenceEntry = ((SSHPortForwardEntry)this).PortForwards.Select(portForward => new AssetEmbeddedOrReferencedEntry()
                {
                    EmbeddedEntry = portForward.ToEmbeddedEntry()
                }).ToList();

                assetEntryToUpdatePropertiesList.Add(new AssetProperty("!PortForwards", assetEmbeddedOrReferenceEntry.ToArray()));
            }

            if (assetEntryToUpdate.EntryDefinitionKey == "!SshTunnel")
            {
                assetEntryToUpdatePropertiesList.RemoveAt(assetEntryToUpdatePropertiesList.FindIndex(pf => pf.PropertyDefinitionKey == "!PortForward"));

                var assetEmbeddedOrReferenceEntry = new AssetEmbeddedOrReferencedEntry()
                {
                    EmbeddedEntry = ((SSHTunnelEntry)this).PortForward.ToEmbeddedEntry()
                };

                assetEntryToUpdatePropertiesList.Add(new AssetProperty("!PortForward", new[] { assetEmbeddedOrReferenceEntry }));
            }


            ///////////////////////////////
            //End Workaround
            ///////////////////////////////
            assetEntryToUpdate.Properties = assetEntryToUpdatePropertiesList.ToArray();

            return assetEntryToUpdate;
        }

        private void SetHubPropertyToAssetEntryProperty(dynamic propertyValue, ref AssetProperty assetPropertyToUpdate)
        {
            if (propertyValue != null)
            {
                if (propertyValue.GetType() == typeof(String))
                    assetPropertyToUpdate.StringValues = new string[1] { (string)propertyValue };
                else if (propertyValue.GetType() == typeof(Boolean))
                    assetPropertyToUpdate.BooleanValues = new bool[1] { (bool)propertyValue };
                else if (propertyValue.GetType() == typeof(DateTime))
                    assetPropertyToUpdate.DateValues = new DateTime[1] { (DateTime)propertyValue };
                else if (propertyValue.GetType() == typeof(long))
                    assetPropertyToUpdate.IntegerValues = new long[1] { (long)propertyValue };
                else if (System.Enum.IsDefined(propertyValue.GetType(), propertyValue))
                    assetPropertyToUpdate.IntegerValues = new long[1] { (long)propertyValue };
            }
        }


    }
}
