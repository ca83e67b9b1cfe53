/*
 * Records the outcome of saving one item: its ID, SaveResult and SaveMode. The constructor sets
 * these to Success and Edit, matching their DefaultValue attributes, so serializers that honor
 * them leave the defaults out.
 */
using System.Reflection;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [Obfuscation]
    public class SaveInfoItem
    {
        public SaveInfoItem()
        {
            this.Result = SaveResult.Success;
            this.SaveMode = SaveMode.Edit;
        }

        public Guid ID { get; set; }

        [System.ComponentModel.DefaultValue(SaveResult.Success)]
        public SaveResult Result { get; set; }

        [System.ComponentModel.DefaultValue(SaveMode.Edit)]
        public SaveMode SaveMode { get; set; }
    }
}
