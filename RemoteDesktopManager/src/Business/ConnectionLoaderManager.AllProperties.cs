/*
 * Fills the class-wide _allProperties table of ConnectionLoaderManager with a fixed catalogue of
 * properties. Each property is paired with the ConnectionLoaderPropertyType that says what kind of
 * value it takes. InitializeAllProperties is the only method here and is nothing but a straight
 * run of 156 Add calls, with no branches, lookups or checks. No key is a literal. Each key is
 * produced at run time by L.Get from a number, so only that number, not the key text, can be read
 * from this file. The method adds nothing until it is called, and nothing in this file calls it.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Being private and static, it can be reached only from inside ConnectionLoaderManager,
        /// and it acts on the shared _allProperties rather than on any instance. It never clears
        /// the table first and never tests whether a key is already present. Calling it twice
        /// therefore hands every pair to Add a second time, and the behaviour of that Add on a
        /// repeated key decides the outcome.
        /// </summary>
        private static void InitializeAllProperties()
        {
            // Every line has the same shape: the first argument is the key, built by L.Get from a
            // number, and the second is the property's type. Here, whatever L.Get returns for
            // 109494 becomes a key mapped to ConnectionLoaderPropertyType.String. To retype a
            // property, change only the second argument and leave the number alone, because on
            // each line the number is the only thing that selects the key.
            _allProperties.Add(L.Get(109494), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167136), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(165309), ConnectionLoaderPropertyType.Bool);
            // This line and the next start the first of two adjacent StringArray pairs. Those four
            // are the only StringArray entries in the whole list. The second pair appears a few
            // lines further down.
            _allProperties.Add(L.Get(168983), ConnectionLoaderPropertyType.StringArray);
            _allProperties.Add(L.Get(169020), ConnectionLoaderPropertyType.StringArray);
            // This is one of just two entries typed Complex, and the other is added much later in
            // the list. Every remaining entry uses String, Int, Bool, Enum or StringArray.
            _allProperties.Add(L.Get(169163), ConnectionLoaderPropertyType.Complex);
            _allProperties.Add(L.Get(165378), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(165419), ConnectionLoaderPropertyType.Bool);
            // This is the first Enum entry. Enum ends up as one of the most frequent kinds in the
            // list, alongside String and Bool.
            _allProperties.Add(L.Get(166326), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(142999), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(152868), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166401), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(167181), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(165466), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(169065), ConnectionLoaderPropertyType.StringArray);
            _allProperties.Add(L.Get(169110), ConnectionLoaderPropertyType.StringArray);
            _allProperties.Add(L.Get(166434), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(165543), ConnectionLoaderPropertyType.Bool);
            // This line begins an unbroken run of 22 String entries that ends just before a block
            // of Enum entries. Across the run, the numbers passed to L.Get rise steadily from
            // 167602 to 168341. Keeping that rising order makes a missing or duplicated line easy
            // to spot when the run is edited.
            _allProperties.Add(L.Get(167602), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167631), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167668), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167695), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167730), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167757), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167792), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167821), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167858), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167891), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167932), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167957), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167990), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168019), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168056), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168087), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168126), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168159), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168190), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168235), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168288), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168341), ConnectionLoaderPropertyType.String);
            // Seven Enum entries follow back to back from here. Their numbers are not in rising
            // order, which shows that the list is arranged neither by number nor strictly by type.
            // Its sequence is just the order in which Add is called.
            _allProperties.Add(L.Get(166451), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166470), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(153133), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(147333), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166493), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166532), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166567), ConnectionLoaderPropertyType.Enum);
            // The number here is far below those around it. Nothing in this method sorts or
            // validates the numbers, so any value L.Get accepts can be used as a key source at any
            // position.
            _allProperties.Add(L.Get(26609), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168386), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(165578), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(165605), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166600), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(147600), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166639), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166652), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(168429), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168474), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168511), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(165644), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(168520), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(166685), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166702), ConnectionLoaderPropertyType.Enum);
            // These two consecutive Int entries are followed by a Bool and then an Enum, showing
            // how freely the kinds are interleaved from here on.
            _allProperties.Add(L.Get(147502), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(167234), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(152236), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(153160), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(165665), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(165706), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(165759), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166725), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(62095), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167257), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(165786), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(165815), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166754), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(153224), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166805), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(168535), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(152460), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(165844), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166826), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166841), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(143811), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167274), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(166874), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(165897), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(168562), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167311), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(168603), ConnectionLoaderPropertyType.String);
            // This is the second and last Complex entry. Any change to how Complex values are
            // handled affects only this key and the one near the top of the list.
            _allProperties.Add(L.Get(169216), ConnectionLoaderPropertyType.Complex);
            _allProperties.Add(L.Get(128801), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167338), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(121409), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(123372), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(165912), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(116703), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(166903), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(168630), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(144138), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167389), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(165953), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166940), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(166004), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(168667), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(143510), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(143982), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(116955), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168704), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167416), ConnectionLoaderPropertyType.Int);
            // From here the list leans heavily toward String. Nine of the next eleven entries are
            // String, broken only by one Enum.
            _allProperties.Add(L.Get(111298), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(166959), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(112491), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(129765), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(129863), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(117038), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168737), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(153916), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(153961), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(154018), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168774), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167445), ConnectionLoaderPropertyType.Int);
            // Enum and Int entries alternate in small groups here, so the type on each line has to
            // be checked individually rather than assumed from its neighbours.
            _allProperties.Add(L.Get(167000), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(168831), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167035), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(167474), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(167497), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(160400), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166049), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166070), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(167060), ConnectionLoaderPropertyType.Enum);
            // This cluster of String entries is broken by one Enum and one Int before it resumes.
            // Its numbers rise from 154307 to 154679, skipping the Enum and Int lines in between.
            _allProperties.Add(L.Get(154307), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(154378), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(154443), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(154520), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(153315), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(154585), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(153620), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(154614), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(154679), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(166127), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(153368), ConnectionLoaderPropertyType.Enum);
            _allProperties.Add(L.Get(152670), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(168852), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(154736), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(167526), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(166206), ConnectionLoaderPropertyType.Bool);
            // Most entries near the end are Bool. Among them are single String and Int entries
            // whose L.Get numbers sit well apart from their neighbours.
            _allProperties.Add(L.Get(69308), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(166223), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166268), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(152789), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(166293), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(70144), ConnectionLoaderPropertyType.Bool);
            _allProperties.Add(L.Get(167567), ConnectionLoaderPropertyType.Int);
            _allProperties.Add(L.Get(168905), ConnectionLoaderPropertyType.String);
            _allProperties.Add(L.Get(168946), ConnectionLoaderPropertyType.String);
            // This is the final Add call and an Enum. A new property can be added by appending
            // another Add line after it with its L.Get number and type. Because the method never
            // checks for duplicates, that number must not repeat one already in the list.
            _allProperties.Add(L.Get(167113), ConnectionLoaderPropertyType.Enum);
        }
    }
}
