/*
 * Single-member int enum: Email is 0, the only value and the default.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Includes = new Int32[] { 4 })]
    public enum AssetConfirmationType : int
    {
        Email = 0
    }
}
