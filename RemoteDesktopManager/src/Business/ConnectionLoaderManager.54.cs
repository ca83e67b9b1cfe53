/*
 * Fills two lookup tables shared across the static partial ConnectionLoaderManager class. Each
 * entry pairs a property key, fetched from StringTable by numeric id, with the
 * ConnectionLoaderPropertyType fixed for that key. InitializeConnectPropertyTypes adds 84 entries
 * to cce48433403dddd8548dd3ac903218b0e, and InitializeModulePropertyTypes adds 6 entries to
 * cb1d3246f79011812d72c6328de6da783. Both methods only call Add, so the fields must already hold
 * instances when they run; a null field would raise NullReferenceException on the first Add.
 * Neither method clears its table or checks for entries already present, so each should run once
 * per table instance.
 */
using System;
using Daldevel.Resources;
using Newtonsoft.Json.Linq;


namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Methods

        /// <summary>
        /// Registers the connection-level keys: 32 Bool, 31 String, 13 Enum, 7 Int and one Complex,
        /// 84 in all. The key text is whatever StringTable.Get returns for each id at call time,
        /// while the type beside it is fixed here. Changing how a property is typed means editing
        /// its line here, and adding a property means another Add with its own id. Entries follow
        /// no grouping by type, so placement within the list carries no meaning beyond call order.
        /// </summary>
        private static void InitializeConnectPropertyTypes()
        {
            // The ids used in this method are all different from one another. Different ids do not
            // by themselves promise different strings, so a new id whose text matched an existing
            // key would repeat a key in this table.
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(70366), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(165032), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(165077), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114032), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115320), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115812), ConnectionLoaderPropertyType.Int);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114091), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114118), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115839), ConnectionLoaderPropertyType.Int);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114151), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115357), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115424), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114172), ConnectionLoaderPropertyType.Bool);
            // This is the only Complex entry in either table, and every other entry is a scalar
            // kind. A consumer that branches on ConnectionLoaderPropertyType and handles only
            // Bool, String, Enum and Int would not cover this key.
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(117139), ConnectionLoaderPropertyType.Complex);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116113), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115455), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116146), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115880), ConnectionLoaderPropertyType.Int);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114193), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114240), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114275), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114310), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114355), ConnectionLoaderPropertyType.Bool);
            // This id and the one at the later String entry near the end sit far below the other
            // String ids. The type is still taken only from the second argument, so the size of an
            // id says nothing about the kind of value stored.
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(26609), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116185), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114402), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114441), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114488), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114539), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114560), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116216), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114581), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114644), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116229), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116254), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116297), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116322), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116359), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116406), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116449), ConnectionLoaderPropertyType.String);
            // From here the list mixes Enum, Bool, String and Int entries in turn. Each Add stands
            // alone, so reordering these lines changes only the order of the calls, not the type
            // stored for any key.
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115498), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115579), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114691), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114706), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114769), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115612), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116496), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116521), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115635), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116552), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115917), ConnectionLoaderPropertyType.Int);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114800), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114855), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114884), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116642), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116703), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116758), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116825), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115668), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116880), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116903), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115940), ConnectionLoaderPropertyType.Int);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114925), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116938), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116955), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(116982), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115959), ConnectionLoaderPropertyType.Int);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(117017), ConnectionLoaderPropertyType.String);
            // Another String entry whose id falls outside the range of its neighbours. The pairing
            // is still one id to one type, with nothing derived from the number itself.
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(112491), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(117038), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(114976), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115021), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115044), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115067), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(117073), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115082), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115711), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115125), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115182), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115734), ConnectionLoaderPropertyType.Enum);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115227), ConnectionLoaderPropertyType.Bool);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(26539), ConnectionLoaderPropertyType.String);
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115763), ConnectionLoaderPropertyType.Enum);
            // Last connection entry. A line added after it joins the same table, and nothing here
            // sorts, validates or counts the entries once they are in.
            cce48433403dddd8548dd3ac903218b0e.Add(StringTable.Get(115990), ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Registers the module-level keys in a second, separate table: one String and five Bool,
        /// six in all. None of these ids appears in InitializeConnectPropertyTypes, and the two
        /// methods write to different fields, so they can run in either order without affecting
        /// each other.
        /// </summary>
        private static void InitializeModulePropertyTypes()
        {
            // This is the single String entry in the module table; every other module key is a
            // Bool.
            cb1d3246f79011812d72c6328de6da783.Add(StringTable.Get(26517), ConnectionLoaderPropertyType.String);
            // The five Bool entries that follow use consecutive, increasing ids. Their order here
            // has no effect on the type each key maps to.
            cb1d3246f79011812d72c6328de6da783.Add(StringTable.Get(165102), ConnectionLoaderPropertyType.Bool);
            cb1d3246f79011812d72c6328de6da783.Add(StringTable.Get(165145), ConnectionLoaderPropertyType.Bool);
            cb1d3246f79011812d72c6328de6da783.Add(StringTable.Get(165162), ConnectionLoaderPropertyType.Bool);
            cb1d3246f79011812d72c6328de6da783.Add(StringTable.Get(165191), ConnectionLoaderPropertyType.Bool);
            // Last module entry. Calling this method a second time would repeat all six Add calls
            // on the same table instance, because nothing above guards against a repeat run.
            cb1d3246f79011812d72c6328de6da783.Add(StringTable.Get(165226), ConnectionLoaderPropertyType.Bool);
        }

        #endregion
    }
}
