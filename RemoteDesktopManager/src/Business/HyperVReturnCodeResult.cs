/*
 * Wraps a Hyper-V return code with two flags that mark when the target virtual machine or snapshot
 * could not be found.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVReturnCodeResult
    {
        /// <summary>
        /// This parameterless constructor lets XmlSerializer create instances. It delegates to the
        /// other constructor with Unknown, which also matches the DefaultValue on ReturnCode.
        /// </summary>
        public HyperVReturnCodeResult()
            : this(HyperVReturnCode.Unknown)
        {

        }

        public HyperVReturnCodeResult(HyperVReturnCode returnCode)
        {
            ReturnCode = returnCode;
            VMCouldNotBeFound = false;
            VMSnapshotCouldNotBeFound = false;
        }

        [DefaultValue(HyperVReturnCode.Unknown)]
        public HyperVReturnCode ReturnCode
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool VMCouldNotBeFound
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool VMSnapshotCouldNotBeFound
        {
            get;
            set;
        }
    }
}
