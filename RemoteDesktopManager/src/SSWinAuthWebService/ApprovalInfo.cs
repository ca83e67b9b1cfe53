namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService {
    [System.Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "urn:thesecretserver.com")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.6.79.0")]
    [System.Diagnostics.DebuggerStepThrough]
    public class ApprovalInfo {
        public SecretAccessRequestStatus Status { get; set; }
        public string Responder { get; set; }
        public System.DateTime ResponseDate { get; set; }
        public string ResponseComment { get; set; }
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public System.Nullable<System.DateTime> ExpirationDate { get; set; }
    }

    [System.Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "urn:thesecretserver.com")]
    public enum SecretAccessRequestStatus {
        Pending,
        Approved,
        Denied,
        Canceled,
    }

    /// <summary>
    /// Base of the results that carry only the server's error messages.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class GenericResult {
        public string[] Errors { get; set; }
    }
}
