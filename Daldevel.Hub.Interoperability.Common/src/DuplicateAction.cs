/*
 * Choices for an item that already exists, each with a fixed number from 0 to 6.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Includes holds 0 and 4, cast from Cancel and OverwriteAll.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { (int)DuplicateAction.Cancel, (int)DuplicateAction.OverwriteAll })]
    public enum DuplicateAction
    {
        Cancel = 0,
        Ignore = 1,
        IgnoreAll = 2,
        Overwrite = 3,
        OverwriteAll = 4,
        Add = 5,
        AddAll = 6
    }
}
