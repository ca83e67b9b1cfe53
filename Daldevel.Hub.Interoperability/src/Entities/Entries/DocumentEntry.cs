/*
 * Maps a file attachment between AssetEntry and a byte array with a file name, extension and media
 * type. Reading accepts either the Base64-text Document form or the raw-bytes DocumentWithContent
 * form. Writing picks one of the two based on the major version in ServerInformation. Encrypt and
 * Decrypt transform the whole byte array through the HubInstance.
 */
using System;
using System.Reflection;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Daldevel.Hub.Interoperability.Attributes;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!Document")]
    public class DocumentEntry : HubEntry
    {
        public new AssetServerInformation ServerInformation { get; set; } = new AssetServerInformation()
        {
            IsEnabled = false,
            Version = "2.0.0.0"
        };

        public DocumentEntry() : base()
        {
            EntryDefinitionKey = ((EntryDefinitionKeyAttribute)GetType().GetCustomAttribute(typeof(EntryDefinitionKeyAttribute))).EntryDefinitionKey;
        }

        public DocumentEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {

        }

        public DocumentEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // Document is checked first, so when both forms are present the raw-bytes form is
            // ignored. A null Content leaves File null.
            if (assetEntry.Document != null)
            {
                MediaType = assetEntry.Document.MediaType;
                Filename = assetEntry.Document.Filename;
                Extension = assetEntry.Document.Extension;
                if (assetEntry.Document.Content != null)
                {
                    File = Convert.FromBase64String(assetEntry.Document.Content);
                }

            }
            else if (assetEntry.DocumentWithContent != null)
            {
                MediaType = assetEntry.DocumentWithContent.MediaType;
                Filename = assetEntry.DocumentWithContent.Filename;
                File = assetEntry.DocumentWithContent.Content;
                // GetExtension keeps the dot, so "report.pdf" gives ".pdf"; ToAsset strips the dot
                // later.
                Extension = System.IO.Path.GetExtension(Filename) ?? "";
            }
        }
        
        public DocumentEntry(AssetDocument assetDocument, AssetServerInformation serverInformation)
        {
            MediaType = assetDocument.MediaType;
            Filename = assetDocument.Filename;
            Extension = assetDocument.Extension;
            // Content must be non-null, valid Base64 here, because this constructor decodes it
            // without a null check.
            File = Convert.FromBase64String(assetDocument.Content);
            ServerInformation = serverInformation;
        }

        public string Extension { get; set; }

        public byte[] File { get; set; }

        public string Filename { get; set; }
        
        internal string MediaType { get; set; }

        public override void Encrypt(HubInstance instance)
        {
            File = instance.EncryptFile(File);
        }
        public override void Decrypt(HubInstance instance)
        {
            File = instance.DecryptFile(File);
        }

        public override string GetEntryTypeName()
        {
            return "Document";
        }

        public override AssetEntry ToAsset()
        {
            AssetEntry entryToSave = base.ToAsset();

            if (MediaType != "")
            {
                // A non-empty MediaType is replaced by the type looked up from Extension, while an
                // empty one is kept as it is.
                MediaType = DocumentHelper.GetMimeType(Extension);
            }
            entryToSave.ImageKey = DocumentHelper.GetDocumentImageKey(Extension);
            // The stored file name is rebuilt from Name and Extension with leading dots removed,
            // so Name "report" with ".pdf" or "pdf" gives "report.pdf". Extension must be non-null
            // here.
            Filename = Name + "." + Extension.TrimStart(new char[] { '.' });

            // A major version below 2 gets the older form with raw bytes. Otherwise the content
            // travels as Base64 text with its byte count in Size, and a null File sends metadata
            // only.
            if (ServerInformation.GetMajorServerVersion() < 2)
            {
                entryToSave.DocumentWithContent = new AssetDocumentWithContent()
                {
                    Content = File,
                    MediaType = MediaType,
                    Filename = Filename,
                };
            }
            else
            {
                entryToSave.Document = new AssetDocument()
                {
                    Filename = Filename,
                    MediaType = MediaType
                };

                if (File != null)
                {
                    entryToSave.Document.Content = System.Convert.ToBase64String(File);
                    entryToSave.Document.Size = File.Length;
                }
            }

            return entryToSave;
        }
    }
}
