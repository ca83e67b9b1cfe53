using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The parameters an entry's command line (or script) is formatted with: five fixed ones and any
    /// number of extra ones, each with a label, a kind and a default value stored encrypted under the key,
    /// as CmdConnection stores its own five.
    /// </summary>
    [Serializable]
    public class CustomParameters
    {
        private const string DefaultKey = "#1ta!ro";

        private string key = DefaultKey;

        public CmdParamDataType Parameter1DataType { get; set; }
        public CmdParamDataType Parameter2DataType { get; set; }
        public CmdParamDataType Parameter3DataType { get; set; }
        public CmdParamDataType Parameter4DataType { get; set; }
        public CmdParamDataType Parameter5DataType { get; set; }

        [DefaultValue("")] public string Parameter1Label { get; set; } = string.Empty;
        [DefaultValue("")] public string Parameter2Label { get; set; } = string.Empty;
        [DefaultValue("")] public string Parameter3Label { get; set; } = string.Empty;
        [DefaultValue("")] public string Parameter4Label { get; set; } = string.Empty;
        [DefaultValue("")] public string Parameter5Label { get; set; } = string.Empty;

        [DefaultValue("")] public string SafeParam1Default { get; set; } = string.Empty;
        [DefaultValue("")] public string SafeParam2Default { get; set; } = string.Empty;
        [DefaultValue("")] public string SafeParam3Default { get; set; } = string.Empty;
        [DefaultValue("")] public string SafeParam4Default { get; set; } = string.Empty;
        [DefaultValue("")] public string SafeParam5Default { get; set; } = string.Empty;

        [XmlIgnore] public string Parameter1DefaultValue { get => Decrypt(SafeParam1Default); set => SafeParam1Default = Encrypt(value); }
        [XmlIgnore] public string Parameter2DefaultValue { get => Decrypt(SafeParam2Default); set => SafeParam2Default = Encrypt(value); }
        [XmlIgnore] public string Parameter3DefaultValue { get => Decrypt(SafeParam3Default); set => SafeParam3Default = Encrypt(value); }
        [XmlIgnore] public string Parameter4DefaultValue { get => Decrypt(SafeParam4Default); set => SafeParam4Default = Encrypt(value); }
        [XmlIgnore] public string Parameter5DefaultValue { get => Decrypt(SafeParam5Default); set => SafeParam5Default = Encrypt(value); }

        /// <summary>The parameters after the fifth; their default values are encrypted.</summary>
        public ParameterData[] ExtraParametersData { get; set; } = Array.Empty<ParameterData>();

        public bool PromptForParametersOnOpen { get; set; }

        /// <summary>All the parameters in order, the five fixed ones first (default values encrypted).</summary>
        [XmlIgnore]
        public ParameterData[] ParametersData => new[]
        {
            new ParameterData { Label = Parameter1Label, Type = Parameter1DataType, DefaultValue = SafeParam1Default },
            new ParameterData { Label = Parameter2Label, Type = Parameter2DataType, DefaultValue = SafeParam2Default },
            new ParameterData { Label = Parameter3Label, Type = Parameter3DataType, DefaultValue = SafeParam3Default },
            new ParameterData { Label = Parameter4Label, Type = Parameter4DataType, DefaultValue = SafeParam4Default },
            new ParameterData { Label = Parameter5Label, Type = Parameter5DataType, DefaultValue = SafeParam5Default },
        }.Concat(ExtraParametersData.OrEmpty()).ToArray();

        /// <summary>The default values in the order of ParametersData, decrypted: the values "{1}", "{2}"... take.</summary>
        [XmlIgnore]
        public string[] ParametersValues => ParametersData.Select(data => Decrypt(data.DefaultValue)).ToArray();

        /// <summary>True when at least one parameter is in use.</summary>
        public bool Any() => ParametersData.Any(data => data.Type != CmdParamDataType.Unused);

        public string Key() => key;

        public void SetKey(string value) => key = string.IsNullOrEmpty(value) ? DefaultKey : value;

        public string Encrypt(string value) => string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, key);

        private string Decrypt(string value) => string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.DecryptBasic(value, key);
    }
}
