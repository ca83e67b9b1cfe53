/*
 * Fills a static collection shared across the partial ConnectionLoaderManager class with a fixed
 * table. The table pairs names, each fetched from StringTable by a numeric ID, with a
 * ConnectionLoaderPropertyType value of String, Enum, Bool, Int or Complex. The method here only
 * writes to that collection. It reads nothing back and returns nothing, so the entries matter only
 * to whatever later consults c6237914029f233706b08844ccb457338. The field must already hold a
 * collection before the method runs, because every line calls Add on it directly.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Runs the Add calls one after another with no branching and no check for entries already
        /// present. If the field is null, the first Add throws NullReferenceException and nothing
        /// is registered. Calling this twice offers every key a second time, and how that is
        /// handled is left to the collection's own Add.
        /// </summary>
        private static void RegisterKnownTypes()
        {
            // The number passed to StringTable.Get only selects a string. The key that gets
            // registered is the returned text, so changing the number changes which name is
            // registered, not where the entry sits.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(148973), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(149036), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(149065), ConnectionLoaderPropertyType.String);
            // Types are interleaved rather than grouped, and the IDs are not ascending. For
            // example, 70366 comes between 149065 and 149098. Insertion order therefore follows
            // this listing, not the IDs or the types.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(70366), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(149098), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(149119), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(149146), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(149189), ConnectionLoaderPropertyType.String);
            // Each entry pairs a name with a single type, and the same type appears beside many
            // different names. So the type alone cannot be used to find a name, only the reverse.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(148944), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(69477), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(108148), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114032), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115320), ConnectionLoaderPropertyType.Enum);
            // Int entries are spread through the table rather than kept together. Keeping a new
            // Int entry next to these lines has no effect on how it is stored.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115812), ConnectionLoaderPropertyType.Int);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114091), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114118), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115839), ConnectionLoaderPropertyType.Int);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114151), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115357), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115424), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114172), ConnectionLoaderPropertyType.Bool);
            // This is the only entry registered as ConnectionLoaderPropertyType.Complex. Every
            // other line uses String, Enum, Bool or Int, so code that branches on Complex is
            // reached only through this name.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(117139), ConnectionLoaderPropertyType.Complex);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116113), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115455), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116146), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115880), ConnectionLoaderPropertyType.Int);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114193), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114240), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114275), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114310), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114355), ConnectionLoaderPropertyType.Bool);
            // An ID far below its neighbours, such as 26609 here, is still an ordinary lookup into
            // StringTable. The size of the number has no meaning for the entry.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(26609), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116185), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114402), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114441), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114488), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114539), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114560), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116216), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114581), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114644), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116229), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116254), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116297), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116322), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116359), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116406), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116449), ConnectionLoaderPropertyType.String);
            // StringTable.Get is evaluated before each Add. If either call throws partway down the
            // list, the entries above stay in the collection and the ones below are never added,
            // leaving a partial table.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115498), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115579), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114691), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114706), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114769), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115612), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116496), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116521), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115635), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116552), ConnectionLoaderPropertyType.String);
            // Enum, Int and Bool entries continue to alternate here without any pattern. Each line
            // is independent of the ones around it, so removing one entry does not shift or alter
            // the others.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115917), ConnectionLoaderPropertyType.Int);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114800), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114855), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114884), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116642), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116703), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116758), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116825), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115668), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116880), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116903), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115940), ConnectionLoaderPropertyType.Int);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114925), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116938), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116955), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(116982), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115959), ConnectionLoaderPropertyType.Int);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(117017), ConnectionLoaderPropertyType.String);
            // A new known name needs one more line with its StringTable ID and its type. Reusing
            // an ID already listed would offer the same key twice, with the result decided by the
            // collection's Add.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(112491), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(117038), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(114976), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115021), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115044), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115067), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115711), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115125), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115182), ConnectionLoaderPropertyType.Bool);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115734), ConnectionLoaderPropertyType.Enum);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115227), ConnectionLoaderPropertyType.Bool);
            // Like 26609 earlier, 26539 sits outside the range of nearby IDs but is registered the
            // same way as every other String entry.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(26539), ConnectionLoaderPropertyType.String);
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115763), ConnectionLoaderPropertyType.Enum);
            // This is the last Add. After it the method ends with no validation, sorting or count
            // check, so the collection holds exactly what these calls inserted.
            c6237914029f233706b08844ccb457338.Add(StringTable.Get(115990), ConnectionLoaderPropertyType.Int);
        }
    }
}
