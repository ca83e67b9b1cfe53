/*
 * Carries a batch of remote command requests as an XML-serializable object: one connection context
 * for the batch, plus lists of command names and per-command inputs. The constructor fills every
 * member, so a new instance has empty lists and an empty context rather than nulls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteCommandBatchInput
    {
        public RemoteCommandBatchInput()
        {
            CommandNames = new List<string>();
            CommandInputs = new List<RemoteCommandInput>();
            ConnectionContext = string.Empty;
        }

        [DefaultValue("")]
        public string ConnectionContext
        {
            get; 
            set;
        }
        
        public List<RemoteCommandInput> CommandInputs
        { 
            get;
            set; 
        }

        public List<string> CommandNames
        {
            get; 
            set;
        }

        #region ShouldSerialize

        /// <summary>
        /// XmlSerializer finds these ShouldSerialize methods by naming convention. A null or empty
        /// list is left out of the XML entirely.
        /// </summary>
        public bool ShouldSerializeCommandInputs()
        {
            return CommandInputs != null && CommandInputs.Count > 0;
        }

        public bool ShouldSerializeCommandNames()
        {
            return CommandNames != null && CommandNames.Count > 0;
        }
        
        #endregion
    }
}
