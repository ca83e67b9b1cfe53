/*
 * Static helpers for a remote-desktop client: they rewrite host and address text (ports, IPv6
 * brackets and the "%zone" suffix), split backslash paths, turn date filters into start and end
 * times, read or write object properties by name, resolve host names, and launch outside handlers
 * for mail, maps, calls, files and command lines. BuildHost removes any existing port through
 * TrimPort before it adds one, so a host never ends up with two ports. FormatIPv6,
 * ExtractNetworkInterface and TrimNetworkInterface all work on the "%zone" part of an IPv6
 * literal, and the first two compare it with the primary interface from NetworkService.
 * GetStartDate and GetEndDate are meant to be called as a pair on the same DateFilter. The
 * property getters and setters pass a flag that is true unless the Error debug level is on.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Management.Automation;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

// ReSharper disable LocalizableElement

#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class BusinessHelper
    {
        private const string ROOT = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        public static string AddPortToHost(string host, int port)
        {
            if (port == 0) return host;
            if (host.EndsWith('/'))
            {
                host = host.Substring(0, host.Length - 1);
            }

            host = host + ":" + port + "/";
            return host;
        }

        /// <summary>
        /// Any existing port is removed first, so "srv:3389" with 4000 gives "srv:4000", and
        /// "srv:3389" with 0 gives just "srv". Null or empty text is returned as it is.
        /// </summary>
        public static string BuildHost(string host, int port)
        {
            if (string.IsNullOrEmpty(host))
                return host;
            host = TrimPort(host);

            if (port > 0)
                host = host + ":" + port;

            return host;
        }

        public static void CreateDesktopShortcut(Connection connection)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Null or empty text is returned as it is. Otherwise %NAME% references are filled in from
        /// the environment, and names that are not defined stay as written.
        /// </summary>
        public static string ExpandVariables(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return Environment.ExpandEnvironmentVariables(value);
        }

        /// <summary>
        /// Returns the zone after the last '%' of an IPv6 literal, without any ":port", and only
        /// when that zone differs from the primary interface; in every other case it returns empty.
        /// Example: "fe80::1%eth1:3389" gives "eth1" when the primary interface is "eth0", and ""
        /// when it is "eth1".
        /// </summary>
        public static string ExtractNetworkInterface(string address)
        {
            var result = string.Empty;
            var networkInterface = NetworkService.GetPrimaryNetworkInterface();
            if (string.IsNullOrEmpty(address))
                return result;

            int index = address.LastIndexOf("%", StringComparison.Ordinal);
            if (index != -1)
            {
                // A '%' that is the last character leaves nothing to read, so the result is empty.
                if (address.Length > index + 1)
                {
                    // IPAddress.Parse throws on text before the '%' that is not an address, and
                    // nothing in this method catches that. Callers must pass text that parses.
                    var ip = IPAddress.Parse(address.Substring(0, index));
                    // Only IPv6 carries a zone, so an IPv4 address with a '%' gives empty.
                    if(ip.AddressFamily != AddressFamily.InterNetworkV6)
                        return result;

                    var intf = address.Substring(index + 1);
                    // The zone stops at the first ':' after it, which drops a port written as
                    // "%eth1:3389".
                    var indexToRemove = intf.IndexOf(":", StringComparison.Ordinal);
                    string networkInterfaceName;
                    if (indexToRemove != -1)
                        networkInterfaceName = intf.Substring(0, indexToRemove);
                    else
                        networkInterfaceName = intf;

                    if (networkInterfaceName != networkInterface)
                        return networkInterfaceName;
                }
                return result;
            }

            return result;
        }

        /// <summary>
        /// An address with more than one colon is treated as IPv6, and its port is read only from
        /// a "]:" suffix. Otherwise the text after the last colon is parsed. Example:
        /// "[fe80::1]:3389" and "srv:3389" both give 3389, while "fe80::1" and "srv" give
        /// defaultValue.
        /// </summary>
        public static int ExtractPort(string address, int defaultValue = -1)
        {
            if (string.IsNullOrEmpty(address))
                return defaultValue;

            //IPV6?
            if (address.IndexOfAll(":").Length > 1)
            {
                var index = address.LastIndexOf("]");
                if (index != -1)
                {
                    if (address.Length > index + 1)
                    {
                        if (address[index + 1] == ':')
                        {
                            // Everything after "]:" must parse as a whole number, so
                            // "[fe80::1]:abc" gives defaultValue.
                            if (int.TryParse(address.Substring(index + 2), out var portFound))
                            {
                                return portFound;
                            }    
                        }
                    }
                }

                return defaultValue;
            }

            //IPv4
            var indexPort = address.LastIndexOf(":", StringComparison.Ordinal);
            // With no colon at all, as in "srv", the method falls through to defaultValue.
            if(indexPort >= 0)
                if (int.TryParse(address.Substring(indexPort + 1), out var port))
                {
                    return port;
                }
            return defaultValue;
        }

        /// <summary>
        /// Turns a bracketed IPv6 address into the "%zone" form by using the primary interface.
        /// Example: for "[fe80::1]:3389" with primary "eth0", the leading '[' goes, ']' sits at
        /// index 7 of "fe80::1]:3389" and is removed, and "%eth0" is inserted there, which gives
        /// "fe80::1%eth0:3389".
        /// </summary>
        public static string FormatIPv6(string address)
        {
            if (string.IsNullOrEmpty(address))
                return address;

            //IPV6?
            if (address.IndexOfAll(":").Length > 2)
            {
                var newaddress = address;

                if (newaddress[0] == '[')
                {
                    newaddress = newaddress.Substring(1);
                }

                var index = newaddress.LastIndexOf("]");
                // Without a ']' the text only loses its leading '['. Without a primary interface
                // the brackets still go, so the result is "fe80::1:3389".
                if (index != -1)
                {
                    newaddress = newaddress.Remove(index,1);
                    var networkInterface = NetworkService.GetPrimaryNetworkInterface();
                    if(!string.IsNullOrWhiteSpace(networkInterface))
                        newaddress = newaddress.Insert(index, "%" + networkInterface);
                }

                return newaddress;
            }

            return address;
        }

        public static T[] GetArrayFromWeb<T>(string url)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Splits on backslashes only. "C:\a\b.exe" gives "C:\a". A path that ends in a backslash
        /// is taken to be a directory and is returned whole, and a path with no backslash gives "".
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\"))
                return path;

            var indexLastBackSlash = path.LastIndexOf("\\", StringComparison.Ordinal);
            if (indexLastBackSlash < 0)
                return string.Empty;

            return path.Substring(0, indexLastBackSlash);
        }

        public static string[] GetDomains()
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Every result comes from DateUtils and is the end of a day or a month. Custom needs a
        /// date, and without one it falls through to null, as any filter without a case does.
        /// GetStartDate gives the matching start.
        /// </summary>
        public static DateTime? GetEndDate(DateFilter dateFilter, DateTime? customEndDateTime = null)
        {
            switch (dateFilter)
            {
                case DateFilter.PrevMonth: return DateUtils.GetEndOfLastMonth(DateTime.Now);
                case DateFilter.CurrMonth: return DateUtils.GetEndOfMonth(DateTime.Now);
                case DateFilter.Last3Days:
                case DateFilter.Last30Days:
                case DateFilter.Last30to60Days:
                case DateFilter.Last60to90Days:
                case DateFilter.Last90Plus:
                    return DateUtils.GetEndOfDay(DateTime.Now);
                case DateFilter.Last7Days: return DateUtils.GetEndOfDay(DateTime.Now.AddDays(-1));
                case DateFilter.Today: return DateUtils.GetEndOfDay(DateTime.Now);
                case DateFilter.Last24Hours: return DateUtils.GetEndOfDay(DateTime.Now.AddDays(-1));
                case DateFilter.Custom:
                    if (customEndDateTime != null)
                        return DateUtils.GetEndOfDay(customEndDateTime.GetValueOrDefault());
                    break;
            }

            return null;
        }

        /// <summary>
        /// Counterpart of GetDirectoryName. "C:\a\b.exe" gives "b.exe", a trailing backslash gives
        /// "", and text with no backslash is returned whole.
        /// </summary>
        public static string GetFileName(string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\"))
                return string.Empty;

            var indexLastBackSlash = path.LastIndexOf("\\", StringComparison.Ordinal);
            if(indexLastBackSlash < 0)
                return path;
            return path.Substring(indexLastBackSlash + 1, path.Length - indexLastBackSlash - 1);
        }

        public static System.Diagnostics.Process GetLatestProcess(string processName)
        {
            return GetLatestProcess(processName, null);
        }

        /// <summary>
        /// Among the processes with this name, picks the one with the latest StartTime. When none
        /// run, it returns defaultProcess, which may be null. An exception from reading StartTime
        /// is not caught and reaches the caller.
        /// </summary>
        public static System.Diagnostics.Process GetLatestProcess(string processName, System.Diagnostics.Process defaultProcess)
        {
            var processList = System.Diagnostics.Process.GetProcessesByName(processName);
            System.Diagnostics.Process processFound = defaultProcess;

            if (processList.Length > 0)
            {
                // Guess at which one is the latest we want to connect to
                processFound = processList[0];
                foreach (var proc in processList)
                {
                    if (proc.StartTime > processFound.StartTime)
                        processFound = proc;
                }
            }

            return processFound;
        }

        /// <summary>
        /// Joins the address, zip code and city with commas, skipping empty parts, then URL-encodes
        /// the result as UTF-8. Spaces become '+' and commas are percent-encoded. The text is put
        /// into the query template with map type "m".
        /// </summary>
        public static string GetMapUrl(string addressBase, string zipCode, string city)
        {
            var addr = addressBase;
            if (!string.IsNullOrEmpty(zipCode))
                addr = addr + "," + zipCode;
            if (!string.IsNullOrEmpty(city))
                addr = addr + "," + city;

            addr = HttpUtility.UrlEncode(addr, Encoding.UTF8);

            return "https://maps.google.com/maps?f=q&hl=en&geocode=&time=&date=&ttype=&q=@ADDR@&ie=UTF8&t=@TYPE@".Replace("@ADDR@", addr).Replace("@TYPE@", "m");
        }

        /// <summary>
        /// The handler template from the data source settings holds $EMAIL$, $SUBJECT$ and $BODY$.
        /// Each is replaced with the raw value, with no escaping, and the filled text is started as
        /// a process.
        /// </summary>
        public static bool CustomMailTo(string email, string subject, string body)
        {
            var url = ConnectionManager.DataSourceSettings.CustomEmailProtocolHandler.Replace("$EMAIL$", email)
                .Replace("$SUBJECT$", subject).Replace("$BODY$", body);
            
            try
            {
                var p = new System.Diagnostics.Process();
                p.StartInfo = new System.Diagnostics.ProcessStartInfo(url);

                p.Start();

                return true;
            }
            catch (Exception ex)
            {
               // A failed start is logged, reported to the user and turned into false rather than
               // thrown.
               LogManager.LogSilentErrorWithoutErrorHandling(ex);
               UIManager.ShowErrorMessage(MsgResources.UnableToOpenAnErrorHasOccured);
            }

            return false;
        }

        public static T GetObjectFromWeb<T>(string url) where T : new()
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// When containerName is given, the method reads that property first and then reads
        /// propertyName on the result. Otherwise it reads propertyName on source. Only the final
        /// read is inside the try, so an exception while reading the container reaches the caller,
        /// while one in the final read gives null.
        /// </summary>
        public static object GetProperty(object source, string containerName, string propertyName)
        {
            if (source == null) return null;

            var container = source;
            if (!string.IsNullOrEmpty(containerName))
                container = source.GetPropertyValue(containerName, !OptionService.IsDebugLevel(DebugLevel.Error)); //noerros

            if (container == null) return null;

            try
            {
                return container.GetPropertyValue(propertyName, !OptionService.IsDebugLevel(DebugLevel.Error));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Walks to the container the same way as GetProperty, then returns the declared type from
        /// the property's PropertyInfo. Any exception during that lookup gives null.
        /// </summary>
        public static Type GetPropertyType(object source, string containerName, string propertyName)
        {
            if (source == null) return null;

            var container = source;
            if (!string.IsNullOrEmpty(containerName))
                container = source.GetPropertyValue(containerName, !OptionService.IsDebugLevel(DebugLevel.Error)); //noerros

            if (container == null) return null;

            try
            {
                return container.GetPropertyPropertyInfo(propertyName).PropertyType;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks for a matching display name but not a matching publisher.
        /// </summary>
        public static string GetRegistryInstallPath(string applicationName, string defaultPath)
        {
            return GetRegistryInstallPath(applicationName, true, false, defaultPath);
        }

        public static string GetRegistryInstallPath(string applicationName, bool checkDisplayName, bool checkPublisher, string defaultPath)
        {
            throw new PlatformNotSupportedException();
        }

        public static string GetRegistryInstallPathWow64(string applicationName, bool checkDisplayName, bool checkPublisher, string defaultPath)
        {
            throw new PlatformNotSupportedException();
        }

        public static string GetRegistryInstallServicePath(string name)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// The out parameter is assigned in the finally block, so it is set on every path, and it
        /// is null whenever the result is false.
        /// </summary>
        public static bool GetResolvedConnecionIPAddress(string serverNameOrURL, out IPAddress resolvedIPAddress)
        {
            bool ret = false;
            IPAddress dnsResolvedIPAddress = null;
            try
            {
                // check if serverNameOrURL is in ipaddress format and set as the dnsResolvedIPAddress if so
                if (!IPAddress.TryParse(serverNameOrURL, out dnsResolvedIPAddress))
                {
                    // if not an ipaddress... then get the IP using DNS/HOSTS file
                    var dnsHostEntry = Dns.GetHostEntry(serverNameOrURL);

                    if (dnsHostEntry != null && dnsHostEntry.AddressList != null && dnsHostEntry.AddressList.Length > 0)
                    {
                        if (dnsHostEntry.AddressList.Length == 1)
                        {
                            dnsResolvedIPAddress = dnsHostEntry.AddressList[0];
                            ret = true;
                        }
                        else
                        {
                            foreach (var address in dnsHostEntry.AddressList)
                            {
                                if (address.AddressFamily == AddressFamily.InterNetwork) // force to ipv4
                                {
                                    dnsResolvedIPAddress = address;
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // its an ipaddress format and saved as dnsResolvedIPAddress
                    ret = true;
                }
            }
            catch (Exception e)
            {
                // A failed lookup, such as an unknown host, is logged without a prompt and
                // reported as false with a null address.
                LogManager.LogSilentError(e);
                ret = false;
                dnsResolvedIPAddress = null;
            }
            finally
            {
                resolvedIPAddress = dnsResolvedIPAddress;
            }
            return ret;
        }

        /// <summary>
        /// Each case gives the start of a day or a month. Example: on the 10th, Last3Days starts at
        /// 00:00 on the 7th, and GetEndDate ends it at the end of the 10th. Custom without a date,
        /// and any filter without a case, give null.
        /// </summary>
        public static DateTime? GetStartDate(DateFilter dateFilter, DateTime? customStartDate = null)
        {
            switch (dateFilter)
            {
                case DateFilter.PrevMonth: return DateUtils.GetStartOfLastMonth(DateTime.Now);
                case DateFilter.CurrMonth: return DateUtils.GetStartOfMonth(DateTime.Now);
                case DateFilter.Last7Days: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-8));
                case DateFilter.Today: return DateUtils.GetStartOfDay(DateTime.Now);
                case DateFilter.Last24Hours: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-1));
                case DateFilter.Custom:
                    if (customStartDate != null)
                        return DateUtils.GetStartOfDay(customStartDate.GetValueOrDefault());
                    break;
                case DateFilter.Last3Days: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-3));
                case DateFilter.Last30Days: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-30));
                case DateFilter.Last30to60Days: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-31));
                case DateFilter.Last60to90Days: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-60));
                case DateFilter.Last90Plus: return DateUtils.GetStartOfDay(DateTime.Now.AddDays(-90));
            }

            return null;
        }

        /// <summary>
        /// Whether the process has ended: a missing process, or one whose state can't be read, counts as ended.
        /// </summary>
        public static bool HasExited(System.Diagnostics.Process process)
        {
            if (process == null)
                return true;

            try
            {
                // Refresh drops the cached process information, so HasExited reflects the
                // process's present state.
                process.Refresh();
                return process.HasExited;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// An empty domain returns username unchanged, even when that is null. An empty username
        /// gives "". A name that already holds a backslash is kept as it is. Otherwise "CORP" and
        /// "bob" give "CORP\bob".
        /// </summary>
        public static string GetUserFullName(string domain, string username)
        {
            if (string.IsNullOrEmpty(domain))
                return username;

            if (string.IsNullOrEmpty(username))
                return string.Empty;

            if (username.Contains("\\"))
                return username;
            
            return domain + "\\" + username;
        }

        public static string GetXmlStringFromWeb(string url)
        {
            string result;
            // A URL ending in ".zip", in any letter case, is downloaded as an archive. The entry
            // read from it is the URL's file name in lower case with ".xml", so
            // ".../Feed/List.ZIP" reads "list.xml". Any other URL is read directly as text.
            if (url.ToLower().EndsWith(".zip", StringComparison.Ordinal))
            {
                var stream = StreamUtils.ReadFileStreamFromWeb(url, false);
                var filename = url.ToLower().Replace(".zip", ".xml");
                filename = Path.GetFileName(filename);
                result =  ZipHelper.GetFileInZipStream(stream, filename);
            }
            else
            {
                result = StreamUtils.ReadFileContentFromWeb(url);
            }
            return result;
        }

        public static bool IsValidWakeOnLanBroadcast(string wakeOnLANBroadcastIPAddress)
        {
            return IsValidWakeOnLanBroadcast(wakeOnLANBroadcastIPAddress, out var ipaddress);
        }

        /// <summary>
        /// Empty or null input counts as valid, because no broadcast address was set, and ipaddress
        /// stays IPAddress.None. Otherwise the result is whether the text parses, and TryParse sets
        /// ipaddress to null when it does not.
        /// </summary>
        public static bool IsValidWakeOnLanBroadcast(string wakeOnLANBroadcastIPAddress, out IPAddress ipaddress)
        {
            ipaddress = IPAddress.None;

            return (string.IsNullOrEmpty(wakeOnLANBroadcastIPAddress) || IPAddress.TryParse(wakeOnLANBroadcastIPAddress, out ipaddress));
        }

        public static void MailTo(string email, string subject, string body)
        {
            var escapeSubject = string.Empty;

            if (!string.IsNullOrEmpty(subject))
                escapeSubject = escapeSubject + "subject=" + Uri.EscapeDataString(subject);

            if (!string.IsNullOrEmpty(body))
            {
                if (!string.IsNullOrEmpty(escapeSubject))
                    escapeSubject += "&";
                escapeSubject = escapeSubject + "body=" + Uri.EscapeDataString(body);
            }

            var mailToString = "mailto:" + email + "?" + escapeSubject;

            try
            {
                // The mailto URL is passed as the argument to a program named "open". Any failure
                // is ignored, and the caller gets no signal of it.
                System.Diagnostics.Process.Start("open", mailToString);
            }
            catch
            {
            }
        }

        public static bool MailToMultipleContacts(string emails, string subject, string body)
        {
            // With the custom handler turned on, the subject and body come from the option
            // defaults after variable replacement, and the subject and body arguments are not
            // used.
            if (ConnectionManager.DataSourceSettings.UseCustomEmailProtocolHandler)
            {
                return CustomMailTo(emails, VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject), VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody));
            }

            var mailToString = "mailto:" + emails;
            
            var escapeSubject = string.Empty;

            if (!string.IsNullOrEmpty(subject))
                escapeSubject = escapeSubject + "subject=" + Uri.EscapeDataString(subject);

            if (!string.IsNullOrEmpty(body))
            {
                if (!string.IsNullOrEmpty(escapeSubject))
                    escapeSubject += "&";
                escapeSubject = escapeSubject + "body=" + Uri.EscapeDataString(body);
            }

            
            mailToString = mailToString + "?" + escapeSubject;


            try
            {
                // Returns true once ProcessManager.Start returns. An exception is ignored and
                // gives false.
                ProcessManager.Start(mailToString);
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Builds the same comma-joined, UTF-8 URL-encoded address as GetMapUrl and opens it
        /// through TrackingService.
        /// </summary>
        public static void OpenMap(string addressBase, string zipCode, string city)
        {
            var addr = addressBase;
            if (!string.IsNullOrEmpty(zipCode))
                addr = addr + "," + zipCode;
            if (!string.IsNullOrEmpty(city))
                addr = addr + "," + city;

            addr = HttpUtility.UrlEncode(addr, Encoding.UTF8);

            var mapUrl = "http://maps.google.com/maps?f=q&hl=en&geocode=&time=&date=&ttype=&q=@ADDR@&ie=UTF8&t=@TYPE@";
            mapUrl = mapUrl.Replace("@ADDR@", addr);
            mapUrl = mapUrl.Replace("@TYPE@", "m");
            TrackingService.OpenUrl(mapUrl);
        }

        
        /// <summary>
        /// timeout and pause are in seconds and are multiplied by 1000 for the millisecond calls. A
        /// timeout of 0 makes WaitForExit return at once.
        /// </summary>
        public static void RunCommandLine(string commandLine, bool useDefaultWorkingDirectory, string workingDirectory, bool waitForExit, int timeout, bool runAsAdmin, bool useShellExecute, int pause, int waitBeforeStart = 0)
        {
            var value = commandLine.NullToEmpty().Trim();

            if (string.IsNullOrEmpty(value))
                return;

            var executable = value;
            string argument = null;
            
            // FileUtils.SplitExecutableAndParams gives the executable first and, when there is
            // one, the argument string second. If the split returns nothing, the whole trimmed
            // line is used as the executable.
            var commands = FileUtils.SplitExecutableAndParams(value);

            if (commands.Length > 0)
            {
                executable = commands[0];
            }

            if (commands.Length > 1)
            {
                argument =  commands[1];
            }

            try
            {
                if (argument != null)
                {
                    // Variables are expanded through VariableManager, not only from the
                    // environment. The argument is otherwise passed on untouched, and its quotes
                    // are kept.
                    argument = VariableManager.ExpandVariables(argument);                   
                }

                executable = VariableManager.ExpandVariables(executable).RemoveQuotes();
                // A path starting with '.' is resolved against the current working directory
                // before it is quoted again.
                if (executable.StartsWith("."))
                {
                    executable = Path.GetFullPath(executable);
                }

                executable = executable.EnsureQuote(false);

                var p = new System.Diagnostics.ProcessStartInfo(executable, argument)
                {
                    UseShellExecute = useShellExecute
                };

                
                // With the default working directory, the process starts in the folder of the
                // executable's full path as FileUtils finds it. If no path is found,
                // WorkingDirectory is left unset. Otherwise it uses the caller's directory with
                // its quotes removed, when one is given.
                if (useDefaultWorkingDirectory)
                {
                    var fullPath = FileUtils.GetFullPath(executable.RemoveQuotes());
                    if (!string.IsNullOrEmpty(fullPath))
                    {
                        p.WorkingDirectory = Path.GetDirectoryName(fullPath).NullToEmpty();
                    }
                }
                else if (!string.IsNullOrEmpty(workingDirectory))
                {
                    p.WorkingDirectory = workingDirectory.RemoveQuotes();
                }
                
                var process = System.Diagnostics.Process.Start(p);

                if (waitForExit)
                {
                    // Process.Start can return null when no new process is started, hence the null
                    // check.
                    process?.WaitForExit(timeout*1000);
                }

                if (pause > 0)
                {
                    UIService.Sleep(pause*1000);
                }
            }
            catch (System.Exception e)
            {
                // The error is logged at info level, and the message shows executable as far as it
                // had been transformed when the failure happened.
                LogManager.LogInfo(e.ToString());
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToExecuteTheCommandLineXWithArgumentYCrLfCrLfZ, executable, argument, e.Message));
            }
        }

        public static void SetProcessStartInfoForRunAsAdmin(System.Diagnostics.ProcessStartInfo processStartInfo)
        {
            // Null is ignored. The info is changed in place, so this must run before the info is
            // passed to Process.Start.
            if (processStartInfo == null)
                return;

            processStartInfo.UseShellExecute = true; //must be true for ELEVATION
            processStartInfo.Verb = "runas"; //ELEVATE
        }

        public static bool SetProperty(object source, string propertyName, object value)
        {
            return SetProperty(source, null, propertyName, value);
        }

        /// <summary>
        /// Unlike GetProperty, the container lookup passes true as a third argument. Null source or
        /// container gives false. After that the result comes from SetPropertyValue, which always
        /// returns true, so an exception from the write reaches the caller.
        /// </summary>
        public static bool SetProperty(object source, string containerName, string propertyName, object value)
        {
            if (source == null) return false;

            var container = source;
            if (!string.IsNullOrEmpty(containerName))
                container = source.GetPropertyValue(containerName, !OptionService.IsDebugLevel(DebugLevel.Error), true);


            if (container == null) 
                return false;

            return SetPropertyValue(container, propertyName, value, !OptionService.IsDebugLevel(DebugLevel.Error));
        }

        /// <summary>
        /// Unlike SetProperty, this method writes the value without unwrapping a PSObject. It also
        /// catches exceptions, logs them as errors and returns false. The flag is read once through
        /// OptionService.Options and used for both the lookup and the write.
        /// </summary>
        public static bool SetPropertyDirect(object source, string containerName, string propertyName, object value)
        {
            if (source == null) return false;

            var container = source;
            bool allowNull = !OptionService.Options.IsDebugLevel(DebugLevel.Error);
            if (!string.IsNullOrEmpty(containerName))
                container = source.GetPropertyValue(containerName, allowNull, true);

            if (container == null) return false;

            try
            {
                // to avoid exception, parent should be null
                if (string.Equals(propertyName, "parent", StringComparison.OrdinalIgnoreCase))
                    value = null;

                container.SetPropertyValue(propertyName, value, allowNull);
            }
            catch (Exception exception)
            {
                LogManager.LogError(exception);
                return false;
            }

            return true;
        }

        public static void Skype(string skypeID)
        {
            // The ID is escaped and wrapped as "skype:<id>?call". A null ID makes EscapeDataString
            // throw before the try, so that exception reaches the caller, while a failed launch is
            // ignored.
            var url = string.Format("skype:{0}?call", Uri.EscapeDataString(skypeID));

            try
            {
                System.Diagnostics.Process.Start("open", url);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only a name that points to an existing file is launched, through the program "open". A
        /// launch exception is logged at debug level and gives false.
        /// </summary>
        public static bool StartProcess(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                try
                {
                    System.Diagnostics.Process.Start("open", fileName);
                    return true;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }
            }
            return false;
        }

        public static string TrimHttp(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            if (url.ToUpper().StartsWith("HTTPS://"))
                return url.Substring(8, url.Length - 8);
            if (url.ToUpper().StartsWith("HTTP://"))
                return url.Substring(7, url.Length - 7);
            return url;
        }

        /// <summary>
        /// Reverses FormatIPv6. Example: "fe80::1%eth0:3389" has '%' at index 7, and the text after
        /// it is "eth0:3389", whose ':' keeps ":3389", which gives "[fe80::1]:3389". "fe80::1%eth0"
        /// gives "[fe80::1]". An IPv4 address, or text without '%', is returned unchanged.
        /// </summary>
        public static string TrimNetworkInterface(string address)
        {
            if (string.IsNullOrEmpty(address))
                return address;

            var index = address.LastIndexOf("%", StringComparison.Ordinal);
            if (index != -1)
            {
                var addr = address.Substring(0, index);

                // Parse throws when the text before '%' is not an address, and nothing in this
                // method catches that.
                var ip = IPAddress.Parse(addr);

                if (ip.AddressFamily != AddressFamily.InterNetworkV6)
                    return address;

                // Despite its name, portIndex holds the text after '%' (zone and optional port),
                // not a position.
                var portIndex = address.Substring(index + 1);

                // A bracket is added only where one is missing, so a bracketed address is not
                // wrapped a second time.
                var startBr = addr.StartsWith("[") ? string.Empty : "[";
                var endBr = addr.EndsWith("]") ? string.Empty : "]";

                var sindex = portIndex.IndexOf(":", StringComparison.Ordinal);
                if (sindex != -1)
                {
                    return startBr + addr + endBr + portIndex.Substring(sindex);
                }

                return startBr + addr + endBr;
            }
            return address;
        }

        /// <summary>
        /// An address with more than one colon is treated as IPv6 and loses only a "]:port"
        /// suffix. Otherwise everything from the last colon on is cut. Example: "[fe80::1]:3389"
        /// gives "[fe80::1]", and "srv:3389" gives "srv".
        /// </summary>
        public static string TrimPort(string address)
        {
            if (string.IsNullOrEmpty(address))
                return address;

            //IPV6?
            if (address.IndexOfAll(":").Length > 1)
            {
                // A bracketed address with no port, such as "[fe80::1]", has nothing after ']' and
                // is returned whole.
                var index = address.LastIndexOf("]");
                if (index != -1)
                {
                    if (address.Length > index + 1)
                    {
                        if (address[index + 1] == ':')
                        {
                            return address.Substring(0, index + 1);
                        }
                    }
                }

                return address;
            }

            //IPv4
            var indexPort = address.LastIndexOf(":", StringComparison.Ordinal);
            if(indexPort >= 0)
                return address.Substring(0, indexPort);
            return address;
        }

        public static System.Diagnostics.Process VerifySpawnedProcess(System.Diagnostics.Process process, string processName)
        {
            throw new PlatformNotSupportedException();
        }

        private static string GetInstallDirectoryName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            if (path.EndsWith("\\") || path.ToUpper().EndsWith(".EXE") || path.Contains(","))
            {
                try
                {
                    return Path.GetDirectoryName(path);
                }
                catch (Exception)
                {
                    LogManager.LogDebug("unable to GetDirectoryName for:" + path);
                }
            }

            return path;
        }

        /// <summary>
        /// A PowerShell PSObject is unwrapped to its base object and stored as that object's
        /// string, so one wrapping 5 is written as "5". A null base object stays null. The method
        /// always returns true, and an exception from the write reaches the caller.
        /// </summary>
        private static bool SetPropertyValue(object container, string propertyName, object value, bool allowNull = true)
        {
            if (value is PSObject psObject)
            {
                value = psObject.BaseObject;
                if (value != null)
                    value = value.ToString();
            }

            container.SetPropertyValue(propertyName, value, allowNull);
            return true;
        }

        public class RegistryInstallationInformation
        {
            public string DisplayName { get; set; }
            public string Name { get; set; }
            public string ProductName { get; set; }
            public string Publisher { get; set; }
        }
    }
}
