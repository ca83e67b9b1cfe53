/*
 * Builds two lookup tables that tell the connection loader what kind of value each named property
 * carries: one table for connection entries and one for group entries. Each method copies a static
 * dictionary field of the partial class into a local and fills it with keys from
 * EncodedStrings.Get, each paired with a ConnectionLoaderPropertyType. The local refers to the
 * same dictionary object as the field, so every Add lands in the shared table that other parts of
 * the class read. Both fields must already hold dictionaries before these methods run. Each method
 * can fill its table only once unless the table is emptied first, because Dictionary.Add throws
 * ArgumentException for a key that is already present.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Fills the connection property table, using the Bool, Int, String and Enum types plus a
        /// single Complex entry.
        /// </summary>
        static void RegisterLoaderProperties()
        {
            // Copying the field into a local copies no entries, because Dictionary is a reference
            // type. If the field is null, the first Add throws NullReferenceException.
            Dictionary<string, ConnectionLoaderPropertyType> map = c48ec6787cd9b781a266aa751d0c2ae72;

            // Each line pairs the string returned for one index with a type. For example, the name
            // returned for index 114032 is stored as Bool, so looking up that exact string in this
            // table yields ConnectionLoaderPropertyType.Bool.
            map.Add(EncodedStrings.Get(114032), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115320), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(115812), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(114091), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114118), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115839), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(114151), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115357), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(115424), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(114172), ConnectionLoaderPropertyType.Bool);
            // This is the only Complex entry in either table; the group table has no Complex key.
            map.Add(EncodedStrings.Get(117139), ConnectionLoaderPropertyType.Complex);
            map.Add(EncodedStrings.Get(116113), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115455), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(116146), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115880), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(114193), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114240), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114275), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114310), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114355), ConnectionLoaderPropertyType.Bool);
            // Each Add is independent, so the order of these lines changes no lookup result. A new
            // property can go anywhere in the list, as long as its string is not already a key in
            // this table.
            map.Add(EncodedStrings.Get(26609), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116185), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(114402), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114441), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114488), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114539), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114560), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(116216), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(114581), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114644), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(116229), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116254), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116297), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116322), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116359), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116406), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116449), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115498), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(115579), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(114691), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114706), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114769), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115612), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(116496), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116521), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115635), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(116552), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115917), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(114800), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(116607), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(114855), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(114884), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(116642), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116703), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116758), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116825), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115668), ConnectionLoaderPropertyType.Enum);
            // Five indices are registered in both tables: 116880, 115940, 112491, 117038 and
            // 26539. Each has the same type in both tables. Sharing a key across the two tables is
            // allowed, because they are separate dictionaries.
            map.Add(EncodedStrings.Get(116880), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116903), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115940), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(114925), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(116938), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116955), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(116982), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115959), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(117017), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(112491), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(117038), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(114976), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115021), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115044), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115067), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(117073), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115082), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115711), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(115125), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115182), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(115734), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(115227), ConnectionLoaderPropertyType.Bool);
            // Index 26539 is one of the shared keys. If its type is changed here, the group table
            // will report a different type for the same name unless it is changed there too.
            map.Add(EncodedStrings.Get(26539), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(117104), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(115763), ConnectionLoaderPropertyType.Enum);
            // This is the last Add. If an earlier call throws, for example on a duplicate key, the
            // entries added before it stay in the table and the later ones are never added, since
            // nothing here rolls back.
            map.Add(EncodedStrings.Get(115990), ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Fills the group property table the same way as RegisterLoaderProperties, but into a
        /// different dictionary field. The two methods can therefore run in either order without
        /// affecting each other's keys.
        /// </summary>
        static void RegisterGroupLoaderProperties()
        {
            // The aliasing works as in the connection method: entries added through map appear in
            // the field, and the field must not be null.
            Dictionary<string, ConnectionLoaderPropertyType> map = cfac4e036b5600a0bdb4ad4eb613e4d92;

            // Keys here are checked for uniqueness only against this dictionary. A repeated string
            // within the group list makes Add throw at the repeated line. Calling the method a
            // second time without clearing the field throws at this first line, because its key is
            // already present.
            map.Add(EncodedStrings.Get(117186), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(142999), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(117205), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(143711), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(143040), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(143079), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(143742), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(144111), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(62095), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(113878), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(143811), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(143177), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(143826), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(60925), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(128801), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(128838), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(121409), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(123372), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(160417), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(143471), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(143230), ConnectionLoaderPropertyType.Bool);
            // Shared with the connection table as String, like index 112491 and index 117038
            // further down.
            map.Add(EncodedStrings.Get(116880), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(144138), ConnectionLoaderPropertyType.String);
            // Shared with the connection table as Int; it is the only shared key that is not a
            // String.
            map.Add(EncodedStrings.Get(115940), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(143510), ConnectionLoaderPropertyType.Enum);
            map.Add(EncodedStrings.Get(143849), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(112491), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(129765), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(129802), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(129863), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(117038), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(176760), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(117224), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(113669), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(113708), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(176652), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(176791), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(176745), ConnectionLoaderPropertyType.Int);
            map.Add(EncodedStrings.Get(176806), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(143332), ConnectionLoaderPropertyType.Bool);
            // Index 26539 is the last of the five shared keys and is String in both tables, so a
            // type change made in only one method would make the two tables disagree for the same
            // name.
            map.Add(EncodedStrings.Get(26539), ConnectionLoaderPropertyType.String);
            map.Add(EncodedStrings.Get(143349), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(176699), ConnectionLoaderPropertyType.Bool);
            map.Add(EncodedStrings.Get(176712), ConnectionLoaderPropertyType.Bool);
            // The group table ends with an Int entry and uses only the Bool, String, Int and Enum
            // types. Any code that looks up a name missing from this list gets no entry from this
            // table, whatever the connection table holds for that name.
            map.Add(EncodedStrings.Get(117309), ConnectionLoaderPropertyType.Int);
        }
    }
}
