/*
 * A name and value pair; DefaultValue marks empty as the default, but the parameterless
 * constructor leaves both properties null.
 */
using System.ComponentModel;

// ReSharper disable once CheckNamespace

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SessionRecordingAttribute
    {
        [DefaultValue("")] public string Name { get; set; }

        [DefaultValue("")] public string Value { get; set; }

        public SessionRecordingAttribute()
        {
        }

        public SessionRecordingAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
