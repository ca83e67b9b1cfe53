// Stand-in for .NET Framework's System.Web.Services attributes and enums that the generated SOAP proxies
// carry (binding, per-method action and style, header members).
using System;

namespace System.Web.Services
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class WebServiceBindingAttribute : Attribute
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
    }
}

namespace System.Web.Services.Description
{
    public enum SoapBindingUse { Default, Encoded, Literal }
}

namespace System.Web.Services.Protocols
{
    public enum SoapParameterStyle { Default, Bare, Wrapped }

    public enum SoapHeaderDirection { In = 1, Out = 2, InOut = 3, Fault = 4 }

    /// <summary>The SOAP action and message shape of one proxy method.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SoapDocumentMethodAttribute : Attribute
    {
        public SoapDocumentMethodAttribute() { }

        public SoapDocumentMethodAttribute(string action) { Action = action; }

        public string Action { get; set; }
        public string RequestNamespace { get; set; }
        public string ResponseNamespace { get; set; }
        public string RequestElementName { get; set; }
        public string ResponseElementName { get; set; }
        public Description.SoapBindingUse Use { get; set; }
        public SoapParameterStyle ParameterStyle { get; set; }
        public string Binding { get; set; }
        public bool OneWay { get; set; }
    }

    /// <summary>Names the proxy member whose value travels as a SOAP header of the method.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SoapHeaderAttribute : Attribute
    {
        public SoapHeaderAttribute(string memberName) { MemberName = memberName; }

        public string MemberName { get; set; }
        public SoapHeaderDirection Direction { get; set; } = SoapHeaderDirection.In;
    }

    /// <summary>Base of the header classes a proxy sends.</summary>
    public abstract class SoapHeader
    {
    }

    /// <summary>A fault the server answered with.</summary>
    public class SoapException : Exception
    {
        public SoapException(string message, string code) : base(message) { Code = code; }

        public string Code { get; }
    }

    public class InvokeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        internal InvokeCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState)
        {
            Results = results;
        }

        public object[] Results { get; }
    }
}
