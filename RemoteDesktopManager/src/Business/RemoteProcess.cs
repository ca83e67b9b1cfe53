/*
 * Holds one process snapshot as plain properties for XML serialization through the pregenerated
 * Core.XmlSerializers assembly. Each property is a string or an unsigned integer, except
 * CreationDate, which is the only DateTime. Each string and integer declares a DefaultValue equal
 * to its starting value, so empty strings are left out of the XML, and ShouldSerializeCreationDate
 * does the same for an unset CreationDate. Deserializing fills only the elements present and
 * leaves the rest at their constructor or zero values.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{    
    [Serializable()]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteProcess
    {
        /// <summary>
        /// Only the string properties and CreationDate are set here. The integer properties rely on
        /// the runtime's zero initialization, which equals their declared DefaultValue of 0.
        /// </summary>
        public RemoteProcess()
        {
            this.Caption               = String.Empty;
            this.CommandLine           = String.Empty;
            this.CreationClassName     = String.Empty;
            this.CreationDate          = DateTime.MinValue;
            this.CSCreationClassName   = String.Empty;
            this.CSName                = String.Empty;
            this.Description           = String.Empty;
            this.ExecutablePath        = String.Empty;
            this.ExecutionState        = String.Empty;
            // InstallDate and TerminationDate are strings, unlike CreationDate. They therefore
            // start empty and are omitted through their DefaultValue attributes rather than
            // through a ShouldSerialize method.
            this.InstallDate           = String.Empty;
            this.Name                  = String.Empty;
            this.OSCreationClassName   = String.Empty;
            this.OSName                = String.Empty;
            this.Status                = String.Empty;
            this.TerminationDate       = String.Empty;
            this.WindowsVersion        = String.Empty;
        }

        [DefaultValue("")]
        public String Caption { get; set; }
        
        [DefaultValue("")]
        public String CommandLine { get; set; }
        
        [DefaultValue("")]
        public String CreationClassName { get; set; }
        
        public DateTime CreationDate { get; set; }
        
        [DefaultValue("")]
        public String CSCreationClassName { get; set; }
        
        [DefaultValue("")]
        public String CSName { get; set; }
        
        [DefaultValue("")]
        public String Description { get; set; }
        
        [DefaultValue("")]
        public String ExecutablePath { get; set; }
        
        [DefaultValue("")]
        public String ExecutionState { get; set; }
        
        /// <summary>
        /// Handle and the other UInt64 properties hold values up to 18,446,744,073,709,551,615,
        /// while the UInt32 properties stop at 4,294,967,295. Filling a UInt32 property from a
        /// wider integer therefore needs an explicit cast in C#.
        /// </summary>
        [DefaultValue(0)]
        public UInt64 Handle { get; set; }
        
        [DefaultValue(0)]
        public UInt32 HandleCount { get; set; }
        
        [DefaultValue("")]
        public String InstallDate { get; set; }
        
        [DefaultValue(0)]
        public UInt64 KernelModeTime { get; set; }
        
        [DefaultValue(0)]
        public UInt32 MaximumWorkingSetSize { get; set; }
        
        [DefaultValue(0)]
        public UInt32 MinimumWorkingSetSize { get; set; }
        
        [DefaultValue("")]
        public String Name { get; set; }
        
        [DefaultValue("")]
        public String OSCreationClassName { get; set; }
        
        [DefaultValue("")]
        public String OSName { get; set; }
        
        [DefaultValue(0)]
        public UInt64 OtherOperationCount { get; set; }
        
        [DefaultValue(0)]
        public UInt64 OtherTransferCount { get; set; }
        
        [DefaultValue(0)]
        public UInt32 PageFaults { get; set; }
        
        [DefaultValue(0)]
        public UInt32 PageFileUsage { get; set; }
        
        [DefaultValue(0)]
        public UInt32 ParentProcessId { get; set; }
        
        [DefaultValue(0)]
        public UInt32 PeakPageFileUsage { get; set; }
        
        [DefaultValue(0)]
        public UInt64 PeakVirtualSize { get; set; }
        
        [DefaultValue(0)]
        public UInt32 PeakWorkingSetSize { get; set; }
        
        [DefaultValue(0)]
        public UInt32 Priority { get; set; }
        
        [DefaultValue(0)]
        public UInt64 PrivatePageCount { get; set; }
        
        [DefaultValue(0)]
        public UInt32 ProcessId { get; set; }
        
        [DefaultValue(0)]
        public UInt32 QuotaNonPagedPoolUsage { get; set; }
        
        [DefaultValue(0)]
        public UInt32 QuotaPagedPoolUsage { get; set; }
        
        [DefaultValue(0)]
        public UInt32 QuotaPeakNonPagedPoolUsage { get; set; }
        
        [DefaultValue(0)]
        public UInt32 QuotaPeakPagedPoolUsage { get; set; }
        
        [DefaultValue(0)]
        public UInt64 ReadOperationCount { get; set; }
        
        [DefaultValue(0)]
        public UInt64 ReadTransferCount { get; set; }
        
        [DefaultValue(0)]
        public UInt32 SessionId { get; set; }
        
        [DefaultValue("")]
        public String Status { get; set; }
        
        [DefaultValue("")]
        public String TerminationDate { get; set; }
      
        [DefaultValue(0)]
        public UInt32 ThreadCount { get; set; }
        
        [DefaultValue(0)]
        public UInt64 UserModeTime { get; set; }
        
        [DefaultValue(0)]
        public UInt64 VirtualSize { get; set; }
        
        [DefaultValue("")]
        public String WindowsVersion { get; set; }
        
        [DefaultValue(0)]
        public UInt64 WorkingSetSize { get; set; }
        
        [DefaultValue(0)]
        public UInt64 WriteOperationCount { get; set; }
        
        [DefaultValue(0)]
        public UInt64 WriteTransferCount { get; set; }
        
        /// <summary>
        /// Returning false for MinValue keeps an unset CreationDate out of the XML. Reading such
        /// XML back leaves CreationDate at the constructor's MinValue, so the round trip preserves
        /// the unset state.
        /// </summary>
        public Boolean ShouldSerializeCreationDate()
        {
            return this.CreationDate != DateTime.MinValue;
        }
    }
}
