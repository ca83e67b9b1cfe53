namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {
    // The web service's result and data types that the proxy and its reader name, with the members
    // they read (missing from the generated reference). Each result carries the server's error
    // messages; an empty Errors array means success.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GenericResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class WebServiceResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SearchSecretsResult {
        public string[] Errors { get; set; }
        public SecretSummary[] SecretSummaries { get; set; }
    }

    /// <summary>A secret as searches list it.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SecretSummary {
        public int SecretId { get; set; }
        public string SecretName { get; set; }
        public int SecretTypeId { get; set; }
        public string SecretTypeName { get; set; }
        public int FolderId { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetSecretsByFieldValueResult {
        public string[] Errors { get; set; }
        public Secret[] Secrets { get; set; }
    }

    /// <summary>A secret, or the error (with its code) that withholds it.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetSecretResult {
        public string[] Errors { get; set; }
        public SecretError SecretError { get; set; }
        public Secret Secret { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SecretError {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>The answer sent back for an error code that asks for one (a required comment).</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class CodeResponse {
        public string ErrorCode { get; set; }
        public string Comment { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FileDownloadResult {
        public string[] Errors { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] FileAttachment { get; set; }
        public string FileName { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SecretPermissions {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetTicketSystemsResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetSitesResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class CreateFolderResult {
        public string[] Errors { get; set; }
        public Folder Folder { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public abstract class FolderExtendedResultBase {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedCreateResult : FolderExtendedResultBase {
        public FolderExtended Folder { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedGetResult : FolderExtendedResultBase {
        public FolderExtended Folder { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedUpdateResult : FolderExtendedResultBase {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedGetNewResult : FolderExtendedResultBase {
        public FolderExtended Folder { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedGetNewRequest {
        public string FolderName { get; set; }
        public int ParentFolderId { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class AdditionalDependencyInfoJson {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class UserScript {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SqlScriptArgument2 {
    }
}
