/*
 * Collects the distinct, non-empty CPU and memory values from every connection in
 * ConnectionManager.Connections. It exposes them to the hardware view through the KVC keys cpus
 * and memories. Both lists are rebuilt on AwakeFromNib and on each connection change, and the
 * property setters raise change notifications so bound controls reload.
 */
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoHardwareViewController")]
    public class ConnectionMetaInfoHardwareViewController : BaseConnectionMetaInfoController
    {
        #region Variables
        string[] _cpuList;
        string[] _memoryList;
        #endregion
        #region Properties

        public ConnectionMetaInfoHardwareViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoHardwareViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionMetaInfoHardwareViewController()
            : base("ConnectionMetaInfoHardwareView")
        {
        }

        public new ConnectionMetaInfoHardwareView View => (ConnectionMetaInfoHardwareView)base.View;

        /// <summary>
        /// The setter wraps the assignment in WillChangeValue/DidChangeValue for the key cpus, so
        /// bindings see each rebuilt array.
        /// </summary>
        [Export("cpus")]
        string[] CpuList
        {
            get { return _cpuList; }
            set
            {
                WillChangeValue("cpus");
                _cpuList = value;
                DidChangeValue("cpus");
            }
        }

        /// <summary>
        /// Same notification pattern as CpuList, under the key memories.
        /// </summary>
        [Export("memories")]
        string[] MemoryList
        {
            get { return _memoryList; }
            set
            {
                WillChangeValue("memories");
                _memoryList = value;
                DidChangeValue("memories");
            }
        }
        #endregion

        #region Events
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            LoadCpu();
        }

        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();

            LoadCpu();
        }

        /// <summary>
        /// Fills both the CPU and memory lists despite the name. Duplicates are dropped with an
        /// exact, case-sensitive Contains check, keeping first-seen order. Example: Cpu values
        /// "i7", "", "i7", "Xeon" give ["i7", "Xeon"].
        /// </summary>
        private void LoadCpu()
        {
            var connections = ConnectionManager.Connections;
            var cpuList = new List<string>();
            var memoryList = new List<string>();

            foreach (var connection in connections)
            {
                if (!string.IsNullOrEmpty(connection.MetaInformation.Cpu))
                {
                    if (!cpuList.Contains(connection.MetaInformation.Cpu))
                    {
                        cpuList.Add(connection.MetaInformation.Cpu);
                    }
                }

                if (!string.IsNullOrEmpty(connection.MetaInformation.Memory))
                {
                    if (!memoryList.Contains(connection.MetaInformation.Memory))
                    {
                        memoryList.Add(connection.MetaInformation.Memory);
                    }
                }
            }

            // Assigning through the properties rather than the fields is what sends the change
            // notifications.
            CpuList = cpuList.ToArray();
            MemoryList = memoryList.ToArray();
        }
        #endregion
    }
}
