/*
 * Reference types step by 16 from 16 to 192, so their low four bits are always zero; the generator
 * attribute excludes 0.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Excludes = new Int32[] { 0 })]
    public enum AssetLogItemReferenceType : int
    {
        Account = 16,
        User = 32,
        Role = 48,
        Definition = 64,
        PasswordTemplate = 80,
        Repository = 96,
        Element = 112,
        Password = 128,
        Attachment = 144,
        Handbook = 160,
        HandbookPage = 176,
        HandbookFile = 192
    }
}
