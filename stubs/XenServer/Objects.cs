// Stand-in for the XenServer SDK's object classes (not served by NuGet): the records the core reads, and
// the calls it makes. Every call needs a logged-in session, which this stand-in never gives: each fails
// as not reachable.
using System;
using System.Collections.Generic;

namespace XenAPI
{
    public enum vm_operations
    {
        start,
        pause,
        unpause,
        clean_shutdown,
        clean_reboot,
        hard_shutdown,
        hard_reboot,
        suspend,
        resume,
    }

    public enum vm_power_state
    {
        Halted,
        Paused,
        Running,
        Suspended,
        unknown,
    }

    /// <summary>A reference to a server-side object of type T.</summary>
    public class XenRef<T>
    {
        public XenRef(string opaqueRef)
        {
            opaque_ref = opaqueRef;
        }

        public string opaque_ref { get; }
    }

    public class Host
    {
        public string address;
        public string name_label;
        public string name_description;
        public string edition;
        public Dictionary<string, string> software_version = new Dictionary<string, string>();

        public static List<XenRef<Host>> get_all(Session session) => throw Session.NotReachable(session);
        public static Host get_record(Session session, XenRef<Host> host) => throw Session.NotReachable(session);
        public static XenRef<Host_metrics> get_metrics(Session session, XenRef<Host> host) => throw Session.NotReachable(session);
    }

    public class Host_metrics
    {
        public long memory_total;
        public long memory_free;

        public static Host_metrics get_record(Session session, XenRef<Host_metrics> metrics) => throw Session.NotReachable(session);
    }

    public class SR
    {
        public string name_label;
        public string name_description;
        public string content_type;
        public long physical_utilisation;
        public long physical_size;

        public static List<XenRef<SR>> get_all(Session session) => throw Session.NotReachable(session);
        public static SR get_record(Session session, XenRef<SR> sr) => throw Session.NotReachable(session);
    }

    public class VM
    {
        public string name_label;
        public string name_description;
        public bool is_a_template;
        public bool is_control_domain;
        public vm_power_state power_state;
        public List<vm_operations> allowed_operations = new List<vm_operations>();
        public string[] tags = Array.Empty<string>();
        public XenRef<VM_metrics> metrics;
        public XenRef<VM_guest_metrics> guest_metrics;

        public static List<XenRef<VM>> get_all(Session session) => throw Session.NotReachable(session);
        public static VM get_record(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void assert_operation_valid(Session session, XenRef<VM> vm, vm_operations op) => throw Session.NotReachable(session);
        public static void start(Session session, XenRef<VM> vm, bool startPaused, bool force) => throw Session.NotReachable(session);
        public static void pause(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void unpause(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void clean_shutdown(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void clean_reboot(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void hard_shutdown(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void hard_reboot(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void suspend(Session session, XenRef<VM> vm) => throw Session.NotReachable(session);
        public static void resume(Session session, XenRef<VM> vm, bool startPaused, bool force) => throw Session.NotReachable(session);
    }

    public class VM_metrics
    {
        public DateTime start_time;

        public static VM_metrics get_record(Session session, XenRef<VM_metrics> metrics) => throw Session.NotReachable(session);
    }

    public class VM_guest_metrics
    {
        public Dictionary<string, string> os_version = new Dictionary<string, string>();

        public static VM_guest_metrics get_record(Session session, XenRef<VM_guest_metrics> metrics) => throw Session.NotReachable(session);
    }
}
