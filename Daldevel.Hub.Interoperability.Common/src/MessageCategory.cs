/*
 * Message severity levels numbered 0 to 3, from Default up to Urgent.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum MessageCategory
    {
        Default = 0,
        Information = 1,
        Warning = 2,
        Urgent = 3,
    }
}
