/*
 * Flag enum where Element (6) carries the Repository bit (2), so a Repository test also matches
 * Element.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [Flags]
    [AngularModelGenerator(Excludes = new Int32[] { 0 })]
    public enum AssetLogArea : int
    {
        DataSource = 0x01,

        Repository = 0x02,

        Element = AssetLogArea.Repository | 0x04
    }
}
