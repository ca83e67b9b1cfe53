/*
 * Text is 0, so an unset value reads as Text.
 */
using System;

using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum CustomFieldValueType : int
    {
        Text = 0,
        Boolean = 1,
        Hidden = 2
    }
}
