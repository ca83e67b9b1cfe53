using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The power actions of the Intel AMT menu: hard on, hard off, power cycle (optionally into BIOS setup, a PXE
    /// boot or a redirected CD/floppy), and reset.
    /// </summary>
    public enum PowerState
    {
        PowerOnHard,
        PowerOffHard,
        PowerCycleOffHard,
        PowerCycleOffHardWithBiosSetup,
        PowerCycleOffHardWithUsbPxe,
        PowerCycleOffHardWithUsbCdRom,
        PowerCycleOffHardWithUsbFloppy,
        Reset
    }

    /// <summary>
    /// Sends power requests to the AMT firmware of an entry's host over WS-Management (digest authentication,
    /// port 16992, or 16993 with TLS), with the entry's Intel AMT credentials.
    /// </summary>
    public static class IntelAMTManager
    {
        static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace A = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        static readonly XNamespace W = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        const string Cim = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/";
        const string BootSettingData = "http://intel.com/wbem/wscim/1/amt-schema/1/AMT_BootSettingData";
        const string BootConfiguration = "Intel(r) AMT: Boot Configuration 0";

        public static bool RequestPowerStateChange(Connection connection, PowerState powerState, string caption)
        {
            if (connection == null)
                return false;
            var tools = connection.Tools;
            string userName = tools.IntelAMTUserName, password = tools.IntelAMTPassword;
            if (tools.IntelAMTPromptForCredentials || tools.IntelAMTCredentialSource == ToolCredentialSource.Prompt)
            {
                var prompted = new ToolConnection();
                if (!SessionToolManager.PromptForIntelAMTCredentials(tools, prompted))
                    return false;
                userName = prompted.IntelAMTUserName;
                password = prompted.IntelAMTPassword;
            }
            else if (tools.IntelAMTCredentialSource != ToolCredentialSource.None && tools.IntelAMTCredentialSource != ToolCredentialSource.Custom)
            {
                if (!SessionToolManager.PrepareCredentials(connection, tools.IntelAMTCredentialSource))
                    return false;
                userName = tools.PreparedUserName;
                password = tools.PreparedPassword;
            }
            bool tls = tools.IntelAMTWebSecurityType == IntelAMTWebSecurityType.Https;
            var uri = $"{(tls ? "https" : "http")}://{connection.Host}:{(tls ? 16993 : 16992)}/wsman";
            try
            {
                using var client = new HttpClient(new HttpClientHandler { Credentials = new NetworkCredential(userName, password), PreAuthenticate = true });
                if (powerState >= PowerState.PowerCycleOffHardWithBiosSetup && powerState <= PowerState.PowerCycleOffHardWithUsbFloppy)
                    SetNextBoot(client, uri, powerState);
                var state = powerState switch { PowerState.PowerOnHard => 2, PowerState.PowerOffHard => 8, PowerState.Reset => 10, _ => 5 };
                var input = new XElement(XName.Get("RequestPowerStateChange_INPUT", Cim + "CIM_PowerManagementService"),
                    new XElement(XName.Get("PowerState", Cim + "CIM_PowerManagementService"), state),
                    Reference(XName.Get("ManagedElement", Cim + "CIM_PowerManagementService"), Cim + "CIM_ComputerSystem", ("CreationClassName", "CIM_ComputerSystem"), ("Name", "ManagedSystem")));
                Invoke(client, uri, Cim + "CIM_PowerManagementService", "RequestPowerStateChange", input);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                Kernel.UIService.ShowErrorMessage(caption, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the one-time boot of the next power cycle: BIOS setup or an IDE-redirected CD/floppy through the
        /// boot setting data, PXE through the boot order; then makes that configuration the next boot's.
        /// </summary>
        static void SetNextBoot(HttpClient client, string uri, PowerState powerState)
        {
            if (powerState == PowerState.PowerCycleOffHardWithUsbPxe)
            {
                var order = new XElement(XName.Get("ChangeBootOrder_INPUT", Cim + "CIM_BootConfigSetting"),
                    Reference(XName.Get("Source", Cim + "CIM_BootConfigSetting"), Cim + "CIM_BootSourceSetting", ("InstanceID", "Intel(r) AMT: Force PXE Boot")));
                Invoke(client, uri, Cim + "CIM_BootConfigSetting", "ChangeBootOrder", order, ("InstanceID", BootConfiguration));
            }
            else
            {
                var data = Send(client, uri, "http://schemas.xmlsoap.org/ws/2004/09/transfer/Get", BootSettingData, null).Element(S + "Body").Elements().First();
                XNamespace ns = BootSettingData;
                void Set(string name, object value) => (data.Element(ns + name) ?? Add(data, ns + name)).Value = value.ToString().ToLowerInvariant();
                Set("BIOSSetup", powerState == PowerState.PowerCycleOffHardWithBiosSetup);
                Set("UseIDER", powerState != PowerState.PowerCycleOffHardWithBiosSetup);
                if (powerState != PowerState.PowerCycleOffHardWithBiosSetup)
                    Set("IDERBootDevice", powerState == PowerState.PowerCycleOffHardWithUsbCdRom ? 1 : 0);
                Send(client, uri, "http://schemas.xmlsoap.org/ws/2004/09/transfer/Put", BootSettingData, data);
            }
            var role = new XElement(XName.Get("SetBootConfigRole_INPUT", Cim + "CIM_BootService"),
                Reference(XName.Get("BootConfigSetting", Cim + "CIM_BootService"), Cim + "CIM_BootConfigSetting", ("InstanceID", BootConfiguration)),
                new XElement(XName.Get("Role", Cim + "CIM_BootService"), 1));
            Invoke(client, uri, Cim + "CIM_BootService", "SetBootConfigRole", role);
        }

        static XElement Add(XElement parent, XName name)
        {
            var element = new XElement(name);
            parent.Add(element);
            return element;
        }

        static XElement Reference(XName name, string resourceUri, params (string Name, string Value)[] selectors) =>
            new XElement(name, new XElement(A + "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"),
                new XElement(A + "ReferenceParameters", new XElement(W + "ResourceURI", resourceUri), SelectorSet(selectors)));

        static XElement SelectorSet((string Name, string Value)[] selectors) =>
            new XElement(W + "SelectorSet", selectors.Select(s => new XElement(W + "Selector", new XAttribute("Name", s.Name), s.Value)));

        /// <summary>
        /// Invokes a method; a ReturnValue other than 0 is the firmware's refusal.
        /// </summary>
        static void Invoke(HttpClient client, string uri, string resourceUri, string method, XElement input, params (string Name, string Value)[] selectors)
        {
            var output = Send(client, uri, resourceUri + "/" + method, resourceUri, input, selectors);
            var returnValue = output.Descendants().FirstOrDefault(e => e.Name.LocalName == "ReturnValue")?.Value;
            if (returnValue != "0")
                throw new InvalidOperationException($"{method}: {returnValue ?? output.Descendants().FirstOrDefault(e => e.Name.LocalName == "Text")?.Value}");
        }

        static XElement Send(HttpClient client, string uri, string action, string resourceUri, XElement body, params (string Name, string Value)[] selectors)
        {
            XElement Must(XName name, object content) => new XElement(name, new XAttribute(S + "mustUnderstand", "true"), content);
            var header = new XElement(S + "Header", Must(A + "Action", action), Must(A + "To", uri), Must(W + "ResourceURI", resourceUri),
                Must(A + "MessageID", "uuid:" + Guid.NewGuid()),
                new XElement(A + "ReplyTo", new XElement(A + "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous")));
            if (selectors.Length > 0)
                header.Add(SelectorSet(selectors));
            var envelope = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "a", A),
                new XAttribute(XNamespace.Xmlns + "w", W), header, new XElement(S + "Body", body));
            var content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "application/soap+xml");
            using var response = client.PostAsync(uri, content).GetAwaiter().GetResult();
            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode && string.IsNullOrEmpty(text))
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}");
            var reply = XElement.Parse(text);
            var fault = reply.Descendants(S + "Fault").FirstOrDefault();
            if (fault != null)
                throw new InvalidOperationException(fault.Descendants().LastOrDefault(e => e.Name.LocalName == "Text")?.Value ?? fault.Value);
            return reply;
        }
    }
}
