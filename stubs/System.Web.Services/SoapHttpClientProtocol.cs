// Stand-in for .NET Framework's System.Web.Services.Protocols.SoapHttpClientProtocol, the base of the core's
// generated SOAP proxies: SOAP 1.1 document/literal calls (wrapped or bare) over HttpClient, parameters and
// results through XmlSerializer, headers from the members that [SoapHeader] names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace System.Web.Services.Protocols
{
    public class SoapHttpClientProtocol : Component
    {
        private const string EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly Dictionary<object, CancellationTokenSource> pending = new Dictionary<object, CancellationTokenSource>();

        public string Url { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public ICredentials Credentials { get; set; }
        public int Timeout { get; set; } = 100000;
        public CookieContainer CookieContainer { get; set; }
        public IWebProxy Proxy { get; set; }
        public string UserAgent { get; set; }

        /// <summary>True when the service runs on this machine.</summary>
        protected bool IsLocalFileSystemWebService(string url)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;
            return uri.IsFile || uri.IsLoopback;
        }

        protected object[] Invoke(string methodName, object[] parameters) => Invoke(methodName, parameters, CancellationToken.None);

        protected void InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback) => InvokeAsync(methodName, parameters, callback, null);

        protected void InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback, object userState)
        {
            var context = SynchronizationContext.Current;
            var cts = new CancellationTokenSource();
            if (userState != null)
                lock (pending)
                {
                    if (pending.ContainsKey(userState))
                        throw new ArgumentException("userState is already used by a pending call.", nameof(userState));
                    pending[userState] = cts;
                }
            Task.Run(() =>
            {
                object[] results = null;
                Exception error = null;
                try { results = Invoke(methodName, parameters, cts.Token); }
                catch (Exception e) { error = e; }
                if (userState != null)
                    lock (pending) pending.Remove(userState);
                var args = new InvokeCompletedEventArgs(results, cts.IsCancellationRequested ? null : error, cts.IsCancellationRequested, userState);
                if (callback == null) return;
                if (context != null) context.Post(callback, args);
                else callback(args);
            });
        }

        public void CancelAsync(object userState)
        {
            if (userState == null) return;
            lock (pending)
                if (pending.TryGetValue(userState, out var cts)) cts.Cancel();
        }

        private object[] Invoke(string methodName, object[] parameters, CancellationToken token)
        {
            var methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.GetCustomAttribute<SoapDocumentMethodAttribute>() != null).ToList();
            var method = methods.FirstOrDefault(m => m.Name == methodName)
                ?? (int.TryParse(methodName, out var key) ? methods.FirstOrDefault(m => LoadsConstant(m, key)) : null)
                ?? throw new ArgumentException($"Method {methodName} is not a SOAP method of {GetType().Name}.", nameof(methodName));
            var soap = method.GetCustomAttribute<SoapDocumentMethodAttribute>();
            var binding = GetType().GetCustomAttribute<WebServiceBindingAttribute>();
            var requestNs = soap.RequestNamespace ?? binding?.Namespace ?? "http://tempuri.org/";
            var responseNs = soap.ResponseNamespace ?? requestNs;
            bool wrapped = soap.ParameterStyle != SoapParameterStyle.Bare;

            var request = WriteEnvelope(method, soap, parameters, requestNs, wrapped);
            var response = Send(soap.Action, request, token);
            if (soap.OneWay) return Array.Empty<object>();
            return ReadResults(method, soap, response, responseNs, wrapped);
        }

        /// <summary>
        /// Some generated proxies name their method through a string the code hides and reads by
        /// number; that accessor gives back the number itself, so the method meant is the SOAP method
        /// whose body loads that number (ldc.i4).
        /// </summary>
        private static bool LoadsConstant(MethodInfo method, int key)
        {
            var il = method.GetMethodBody()?.GetILAsByteArray();
            if (il == null) return false;
            var pattern = new byte[] { 0x20, (byte)key, (byte)(key >> 8), (byte)(key >> 16), (byte)(key >> 24) };
            for (int i = 0; i + pattern.Length <= il.Length; i++)
                if (il.AsSpan(i, pattern.Length).SequenceEqual(pattern)) return true;
            return false;
        }

        private string WriteEnvelope(MethodInfo method, SoapDocumentMethodAttribute soap, object[] parameters, string ns, bool wrapped)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("soap", "Envelope", EnvelopeNamespace);
                writer.WriteAttributeString("xmlns", "xsi", null, XmlSchema.Instance);
                writer.WriteAttributeString("xmlns", "xsd", null, XmlSchema.Namespace);
                var headers = method.GetCustomAttributes<SoapHeaderAttribute>().Where(h => (h.Direction & SoapHeaderDirection.In) != 0).ToList();
                if (headers.Count > 0)
                {
                    writer.WriteStartElement("Header", EnvelopeNamespace);
                    foreach (var header in headers)
                    {
                        var value = GetMember(header.MemberName, out var type);
                        if (value != null)
                            Serialize(writer, value, type, type.GetCustomAttribute<XmlRootAttribute>()?.ElementName ?? type.Name, type.GetCustomAttribute<XmlRootAttribute>()?.Namespace ?? ns);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("Body", EnvelopeNamespace);
                if (wrapped) writer.WriteStartElement(soap.RequestElementName ?? method.Name, ns);
                var infos = method.GetParameters().Where(p => !p.IsOut).ToArray();
                for (int i = 0; i < infos.Length && i < parameters.Length; i++)
                {
                    if (parameters[i] == null) continue;
                    var element = infos[i].GetCustomAttribute<XmlElementAttribute>();
                    Serialize(writer, parameters[i], infos[i].ParameterType.IsByRef ? infos[i].ParameterType.GetElementType() : infos[i].ParameterType,
                        string.IsNullOrEmpty(element?.ElementName) ? infos[i].Name : element.ElementName, element?.Namespace ?? ns, element?.DataType);
                }
                if (wrapped) writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void Serialize(XmlWriter writer, object value, Type type, string name, string ns, string dataType = null)
        {
            if (!string.IsNullOrEmpty(dataType) && (type.IsPrimitive || type == typeof(string) || type == typeof(byte[]) || type == typeof(DateTime)))
            {
                // a typed leaf (base64Binary, dateTime, ...) written as its own element
                writer.WriteStartElement(name, ns);
                writer.WriteString(type == typeof(byte[]) ? Convert.ToBase64String((byte[])value) : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteEndElement();
                return;
            }
            var serializer = new XmlSerializer(type, new XmlRootAttribute(name) { Namespace = ns });
            var names = new XmlSerializerNamespaces();
            names.Add(string.Empty, ns);
            serializer.Serialize(writer, value, names);
        }

        private XmlDocument Send(string action, string envelope, CancellationToken token)
        {
            if (string.IsNullOrEmpty(Url))
                throw new InvalidOperationException("The proxy has no Url.");
            var handler = new HttpClientHandler
            {
                UseDefaultCredentials = UseDefaultCredentials,
                Credentials = UseDefaultCredentials ? null : Credentials,
            };
            if (CookieContainer != null) handler.CookieContainer = CookieContainer;
            if (Proxy != null) { handler.Proxy = Proxy; handler.UseProxy = true; }
            using var client = new HttpClient(handler) { Timeout = Timeout <= 0 ? System.Threading.Timeout.InfiniteTimeSpan : TimeSpan.FromMilliseconds(Timeout) };
            using var message = new HttpRequestMessage(HttpMethod.Post, Url) { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
            message.Headers.TryAddWithoutValidation("SOAPAction", "\"" + action + "\"");
            if (!string.IsNullOrEmpty(UserAgent)) message.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
            using var response = client.Send(message, token);
            var text = response.Content.ReadAsStringAsync(token).GetAwaiter().GetResult();
            var document = new XmlDocument();
            try
            {
                document.LoadXml(text);
            }
            catch (XmlException)
            {
                response.EnsureSuccessStatusCode();
                throw new InvalidOperationException("The server answered with no SOAP message.");
            }
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("soap", EnvelopeNamespace);
            var fault = document.SelectSingleNode("/soap:Envelope/soap:Body/soap:Fault", names);
            if (fault != null)
                throw new SoapException(fault["faultstring"]?.InnerText ?? "SOAP fault", fault["faultcode"]?.InnerText);
            response.EnsureSuccessStatusCode();
            return document;
        }

        private object[] ReadResults(MethodInfo method, SoapDocumentMethodAttribute soap, XmlDocument document, string ns, bool wrapped)
        {
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("soap", EnvelopeNamespace);
            var body = document.SelectSingleNode("/soap:Envelope/soap:Body", names) as XmlElement
                ?? throw new InvalidOperationException("The server's answer has no SOAP body.");
            XmlElement container = body;
            if (wrapped)
                container = body.ChildNodes.OfType<XmlElement>().FirstOrDefault()
                    ?? throw new InvalidOperationException("The server's answer has no response element.");
            ReadHeaders(method, document, names);

            var slots = new List<(Type Type, string Name)>();
            if (method.ReturnType != typeof(void))
                slots.Add((method.ReturnType, method.ReturnParameter.GetCustomAttribute<XmlElementAttribute>()?.ElementName ?? method.Name + "Result"));
            foreach (var p in method.GetParameters().Where(p => p.IsOut || p.ParameterType.IsByRef))
                slots.Add((p.ParameterType.GetElementType(), p.GetCustomAttribute<XmlElementAttribute>()?.ElementName ?? p.Name));
            var elements = container.ChildNodes.OfType<XmlElement>().ToList();
            var results = new object[slots.Count];
            for (int i = 0; i < slots.Count; i++)
            {
                var element = elements.FirstOrDefault(e => e.LocalName == slots[i].Name) ?? (i < elements.Count ? elements[i] : null);
                if (element == null || element.GetAttribute("nil", XmlSchema.Instance) == "true") continue;
                var serializer = new XmlSerializer(slots[i].Type, new XmlRootAttribute(element.LocalName) { Namespace = element.NamespaceURI });
                using var reader = new XmlNodeReader(element);
                results[i] = serializer.Deserialize(reader);
            }
            return results;
        }

        private void ReadHeaders(MethodInfo method, XmlDocument document, XmlNamespaceManager names)
        {
            foreach (var header in method.GetCustomAttributes<SoapHeaderAttribute>().Where(h => (h.Direction & SoapHeaderDirection.Out) != 0))
            {
                GetMember(header.MemberName, out var type);
                var name = type.GetCustomAttribute<XmlRootAttribute>()?.ElementName ?? type.Name;
                var element = document.SelectSingleNode("/soap:Envelope/soap:Header", names)?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
                if (element == null) continue;
                using var reader = new XmlNodeReader(element);
                SetMember(header.MemberName, new XmlSerializer(type, new XmlRootAttribute(name) { Namespace = element.NamespaceURI }).Deserialize(reader));
            }
        }

        private object GetMember(string name, out Type type)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            if (GetType().GetProperty(name, flags) is PropertyInfo property) { type = property.PropertyType; return property.GetValue(this); }
            var field = GetType().GetField(name, flags) ?? throw new ArgumentException($"{GetType().Name} has no header member {name}.");
            type = field.FieldType;
            return field.GetValue(this);
        }

        private void SetMember(string name, object value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            if (GetType().GetProperty(name, flags) is PropertyInfo property) property.SetValue(this, value);
            else GetType().GetField(name, flags)?.SetValue(this, value);
        }

        private static class XmlSchema
        {
            public const string Namespace = "http://www.w3.org/2001/XMLSchema";
            public const string Instance = "http://www.w3.org/2001/XMLSchema-instance";
        }
    }
}
