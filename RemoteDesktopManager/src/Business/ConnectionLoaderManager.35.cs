/*
 * Fills the static propertiesType collection, which pairs property names with a
 * ConnectionLoaderPropertyType tag. No name is written in the code: each key is produced at run
 * time by StringTable.Get from a numeric id, so the source holds only ids and the text comes from
 * the string table. InitializeMap is a private static member of the partial
 * ConnectionLoaderManager class, so only code in that class can call it. It takes no input and
 * returns nothing; adding entries to the shared collection is its only effect.
 */
using System;
using View = Daldevel.RemoteDesktopManager.DotNet.View;
using Images = Daldevel.RemoteDesktopManager.DotNet.Images;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Makes one Add call per property name, in the order written, with no loop, branch or
        /// check between calls. The set of keys and tags is therefore fixed in the code, and only
        /// the key text depends on the string table. propertiesType must already exist before this
        /// runs, because the first Add on a null reference throws NullReferenceException and
        /// nothing after it runs. The method never clears or checks the collection, so a second
        /// call adds every name again. Whatever propertiesType does with a repeated key then
        /// decides the outcome.
        /// </summary>
        static void InitializeMap()
        {
            // The first five entries are tagged Bool. Each line works the same way:
            // StringTable.Get(105891) returns a string, and that string, not the number 105891,
            // becomes the key paired with ConnectionLoaderPropertyType.Bool. Changing only the tag
            // on a line changes how that one name is classified. Changing the id switches the
            // entry to whatever other string the table holds for the new number.
            propertiesType.Add(StringTable.Get(105891), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(105920), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(105963), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106010), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106057), ConnectionLoaderPropertyType.Bool);
            // From here the tags are interleaved rather than grouped. Enum, String, Bool and Int
            // entries alternate with no ordering by tag, so finding every entry of one kind means
            // scanning the whole list. The Complex entries are the exception, since most of them
            // sit together further down.
            propertiesType.Add(StringTable.Get(107320), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(108356), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108385), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(106114), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107355), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107408), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(106157), ConnectionLoaderPropertyType.Bool);
            // This is the first of five entries tagged Int; the others come later with ids 108244,
            // 108289, 108314 and 108329. All five ids fall between 108191 and 108329. The file's
            // code does not check whether those ids lie in any range.
            propertiesType.Add(StringTable.Get(108191), ConnectionLoaderPropertyType.Int);
            propertiesType.Add(StringTable.Get(106194), ConnectionLoaderPropertyType.Bool);
            // This is the only Complex entry placed in the mixed part of the list. The other
            // Complex entries form one unbroken run near the end of the method. Anyone counting or
            // moving Complex entries needs to include this line as well as that run.
            propertiesType.Add(StringTable.Get(110280), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(108414), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108449), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108496), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108507), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(106227), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(108530), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108585), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108642), ConnectionLoaderPropertyType.String);
            // The id 54398 is much lower than the ids on the lines around it. Ids are neither
            // sorted nor contiguous, and low ids such as 84381, 58983, 26774 and 43067 also appear
            // among higher ones. The numeric order of an id therefore says nothing about where its
            // line sits. When adding an entry, the id has to be matched against the string table,
            // not worked out from its neighbours.
            propertiesType.Add(StringTable.Get(54398), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(106298), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(108677), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108696), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108729), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108758), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(84381), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108809), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108868), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108925), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107451), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(108970), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109039), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109060), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(58983), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109085), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(26774), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107498), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(109110), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109139), ConnectionLoaderPropertyType.String);
            // Eight Bool entries in a row start here, the longest unbroken Bool run in the method.
            // A name added by mistake to both this run and elsewhere would reach propertiesType
            // twice within one call. That can happen even with two different ids, because the key
            // is the returned text and not the id.
            propertiesType.Add(StringTable.Get(106313), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106350), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106387), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106428), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106471), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106504), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106531), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106564), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107529), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(109168), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(106605), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107558), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(106642), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106681), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106696), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106745), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(106792), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(109217), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107595), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(106819), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(43067), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109236), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109279), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109296), ConnectionLoaderPropertyType.String);
            // This is the first of two Guid entries; the other, at id 84882, comes later. The next
            // line adds the first of two ByteArray entries. Those four lines are the only places
            // these two tags appear, so any other code in the class that handles Guid or ByteArray
            // values depends only on these names.
            propertiesType.Add(StringTable.Get(43590), ConnectionLoaderPropertyType.Guid);
            propertiesType.Add(StringTable.Get(107274), ConnectionLoaderPropertyType.ByteArray);
            propertiesType.Add(StringTable.Get(109343), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109360), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(106856), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107624), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(106891), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107669), ConnectionLoaderPropertyType.Enum);
            // The mixed section continues with the same pattern. String entries sit next to Enum
            // and Bool entries with no grouping. Between here and the Complex run, the ids again
            // move up and down (26530, 107694, 84811 and so on), so no rule based on position or
            // number can tell which tag a line carries.
            propertiesType.Add(StringTable.Get(26530), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107694), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(109379), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(106912), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(84811), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109418), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109453), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107721), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107752), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107793), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(108244), ConnectionLoaderPropertyType.Int);
            propertiesType.Add(StringTable.Get(109494), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107830), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(106937), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(109539), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107891), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107918), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107941), ConnectionLoaderPropertyType.Enum);
            // This is the second and last Guid entry, keyed by the text for id 84882. Together
            // with the entry for 43590 above, it makes up the full set of names that this method
            // tags as Guid.
            propertiesType.Add(StringTable.Get(84882), ConnectionLoaderPropertyType.Guid);
            propertiesType.Add(StringTable.Get(106972), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(109562), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107962), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107001), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107038), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(108289), ConnectionLoaderPropertyType.Int);
            propertiesType.Add(StringTable.Get(108003), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107067), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(109605), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(84942), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109616), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109645), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108314), ConnectionLoaderPropertyType.Int);
            propertiesType.Add(StringTable.Get(109672), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109709), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109750), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109795), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109832), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109873), ConnectionLoaderPropertyType.String);
            // This is the second and last ByteArray entry. Its id, 107285, sits right next to
            // 107274 used by the first ByteArray entry, but the two lines are far apart in the
            // list. That again shows that the order of the Add calls does not follow the ids.
            propertiesType.Add(StringTable.Get(107285), ConnectionLoaderPropertyType.ByteArray);
            propertiesType.Add(StringTable.Get(109890), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109915), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108022), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(109952), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(109995), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(107076), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(108067), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(110028), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(110057), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(69477), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108098), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(107093), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107120), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107143), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107172), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107197), ConnectionLoaderPropertyType.Bool);
            propertiesType.Add(StringTable.Get(107228), ConnectionLoaderPropertyType.Bool);
            // This is the last stretch of the mixed section. An Enum, a String, the fifth and
            // final Int (108329), another Enum and a String come just before the Complex run
            // begins. Apart from the single early Complex entry, every tag other than Complex has
            // now appeared. Only one Bool entry and six String entries follow after the Complex
            // run.
            propertiesType.Add(StringTable.Get(108127), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(110076), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(108329), ConnectionLoaderPropertyType.Int);
            propertiesType.Add(StringTable.Get(108148), ConnectionLoaderPropertyType.Enum);
            propertiesType.Add(StringTable.Get(110131), ConnectionLoaderPropertyType.String);
            // Every line from here through the entry for id 111809 is tagged Complex, with no
            // other tag in between. Most ids in this run go up from 110297 to 111809. Lower ids
            // such as 68400, 75195, 43556, 43463, 103769, 69531, 69746, 70159, 70463, 76356,
            // 70731, 85366, 43480, 70838, 70871, 71054, 71550, 71744, 87919 and 72065 are
            // scattered among them. A new Complex name can go anywhere in the run, because only
            // its key and tag reach the collection.
            propertiesType.Add(StringTable.Get(110297), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(68400), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110342), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110353), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110360), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110371), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110396), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110457), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110470), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(75195), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110509), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110560), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110567), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110586), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110609), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110626), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110649), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(43556), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110666), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110687), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110704), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(43463), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110741), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110756), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110769), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110794), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110801), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110824), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110847), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110868), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110893), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110916), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110927), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110940), ConnectionLoaderPropertyType.Complex);
            // The run continues unchanged. Here, too, each id is used once as written, and the
            // same id appearing twice would add the same key twice. Before adding a line in this
            // long block, search the method for the id and for the string it returns.
            propertiesType.Add(StringTable.Get(103769), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110951), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110962), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(110993), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111004), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111033), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111056), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(69531), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111079), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111110), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111131), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(69746), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111148), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111171), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111194), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(70159), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(70463), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111223), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(76356), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111246), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111265), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111298), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111325), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111346), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111355), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111386), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111391), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(70731), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111398), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111411), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111428), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111445), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111462), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111485), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111506), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(85366), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111527), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(43480), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(70838), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111538), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111573), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111590), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111607), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111638), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111661), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(70871), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(71054), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111672), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111681), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(71550), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(71744), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111694), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(87919), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(72065), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111707), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111720), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111757), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111790), ConnectionLoaderPropertyType.Complex);
            propertiesType.Add(StringTable.Get(111809), ConnectionLoaderPropertyType.Complex);
            // Once the Complex run ends, one more Bool entry, for id 107261, follows. It breaks
            // the grouping set up above, so this Bool name would be missed by anyone who checked
            // only the first part of the list for Bool entries.
            propertiesType.Add(StringTable.Get(107261), ConnectionLoaderPropertyType.Bool);
            // The method ends with six String entries, with ids rising from 110158 to 110257. They
            // are the last names added.
            propertiesType.Add(StringTable.Get(110158), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(110179), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(110192), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(110211), ConnectionLoaderPropertyType.String);
            propertiesType.Add(StringTable.Get(110226), ConnectionLoaderPropertyType.String);
            // After this final Add the method returns. The collection now holds every name added
            // in this call as well as anything it held before. The values it can hold are limited
            // to the tags used above: Bool, Enum, String, Int, Guid, ByteArray and Complex.
            propertiesType.Add(StringTable.Get(110257), ConnectionLoaderPropertyType.String);
        }
    }
}
