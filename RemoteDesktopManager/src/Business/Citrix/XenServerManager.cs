/*
 * Connects to a XenServer system through the XenAPI client library, reads the first host's
 * details, its user storage repositories and its guest virtual machines into the program's own
 * model objects, and runs power operations on one machine. GetSession logs in and hands back a
 * session. GetHost walks the host record, host metrics, storage repositories and VM records with
 * that session. SafeGetData chains the two: it reuses a session the caller holds and logs in once
 * more if GetHost yields null. RequestOperation acts on the VM reference that GetHost stores on
 * each machine, and Logout ends the session.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.XenServer;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Citrix
{
    public static class XenServerManager
    {
        /// <summary>
        /// Prefix used for every log line here; {0} takes the message, so "Unable to find host" is
        /// logged as "XenServerManager::Unable to find host".
        /// </summary>
        private const string DebugMessage = "XenServerManager::{0}";

        /// <summary>
        /// Returns null both when no host is found and when any exception is thrown, after logging
        /// it silently, so callers cannot tell the two apart; SafeGetData treats either as a
        /// session that must be renewed.
        /// </summary>
        public static XenServerHost GetHost(XenAPI.Session session)
        {
            try
            {
                LogManager.LogDebug(string.Format(DebugMessage, session.APIVersion));

                List<XenAPI.XenRef<XenAPI.Host>> hostsList = XenAPI.Host.get_all(session);

                if (hostsList.Count == 0)
                {
                    LogErrorMessage("Unable to find host");
                    return null;
                }

                // Only hostsList[0] is read below, for both the record and the metrics; any
                // further hosts are just noted in the log.
                if (hostsList.Count > 1)
                {
                    LogManager.LogInfo(string.Format(DebugMessage, "Only first host have been retrieved"));
                }

                XenAPI.Host host = XenAPI.Host.get_record(session, hostsList[0]);

                LogManager.LogDebug(string.Format(DebugMessage, host.address));
                LogManager.LogDebug(string.Format(DebugMessage, host.name_label));
                LogManager.LogDebug(string.Format(DebugMessage, host.name_description));
                LogManager.LogDebug(string.Format(DebugMessage, host.edition));

                XenServerHost newXenServerHost = new XenServerHost();
                newXenServerHost.Name = host.name_label;
                newXenServerHost.Description = host.name_description;
                newXenServerHost.Edition = host.edition;

                // Each software_version key is optional, and a missing key leaves the matching
                // property at its default.
                if (host.software_version.ContainsKey("build_number"))
                {
                    newXenServerHost.Build = host.software_version["build_number"];
                }

                if (host.software_version.ContainsKey("product_version"))
                {
                    newXenServerHost.Version = host.software_version["product_version"];
                }

                if (host.software_version.ContainsKey("product_brand"))
                {
                    newXenServerHost.Product = host.software_version["product_brand"];
                }

                LogManager.LogDebug(string.Format(DebugMessage, "Retrieving memory usage metrics"));

                var hostMetricsRef = XenAPI.Host.get_metrics(session, hostsList[0]);
                
                // When the host has no metrics reference, MemoryFree and MemoryTotal keep their
                // defaults.
                if (hostMetricsRef != null)
                {
                    XenAPI.Host_metrics hostMetric = XenAPI.Host_metrics.get_record(session, hostMetricsRef);

                    newXenServerHost.MemoryFree = hostMetric.memory_free;
                    newXenServerHost.MemoryTotal = hostMetric.memory_total;
                }

                LogManager.LogDebug(string.Format(DebugMessage, "Retrieving storage repositories metrics"));

                List<XenServerStorageRepository> storageRepositories = new List<XenServerStorageRepository>();

                // SR.get_all returns every storage repository the server knows, not only those of
                // the first host, and only those whose content_type is "user" are kept.
                var srRefs = XenAPI.SR.get_all(session);

                if (srRefs != null)
                {
                    foreach (var srRef in srRefs)
                    {
                        LogManager.LogDebug(string.Format(DebugMessage, "Retrieving storage repository informations"));

                        var sr = XenAPI.SR.get_record(session, srRef);

                        if (sr.content_type == "user")
                        {
                            XenServerStorageRepository item = new XenServerStorageRepository();
                            item.Name = sr.name_label;
                            item.Description = sr.name_description;
                            // XenAPI reports both utilisation and size in bytes, so Used and
                            // Capacity are byte counts.
                            item.Used = sr.physical_utilisation;
                            item.Capacity = sr.physical_size;

                            storageRepositories.Add(item);
                        }
                    }
                }

                newXenServerHost.StorageRepositories = storageRepositories;

                LogManager.LogDebug(string.Format(DebugMessage, "Retrieving virtual machines informations"));

                List<XenServerVirtualMachine> virtualMachines = new List<XenServerVirtualMachine>();

                // All VM records are read, and templates and the control domain are skipped, so
                // the list ends up with guest machines only.
                var vmRefs = XenAPI.VM.get_all(session);

                if (vmRefs != null)
                {
                    foreach (var vmRef in vmRefs)
                    {
                        LogManager.LogDebug(string.Format(DebugMessage, "Retrieving virtual machine informations"));

                        var record = XenAPI.VM.get_record(session, vmRef);

                        if (record.is_a_template)
                        {
                            continue;
                        }

                        if (record.is_control_domain)
                        {
                            continue;
                        }

                        LogManager.LogDebug(string.Format(DebugMessage, "Found host controller virtual machine"));

                        // MaxValue stays as the start time when no metrics record comes back,
                        // which marks the time as unknown.
                        DateTime startTime = DateTime.MaxValue;

                        var metrics = record.metrics;

                        // An exception from this call is not caught here, so it ends GetHost
                        // through the outer catch and the whole host result becomes null.
                        var vmMetrics = XenAPI.VM_metrics.get_record(session, metrics);

                        if (vmMetrics != null)
                        {
                            startTime = vmMetrics.start_time;
                        }

                        LogManager.LogDebug(string.Format(DebugMessage, "Retrieving operating system version if available"));

                        var osVersion = string.Empty;

                        var metricsGuestRef = record.guest_metrics;

                        if (metricsGuestRef != null)
                        {
                            // Any failure while reading guest metrics is swallowed, and osVersion
                            // stays empty. The same happens when the os_version map has no "name"
                            // key.
                            try
                            {
                                var metricsGuest = XenAPI.VM_guest_metrics.get_record(session, metricsGuestRef);

                                if (metricsGuest != null)
                                {
                                    if (metricsGuest.os_version.ContainsKey("name"))
                                    {
                                        osVersion = metricsGuest.os_version["name"];
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }


                        XenServerVirtualMachine xenVirtualMachine = new XenServerVirtualMachine();
                        xenVirtualMachine.StartTime = startTime;
                        xenVirtualMachine.Name = record.name_label;
                        xenVirtualMachine.Description = record.name_description;
                        xenVirtualMachine.AllowedOperations = record.allowed_operations;
                        xenVirtualMachine.IsTemplate = record.is_a_template;
                        xenVirtualMachine.PowerState = record.power_state;
                        // Tags are flattened into one string, so ["web","prod"] becomes "web;prod"
                        // and an empty tag list gives "".
                        xenVirtualMachine.Tags = string.Join(";", record.tags);
                        // RequestOperation later uses this reference to address the machine.
                        xenVirtualMachine.VirtualMachineRef = vmRef;
                        xenVirtualMachine.OsVersion = osVersion;

                        virtualMachines.Add(xenVirtualMachine);
                    }
                }

                newXenServerHost.VirtualMachines = virtualMachines;
                
                return newXenServerHost;
            }
            catch (Exception ex)
            {
                // The outer exception and, if present, its inner one are logged; deeper nested
                // exceptions are not.
                LogManager.LogSilentError(ex);

                if (ex.InnerException != null)
                {
                    LogManager.LogSilentError(ex.InnerException);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns true with an empty message and an open session on success. On any exception it
        /// returns false, with session set to null and message set to the exception text. A port of
        /// -1 selects 80.
        /// </summary>
        public static bool GetSession(string hostName, int port, string username, string password, out XenAPI.Session session, out string message)
        {
            int xenPort = port;
            if (xenPort == -1) xenPort = 80;

            XenAPI.Session xenSession = new XenAPI.Session(hostName, xenPort);

            try
            {
                // Logs in requesting API version 1.3 of the XenAPI protocol.
                xenSession.login_with_password(username,
                              password, XenAPI.API_Version.API_1_3);

                message = string.Empty;
                session = xenSession;

                return true;
            }
            catch (Exception ex)
            {
                session = null;
                message = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Ignores a null session, so it can be called after a failed GetSession.
        /// </summary>
        public static void Logout(XenAPI.Session session)
        {
            if (session != null)
            {
                session.logout();
            }
        }

        /// <summary>
        /// Checks the operation with assert_operation_valid first, and a XenAPI.Failure from that
        /// check gives false. Exceptions from the operation call itself are not caught and reach
        /// the caller. Operations not listed in the switch give false even when the check passes.
        /// </summary>
        public static bool RequestOperation(XenAPI.Session session, XenServerVirtualMachine xenServerVirtualMachine, XenAPI.vm_operations operations)
        {
            try
            {
                XenAPI.VM.assert_operation_valid(session, xenServerVirtualMachine.VirtualMachineRef, operations);
            }
            catch (XenAPI.Failure)
            {
                return false;
            }

            switch (operations)
            {
                case XenAPI.vm_operations.start:
                    // The two false arguments are start_paused and force, so the machine starts
                    // running and is not forced; resume below passes the same pair.
                    XenAPI.VM.start(session, xenServerVirtualMachine.VirtualMachineRef, false, false);
                    return true;
                case XenAPI.vm_operations.pause:
                    XenAPI.VM.pause(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.unpause:
                    XenAPI.VM.unpause(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.clean_shutdown:
                    XenAPI.VM.clean_shutdown(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.clean_reboot:
                    XenAPI.VM.clean_reboot(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.hard_shutdown:
                    XenAPI.VM.hard_shutdown(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.hard_reboot:
                    XenAPI.VM.hard_reboot(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.suspend:
                    XenAPI.VM.suspend(session, xenServerVirtualMachine.VirtualMachineRef);
                    return true;
                case XenAPI.vm_operations.resume:
                    XenAPI.VM.resume(session, xenServerVirtualMachine.VirtualMachineRef, false, false);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Fills xenServerHost while keeping the caller's session alive across calls. A null
        /// session triggers a login first. If GetHost then returns null, it logs in once more and
        /// retries once. On a failed login, message holds the error, session becomes null and
        /// xenServerHost keeps its prior value or the null from the first GetHost. On the retry
        /// path, a second null from GetHost leaves message empty.
        /// </summary>
        public static void SafeGetData(string hostName, int port, string username, string password, ref XenAPI.Session session, ref XenServerHost xenServerHost, out string message)
        {
            message = string.Empty;

            if (session == null)
            {
                if (!GetSession(hostName, port, username, password, out session, out message))
                {
                    LogErrorMessage(message);
                    return;
                }
            }

            // Assigned directly, so a failure here overwrites any host the caller already held
            // with null.
            xenServerHost = GetHost(session);

            if (xenServerHost == null)
            {
                LogErrorMessage("Session no longer valid, retrying to connect");
                if (!GetSession(hostName, port, username, password, out session, out message))
                {
                    LogErrorMessage(message);
                    return;
                }

                xenServerHost = GetHost(session);
            }
        }

        /// <summary>
        /// Routes messages to the error log with the shared prefix.
        /// </summary>
        private static void LogErrorMessage(string message)
        {
            LogManager.LogError(string.Format(DebugMessage, message));
        }
    }
}
