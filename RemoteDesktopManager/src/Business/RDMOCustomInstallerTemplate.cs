/*
 * Describes an installer template: a Guid ID, template name, description, default installer name
 * and visibility flag, all plain settable properties.
 */
using System.Reflection;
using System;

using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business {
    [Obfuscation]
    public class RDMOCustomInstallerTemplate
    {
        public RDMOCustomInstallerTemplate()
        {

        }

        public string DefaultInstallerName { get; set; }

        public string Description { get; set; }

        public Guid ID { get; set; }

        public bool IsVisible { get; set; }

        public string TemplateName { get; set; }
    }
}
