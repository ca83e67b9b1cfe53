namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    // The web service's result and data types that the proxy and its readers name, with the members
    // they read (missing from the generated reference). Each result carries the server's error
    // messages; an empty Errors array means success.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class WebServiceResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class RequestApprovalResult : GenericResult {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class TokenIsValidResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class ImpersonateResult {
        public string[] Errors { get; set; }
        public string Token { get; set; }
    }

    /// <summary>Whether a secret is checked out, and by whom for how long.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetCheckOutStatusResult {
        public string[] Errors { get; set; }
        public bool IsCheckedOut { get; set; }
        public int CheckOutUserId { get; set; }
        public string CheckOutUserDisplayName { get; set; }
        public int CheckOutMinutesRemaining { get; set; }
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

    /// <summary>One field of a secret.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SecretItem {
        public string Value { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public int? Id { get; set; }
        public string FieldName { get; set; }
        public bool IsFile { get; set; }
        public bool IsPassword { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SecretSettings {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class Permission {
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

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class AddSecretResult {
        public string[] Errors { get; set; }
        public Secret Secret { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetSecretTemplateFieldsResult {
        public string[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class User {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class UserScript {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SqlScriptArgument2 {
    }

    /// <summary>The signed-in user, as WhoAmI answers.</summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class UserInfoResult {
        public string[] Errors { get; set; }
        public int UserId { get; set; }
        public string DisplayName { get; set; }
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
    public class SearchFolderResult {
        public string[] Errors { get; set; }
        public Folder[] Folders { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderExtended))]
    public class Folder {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentFolderId { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtended : Folder {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderExtendedGetNewResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderExtendedUpdateResult))]
    public abstract class FolderExtendedResultBase {
        public string[] Errors { get; set; }
    }
}
