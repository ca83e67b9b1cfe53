/*
 * Holds one registry value and its location in a form XmlSerializer can carry. The hive and value
 * type are stored as raw numbers, and the data lives in one of five typed slots: a list of int, a
 * DWORD, a QWORD, a single string and a string list. GetValueData and SetValueData choose the slot
 * from ValueType, so ValueType must be set before either call. Slots that do not match the type
 * are kept but ignored by both methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteRegistryKeyValueData
    {
        /// <summary>
        /// Every slot is initialised here, so GetValueData meets no null list unless a caller later
        /// assigns null. SubKeyName is not set here and starts as null.
        /// </summary>
        public RemoteRegistryKeyValueData()
        {
            ValueDataBinary = new List<int>();
            ValueDataDWORD = 0;
            ValueDataMultiString = new List<string>();
            ValueDataQWORD = 0;
            ValueDataString = string.Empty;

            DefKey = (uint)RemoteRegistryHive.HKEY_CLASSES_ROOT;
            ValueType = (int)RemoteRegistryKeyValueType.REG_SZ;
            ValueName = string.Empty;
        }

        [DefaultValue((uint)RemoteRegistryHive.HKEY_CLASSES_ROOT)]
        public uint DefKey
        {
            get;
            set;
        }
        
        [DefaultValue("")]
        public string SubKeyName
        {
            get; 
            set; 
        }

        public List<int> ValueDataBinary
        {
            get;
            set;
        }
        
        [DefaultValue(0)]
        public uint ValueDataDWORD
        {
            get;
            set;
        }
        
        public List<string> ValueDataMultiString
        {
            get;
            set;
        }
        
        [DefaultValue(0)]
        public ulong ValueDataQWORD
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ValueDataString
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ValueName
        {
            get;
            set;
        }

        [DefaultValue((int)RemoteRegistryKeyValueType.REG_SZ)]
        public int ValueType
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the slot that matches ValueType, boxed: an int array for REG_BINARY, a uint for
        /// REG_DWORD, a ulong for REG_QWORD, a string for REG_SZ and REG_EXPAND_SZ, and a string
        /// array for REG_MULTI_SZ. Any other ValueType leaves the result null.
        /// </summary>
        public object GetValueData()
        {
            object valueData = null;
            switch ((RemoteRegistryKeyValueType)this.ValueType)
            {
                case RemoteRegistryKeyValueType.REG_BINARY:
                    // ToArray gives the caller a new array, so changing it does not alter
                    // ValueDataBinary; a null list here would throw.
                    valueData = ValueDataBinary.ToArray();
                    break;

                case RemoteRegistryKeyValueType.REG_DWORD:
                    valueData = ValueDataDWORD;
                    break;

                case RemoteRegistryKeyValueType.REG_EXPAND_SZ:
                    valueData = ValueDataString;
                    break;

                case RemoteRegistryKeyValueType.REG_MULTI_SZ:
                    valueData = ValueDataMultiString.ToArray();
                    break;

                case RemoteRegistryKeyValueType.REG_QWORD:
                    valueData = ValueDataQWORD;
                    break;

                case RemoteRegistryKeyValueType.REG_SZ:
                    valueData = ValueDataString;
                    break;
            }

            return valueData;
        }

        /// <summary>
        /// Writes valueData into the slot chosen by ValueType only when its runtime type matches
        /// exactly; otherwise nothing changes and no error is raised. For example, with ValueType
        /// REG_DWORD a boxed int 5 fails the UInt32 test and is dropped, while 5u is stored.
        /// </summary>
        public void SetValueData(object valueData)
        {
            switch ((RemoteRegistryKeyValueType)this.ValueType)
            {
                case RemoteRegistryKeyValueType.REG_BINARY:
                    {
                        // Only an int array is accepted; a byte array or a List<int> fails the
                        // as-cast and is ignored.
                        var valueDataBinary = valueData as int[];
                        if (null != valueDataBinary)
                        {
                           this.ValueDataBinary = valueDataBinary.ToList();
                        }

                        break;
                    }

                case RemoteRegistryKeyValueType.REG_DWORD:
                    {
                        if (valueData is UInt32)
                        {
                            this.ValueDataDWORD = (UInt32)valueData;
                        }

                        break;
                    }

                case RemoteRegistryKeyValueType.REG_SZ:
                case RemoteRegistryKeyValueType.REG_EXPAND_SZ:
                    {
                        if (valueData is string)
                        {
                            this.ValueDataString = (string)valueData;
                        }

                        break;
                    }

                case RemoteRegistryKeyValueType.REG_MULTI_SZ:
                    {
                        var valueDataMultiString = valueData as string[];
                        if (null != valueDataMultiString)
                        {
                            this.ValueDataMultiString = valueDataMultiString.ToList();
                        }

                        break;
                    }

                case RemoteRegistryKeyValueType.REG_QWORD:
                    {
                        if (valueData is UInt64)
                        {
                            this.ValueDataQWORD = (UInt64)valueData;
                        }

                        break;
                    }
            }
        }

        #region ShouldSerialize

        /// <summary>
        /// Null or empty lists are left out of the XML, so a non-list value does not write empty
        /// list elements.
        /// </summary>
        public bool ShouldSerializeValueDataBinary()
        {
            return ValueDataBinary != null && ValueDataBinary.Count > 0;
        }

        public bool ShouldSerializeValueDataMultiString()
        {
            return ValueDataMultiString != null && ValueDataMultiString.Count > 0;
        }
        
        #endregion
    }
}
