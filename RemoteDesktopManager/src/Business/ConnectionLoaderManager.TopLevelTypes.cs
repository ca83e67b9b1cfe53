/*
 * Fills three static collections of the ConnectionLoaderManager partial class with pairs of a key
 * and a ConnectionLoaderPropertyType value, and each method fills its own collection. Every key is
 * the result of calling A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c with
 * a fixed integer argument. The methods only add entries and return nothing, so a table can serve
 * lookups only after its method has run. Each method writes to a different field and reads none,
 * so the three methods can run in any order relative to one another. Each method does need its
 * field to exist beforehand, because calling Add on a null field throws NullReferenceException
 * before any entry is added.
 */
using System;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Adds 101 entries to c94540b16656c1d97fc9f4533fb967068, one per statement, without
        /// checking for keys already present. Of these, 71 map to String, 13 to Bool, 6 to Enum, 4
        /// to Int, 4 to NullableDateTime, 2 to StringArray and 1 to Complex. A second call repeats
        /// every Add with the same arguments, so the result then depends on how the collection's
        /// Add handles a key it already holds. A Dictionary, for example, throws ArgumentException
        /// on the first repeat, and every later statement is skipped.
        /// </summary>
        private static void InitializeConnectionPropertyTypes()
        {
            // The key expression is evaluated before Add runs. If that call throws, neither this
            // entry nor any later one in the method is added, and the entries added before the
            // exception stay in the table.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(26594), ConnectionLoaderPropertyType.String);
            // First of four Int entries. The others use arguments 149858, 149883 and 149914 and
            // are spread through the list, so changing a key's type means editing only the one
            // statement that adds it.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149813), ConnectionLoaderPropertyType.Int);
            // First of six Enum entries, with arguments 149670, 149719, 149742, 79847, 149765 and
            // 149792. They are not grouped, so the argument value is the way to find one.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149670), ConnectionLoaderPropertyType.Enum);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149937), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149962), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149979), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150024), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150035), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150060), ConnectionLoaderPropertyType.String);
            // No two statements in this table pass the same argument, even where the values are
            // close, such as 79877 here and 79886 further down. A new entry that reused 79877
            // would pass this line's argument again, and if that yields the same key it would meet
            // the collection's duplicate-key handling.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79877), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79796), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(108642), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150069), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150096), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149719), ConnectionLoaderPropertyType.Enum);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149742), ConnectionLoaderPropertyType.Enum);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150123), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79912), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150154), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149858), ConnectionLoaderPropertyType.Int);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150161), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150190), ConnectionLoaderPropertyType.String);
            // From here up to the first StringArray entry, one group repeats five times: a Bool
            // key followed by two String keys. The first group uses arguments 149241, 150229 and
            // 150264, and the last uses 149389, 150509 and 150544. Adding an entry inside this
            // stretch breaks that pattern but does not change how any key is stored.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149241), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150229), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150264), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149278), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150299), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150334), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149315), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150369), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150404), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149352), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150439), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150474), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149389), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150509), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150544), ConnectionLoaderPropertyType.String);
            // First of two StringArray entries, and the second uses argument 151356 further down.
            // These two are the only StringArray keys in any of the three tables.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151307), ConnectionLoaderPropertyType.StringArray);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(26609), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150579), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(44107), ConnectionLoaderPropertyType.String);
            // First of four NullableDateTime entries, with arguments 48224, 151393, 151444 and
            // 151469. No NullableDateTime key appears in the secondary or nested tables.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(48224), ConnectionLoaderPropertyType.NullableDateTime);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79974), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79811), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79847), ConnectionLoaderPropertyType.Enum);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150592), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150609), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150646), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149765), ConnectionLoaderPropertyType.Enum);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(38656), ConnectionLoaderPropertyType.String);
            // Starts a run of eight Bool entries, with arguments rising from 149426 to 149633.
            // Together with the five Bool keys in the groups above, they make up all 13 Bool keys
            // in this table.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149426), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149455), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149476), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149509), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149542), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149571), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149594), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149633), ConnectionLoaderPropertyType.Bool);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150687), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151393), ConnectionLoaderPropertyType.NullableDateTime);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79830), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149883), ConnectionLoaderPropertyType.Int);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(38732), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(84643), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150704), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150729), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150742), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150763), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150796), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150813), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150824), ConnectionLoaderPropertyType.String);
            // The only Complex entry in this table. The single other Complex key in this file goes
            // into the nested table, with argument 151486.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149210), ConnectionLoaderPropertyType.Complex);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79927), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150829), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151444), ConnectionLoaderPropertyType.NullableDateTime);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150842), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150851), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150890), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(75121), ConnectionLoaderPropertyType.String);
            // Second and last StringArray entry. Its argument 151356 is close to the first one's
            // 151307 but not equal, so each statement still passes its own argument.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151356), ConnectionLoaderPropertyType.StringArray);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150929), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(150964), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151015), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151092), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151113), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79981), ConnectionLoaderPropertyType.String);
            // Last of the four Int entries. Int keys appear only in this table, not in the
            // secondary or nested ones.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149914), ConnectionLoaderPropertyType.Int);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151122), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79886), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151141), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(136912), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151180), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151193), ConnectionLoaderPropertyType.String);
            // Last of the six Enum entries in this table. The nested table adds one more Enum key
            // under its own field, so a key with the same value there does not collide with this
            // one.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(149792), ConnectionLoaderPropertyType.Enum);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(27431), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151218), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151255), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151469), ConnectionLoaderPropertyType.NullableDateTime);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151292), ConnectionLoaderPropertyType.String);
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79938), ConnectionLoaderPropertyType.String);
            // Final statement. Only after it returns does the table hold all 101 entries, and code
            // that expects every key here must run after that point.
            c94540b16656c1d97fc9f4533fb967068.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(79897), ConnectionLoaderPropertyType.String);
        }
        /// <summary>
        /// Fills c613602e30503ac032fc0bb31fa46ea4c, a separate collection from the main table, with
        /// two keys that both map to String. The field is different, so a key here that equals a
        /// key in the main table goes into a different collection and causes no duplicate there.
        /// Calling this method twice repeats both Add calls, with the same dependence on the
        /// collection's handling of existing keys as the main table.
        /// </summary>
        private static void InitializeSecondaryPropertyTypes()
        {
            // Arguments 118004 and 62095 appear in neither of the other two methods. Neither
            // statement passes an argument already used in this file.
            c613602e30503ac032fc0bb31fa46ea4c.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(118004), ConnectionLoaderPropertyType.String);
            c613602e30503ac032fc0bb31fa46ea4c.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(62095), ConnectionLoaderPropertyType.String);
        }
        /// <summary>
        /// Fills c7e26470dfbc2c0f0897fa09ff1e524af with two entries, one Complex and one Enum. It
        /// is the only table in this file with no String entries. As with the other methods, it
        /// relies on its field already existing, and repeated calls add the same two keys again.
        /// </summary>
        private static void InitializeNestedPropertyTypes()
        {
            // Argument 151486 is larger than every argument in the main table, whose largest is
            // 151469, and 151523 on the next line is larger still. Neither argument repeats one
            // passed in the other two methods.
            c7e26470dfbc2c0f0897fa09ff1e524af.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151486), ConnectionLoaderPropertyType.Complex);
            // If the previous statement throws, whether from the key call or from Add on a null
            // field, this line never runs and the table is left with at most the one entry added
            // before it.
            c7e26470dfbc2c0f0897fa09ff1e524af.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(151523), ConnectionLoaderPropertyType.Enum);
        }
    }
}
