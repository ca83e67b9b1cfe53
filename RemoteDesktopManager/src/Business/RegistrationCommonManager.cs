/*
 * Decides whether a serial is revoked or belongs to a given product edition, and wraps licence
 * tokens into the models other code reads. A static list of revoked entries is filled by
 * BlackListOnline and the private Add, and read by IsBlackListed, which compares a candidate
 * case-insensitively against each entry's Serials; nothing counts as revoked until BlackListOnline
 * has run. Each product check runs two stages in order: MatchKey asks the key extracted from the
 * serial to match a named key and IV pair, and only if that fails does Exam parse the serial with
 * LicoriceLicense.Create and compare its product name and, when one is given, its type. The
 * product checks never read the revoked list, so a caller that needs both answers must also call
 * IsBlackListed. The token helpers turn a raw token string, or the token held in a licence object,
 * into zero or one JwtLicense.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Class to manage licenses and registration
    /// </summary>
	public static class RegistrationCommonManager
	{
        /// <summary>
        /// Revoked entries live in one static list shared by every caller. The list is filled only
        /// by BlackListOnline, so IsBlackListed returns false for every serial until that method
        /// has run.
        /// </summary>
        private static readonly List<BlackListedSerial> _blackList = new List<BlackListedSerial>();

        /// <summary>
        /// Black lists the online.
        /// </summary>
        public static void BlackListOnline()
        {
            // Each entry puts a serial-shaped value in the second constructor slot and the revoked
            // serial in the array. IsBlackListed reads only the array, so only the values in the
            // array count as revoked.
            _blackList.Add(new BlackListedSerial(string.Empty, "6448-7351-281320-84299880", new string[] { "3182-8441-451383-37538986" }));
            // Entries are appended in the order written. IsBlackListed returns on any match, so an
            // entry's position never changes the answer. It only changes how soon the scan reaches
            // that entry.
            _blackList.Add(new BlackListedSerial(string.Empty, "8286-8554-501596-35102557", new string[] { "3182-8441-451383-51007619" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7667-8931-567102-37924445", new string[] { "3182-8441-451383-65671877" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0395-5927-151867-68458910", new string[] { "3182-8441-451383-79572797" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5911-0489-946516-06702685", new string[] { "3182-8441-451383-93312516" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4926-0533-216943-31262322", new string[] { "3182-8441-451383-107019829" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8565-8567-238446-67570386", new string[] { "3182-8441-451383-118843332" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5716-2155-806185-29706002", new string[] { "3182-8441-451383-128977102" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2065-3112-855744-61609369", new string[] { "3182-8441-451383-140004916" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4084-8016-664103-09878609", new string[] { "3182-8441-451383-151068472" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8293-3276-867345-82843864", new string[] { "3182-8441-451383-165071292" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8666-3054-069306-80995165", new string[] { "3182-8441-451383-178216570" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4234-6584-498139-14102482", new string[] { "3182-8441-451383-201741049" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4320-6233-185211-17633030", new string[] { "3182-8441-451383-216857578" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2970-4010-217240-93049063", new string[] { "3182-8441-451383-244567732" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3757-1068-637711-58504790", new string[] { "3182-8441-451383-258833304" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4256-5156-279981-84004528", new string[] { "3182-8441-451383-269876618" }));
            // This array value is lower than the values around it. The lookup compares entries one
            // by one and does not search sorted data, so a new revoked serial can go at any line
            // without reordering the rest.
            _blackList.Add(new BlackListedSerial(string.Empty, "0934-4130-926324-50391323", new string[] { "3182-8441-451383-181114005" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8164-6616-272353-61168436", new string[] { "3182-8441-451383-293777439" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4859-7784-544530-69495131", new string[] { "3182-8441-451383-306581308" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1815-1224-285749-63534236", new string[] { "3182-8441-451383-318776686" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7157-8303-089503-33606748", new string[] { "3182-8441-451383-396311221" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9352-0570-829402-19502923", new string[] { "3182-8441-451383-408414628" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7203-2580-231453-94174822", new string[] { "3182-8441-451383-420840339" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6923-6378-121463-21882068", new string[] { "3182-8441-451383-220996552" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8662-8528-198162-81466534", new string[] { "3182-8441-451383-456090770" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5572-8818-189396-34547517", new string[] { "3182-8441-451383-472498418" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8266-3697-239489-20488683", new string[] { "3182-8441-451383-485833258" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0312-3239-122121-99479080", new string[] { "3182-8441-451383-498258261" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7736-3619-579033-22312626", new string[] { "3182-8441-451383-533251349" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7189-0368-949809-11199964", new string[] { "3182-8441-451383-545841049" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9378-9606-402341-97426772", new string[] { "3182-8441-451383-486807121" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9010-1328-847169-05459447", new string[] { "3182-8441-451383-604984764" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0182-5522-915191-17859111", new string[] { "3182-8441-451383-521000643" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1196-5607-758987-87595861", new string[] { "3182-8441-451383-681615009" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7283-7907-465988-06658889", new string[] { "3182-8441-451383-377590738" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6606-0388-826476-91937468", new string[] { "3182-8441-451383-733550054" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1733-6782-561530-61837635", new string[] { "3182-8441-451383-837311119" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0745-6126-179009-87642608", new string[] { "3182-8441-451383-896252782" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5154-1341-933610-34899874", new string[] { "3182-8441-451383-955747960" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5043-7635-948800-87388359", new string[] { "3182-8441-451383-201447353" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6433-8577-044308-12011450", new string[] { "3182-8441-451383-13443577" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8934-8027-955124-22453054", new string[] { "3182-8441-451383-27484465" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7982-3640-781968-43725747", new string[] { "3182-8441-451383-230585737" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0807-3063-449121-98426719", new string[] { "3182-8441-451383-58682732" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4324-4211-981409-98569290", new string[] { "3182-8441-451383-27251777" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5725-6257-941535-12126718", new string[] { "3182-8441-451383-866407464" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5431-6071-714924-38173952", new string[] { "3182-8441-451383-48319108" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6102-8439-845261-95361813", new string[] { "3182-8441-451383-111595704" }));
            // The last group here has ten digits, while neighbouring values have eight or nine.
            // The whole string is compared as text, so group width does not matter, and no length
            // or format check is applied to entries as they are added.
            _blackList.Add(new BlackListedSerial(string.Empty, "4776-6348-693050-88536501", new string[] { "3182-8441-451383-1051159220" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1359-6909-436073-51437966", new string[] { "3182-8441-451383-131377344" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2034-6693-550879-99673998", new string[] { "3182-8441-451383-138334074" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8067-4153-545169-72135623", new string[] { "3182-8441-451383-144519882" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8920-7093-382649-67943814", new string[] { "3182-8441-451383-149780456" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0075-8478-382590-66746638", new string[] { "3182-8441-451383-166316578" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7888-4205-234439-91212306", new string[] { "3182-8441-451383-152200852" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2025-8328-128196-78253477", new string[] { "3182-8441-451383-197388134" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2236-4734-949889-73307206", new string[] { "3182-8441-451383-208618490" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6345-0633-570274-56738688", new string[] { "3182-8441-451383-214163747" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0279-6099-455925-70319454", new string[] { "3182-8441-451383-219243130" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4296-2610-274976-80353614", new string[] { "3182-8441-451383-234686635" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0747-1863-636376-42712297", new string[] { "3182-8441-451383-241606778" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3107-6824-566388-87365541", new string[] { "3182-8441-451383-265100707" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4251-3238-245301-56876139", new string[] { "3182-8441-451383-227455297" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1870-7528-320209-02788749", new string[] { "3182-8441-451383-293300520" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7454-6320-925791-68919245", new string[] { "3182-8441-451383-305946553" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1376-7968-097801-88864569", new string[] { "3182-8441-451383-317712580" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6897-8621-666100-80666718", new string[] { "3182-8441-451383-327348095" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7769-0238-413907-93039985", new string[] { "3182-8441-451383-337866026" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3736-0386-838373-36707002", new string[] { "3182-8441-451383-347576753" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6273-1683-432864-81916762", new string[] { "3182-8441-451383-356469819" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5890-8253-042316-55011154", new string[] { "3182-8441-451383-355448555" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8537-0049-273371-41626388", new string[] { "3182-8441-451383-387975304" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6365-9439-676037-48600823", new string[] { "3182-8441-451383-392757534" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9619-2845-506764-76298348", new string[] { "3182-8441-451383-444377802" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1833-3577-907790-74429137", new string[] { "3182-8441-451383-450916145" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0356-4466-295730-32092472", new string[] { "3182-8441-451383-455821832" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3312-4274-957346-68521291", new string[] { "3182-8441-451383-460542212" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2216-2446-609266-65373108", new string[] { "3182-8441-451383-465278437" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5704-3436-413868-81017211", new string[] { "3182-8441-451383-437670031" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1995-8139-437666-72519034", new string[] { "3182-8441-451383-412400170" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3282-5926-360623-34426985", new string[] { "3182-8441-451383-469553894" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0211-2279-027075-42469340", new string[] { "3182-8441-451383-417107446" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3307-3035-265875-62810265", new string[] { "3182-8441-451383-421437063" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5603-1861-814987-16401832", new string[] { "3182-8441-451383-426129786" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2105-9591-271982-05016503", new string[] { "3182-8441-451383-430995544" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1618-2126-755033-62385169", new string[] { "3182-8441-451383-473627223" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0817-0034-598162-23957031", new string[] { "3182-8441-451383-477894622" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5464-0897-263464-54385016", new string[] { "3182-8441-451383-481687252" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4897-5178-765902-79934595", new string[] { "3182-8441-451383-519309537" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1375-8093-273468-32777804", new string[] { "3182-8441-451383-525589078" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6564-0893-060048-70062179", new string[] { "3182-8441-451383-552045521" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3534-6619-447511-76301207", new string[] { "3182-8441-451383-561445254" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1540-8313-217552-43971959", new string[] { "3182-8441-451383-565833150" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7149-4742-466258-85378371", new string[] { "3182-8441-451383-576511948" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8199-2696-434414-51413280", new string[] { "3182-8441-451383-583951467" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4740-5844-567897-93514701", new string[] { "3182-8441-451383-594670054" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1072-9905-350275-84519772", new string[] { "3182-8441-451383-598375313" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6099-0855-067247-43459062", new string[] { "3182-8441-451383-536336234" }));
            // The second argument here groups its digits differently from the other entries.
            // IsBlackListed never reads that slot, so its shape has no effect on any lookup.
            _blackList.Add(new BlackListedSerial(string.Empty, "3290-7387-74095-501387042", new string[] { "3182-8441-451383-301529755" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0464-8376-299149-20212723", new string[] { "3182-8441-451383-960053431" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1431-1654-476265-24051591", new string[] { "3182-8441-451383-956156313" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1507-3746-861013-52791454", new string[] { "3182-8441-451383-788554638" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9164-8522-435355-86214567", new string[] { "3182-8441-451383-938668137" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5086-7541-280338-52717016", new string[] { "3182-8441-451383-943289498" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0653-7727-780341-46678290", new string[] { "3182-8441-451383-960037070" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0762-3182-881497-25211431", new string[] { "3182-8441-451383-964138262" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1405-9333-308719-47203130", new string[] { "3182-8441-451383-594544449" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0814-5032-484975-96191131", new string[] { "3182-8441-451383-964438418" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0326-3340-863222-11584416", new string[] { "3182-8441-451383-764525422" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0957-9032-834610-96776372", new string[] { "3182-8441-451383-835245417" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4307-3645-533437-34906962", new string[] { "3182-8441-451383-964910045" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7232-2478-565130-37315095", new string[] { "3182-8441-451383-965843371" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3341-7217-241690-62500092", new string[] { "3182-8441-451383-971194412" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7380-3655-417304-16844766", new string[] { "3182-8441-451383-825045038" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1674-8039-128006-11566241", new string[] { "3182-8441-451383-844772577" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3152-5272-604986-37087817", new string[] { "3182-8441-451383-978620111" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3063-1171-502506-67532610", new string[] { "3182-8441-451383-965751401" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8924-6998-670354-97343886", new string[] { "3182-8441-451383-966099012" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1253-9859-045648-18935323", new string[] { "3182-8441-451383-979470390" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0441-4608-452195-05899526", new string[] { "3182-8441-451383-979222966" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5472-6266-486445-24578519", new string[] { "3182-8441-451383-982631680" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3732-8042-320341-35367435", new string[] { "3182-8441-451383-982529977" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8101-3980-469247-41332258", new string[] { "3182-8441-451383-892767348" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0404-2445-765335-02058261", new string[] { "3182-8441-451383-853579948" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1801-8546-269889-36812472", new string[] { "3182-8441-451383-984809956" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8023-1289-646840-36182974", new string[] { "3182-8441-451383-984296406" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8735-7616-698908-87077305", new string[] { "3182-8441-451383-984813886" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1036-2295-101805-53382088", new string[] { "3182-8441-451383-984055451" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1022-8941-471302-47213203", new string[] { "3182-8441-451383-940689889" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9340-4694-625747-87152150", new string[] { "3182-8441-451383-987510006" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1654-5889-197494-53923018", new string[] { "3182-8441-451383-987762339" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3269-1508-135813-30743409", new string[] { "3182-8441-451383-855477835" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2968-5555-431864-54492838", new string[] { "3182-8441-451383-987388883" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8222-2163-980836-22742669", new string[] { "3182-8441-451383-970195771" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8089-4052-635627-27781942", new string[] { "3182-8441-451383-991623364" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1747-1738-633856-55760278", new string[] { "3182-8441-451383-992220184" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9611-9537-895981-69619154", new string[] { "3182-8441-451383-994039265" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8686-7996-872984-05881438", new string[] { "3182-8441-451383-995541656" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3045-8646-163336-64782071", new string[] { "3182-8441-451383-995433915" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9087-3804-586976-48461455", new string[] { "3182-8441-451383-995556812" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6861-9293-304863-97359391", new string[] { "3182-8441-451383-996427372" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8402-8403-533130-04112464", new string[] { "3182-8441-451383-807365972" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3653-9526-245495-56042429", new string[] { "3182-8441-451383-997899505" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5345-3825-862340-19704203", new string[] { "3182-8441-451383-922529412" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9634-3615-858954-53207474", new string[] { "3182-8441-451383-993023933" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8405-2213-879663-96665572", new string[] { "3182-8441-451383-1001345005" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8673-4602-552164-54937605", new string[] { "3182-8441-451383-1001467057" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4536-5225-083246-27911948", new string[] { "3182-8441-451383-1004650272" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9700-2682-346079-56316886", new string[] { "3182-8441-451383-1004310392" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0445-5194-217709-99038895", new string[] { "3182-8441-451383-1004859700" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8529-6366-508218-58203457", new string[] { "3182-8441-451383-1004852818" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7975-6862-530629-91904071", new string[] { "3182-8441-451383-1005571271" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8266-9796-487030-93697211", new string[] { "3182-8441-451383-1006910813" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5795-9722-093365-41773822", new string[] { "3182-8441-451383-976185780" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6332-8889-912316-39305634", new string[] { "3182-8441-451383-1007324193" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8228-0176-754943-74548149", new string[] { "3182-8441-451383-1009669549" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6146-7716-524056-79394101", new string[] { "3182-8441-451383-988378840" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5145-9722-723682-88151445", new string[] { "3182-8441-451383-909112305" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3734-3126-610147-60867338", new string[] { "3182-8441-451383-1011131285" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1618-4762-107177-26144737", new string[] { "3182-8441-451383-1011828328" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6830-9199-555304-33369267", new string[] { "3182-8441-451383-1012286698" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7587-3288-371798-67147616", new string[] { "3182-8441-451383-1012491966" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3835-3079-584887-20120192", new string[] { "3182-8441-451383-1012960520" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2854-0407-302881-30937913", new string[] { "3182-8441-451383-1007288397" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6281-7905-216484-86903103", new string[] { "3182-8441-451383-1017157128" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0191-2529-328062-30727964", new string[] { "3182-8441-451383-1007858289" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2996-9040-516825-45755955", new string[] { "3182-8441-451383-1012122847" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6488-6885-560341-03187273", new string[] { "3182-8441-451383-1017561984" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3912-3114-185130-63091404", new string[] { "3182-8441-451383-1018577196" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7513-5538-449757-70336039", new string[] { "3182-8441-451383-1027072472" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8738-9242-184612-57089601", new string[] { "3182-8441-451383-1028221413" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2972-9184-125854-95098308", new string[] { "3182-8441-451383-1011466284" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3765-1718-636256-68718241", new string[] { "3182-8441-451383-1029863905" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0978-4809-463539-36060192", new string[] { "3182-8441-451383-1031271097" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9906-1932-182457-08528579", new string[] { "3182-8441-451383-1033052408" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2073-4898-775720-21085607", new string[] { "3182-8441-451383-1034780274" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3202-2248-693045-29619102", new string[] { "3182-8441-451383-1036346180" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0902-6712-920283-48193734", new string[] { "3182-8441-451383-1036007596" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8905-9278-582687-81570048", new string[] { "3182-8441-451383-1036599693" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2112-1533-515204-35504332", new string[] { "3182-8441-451383-1022159053" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3410-9447-551582-62173190", new string[] { "3182-8441-451383-1040648309" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5828-0207-749173-91305870", new string[] { "3182-8441-451383-1040593568" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7735-1230-089859-75347528", new string[] { "3182-8441-451383-1042119146" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7465-0346-904311-37467500", new string[] { "3182-8441-451383-1043681436" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9390-0626-522231-82203865", new string[] { "3182-8441-451383-1041401028" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5564-1019-379666-77334155", new string[] { "3182-8441-451383-1044114997" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0057-4292-902285-20796165", new string[] { "3182-8441-451383-992237253" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8504-7465-246236-51538540", new string[] { "3182-8441-451383-1044515255" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3803-5169-318288-64713161", new string[] { "3182-8441-451383-953678475" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1995-8887-175683-87847960", new string[] { "3182-8441-451383-1045067005" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5629-9050-555702-00620745", new string[] { "3182-8441-451383-1045603855" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4861-2840-311672-02198796", new string[] { "3182-8441-451383-1046308640" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3581-7529-298106-01731388", new string[] { "3182-8441-451383-1046831763" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0949-2364-573835-31535062", new string[] { "3182-8441-451383-1047067609" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2842-6431-511496-99150603", new string[] { "3182-8441-451383-1050785009" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0758-4842-491450-70744130", new string[] { "3182-8441-451383-1032131261" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3322-5352-344402-81656769", new string[] { "3182-8441-451383-1050934094" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5972-9677-650640-23504686", new string[] { "3182-8441-451383-1052942541" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4398-3545-335348-84433388", new string[] { "3182-8441-451383-1053115651" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7369-0721-940216-48469068", new string[] { "3182-8441-451383-1053628179" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5844-4986-728188-46960837", new string[] { "3182-8441-451383-1053943070" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0334-0447-827635-53818339", new string[] { "3182-8441-451383-1039968608" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3057-2850-576530-72772622", new string[] { "3182-8441-451383-1055480742" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2602-7331-912112-66367115", new string[] { "3182-8441-451383-1056057957" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0721-4359-495486-10710995", new string[] { "3182-8441-451383-1056354554" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9543-8254-873328-41802640", new string[] { "3182-8441-451383-1056138253" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2944-3645-263502-16890381", new string[] { "3182-8441-451383-1057244044" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2433-7845-155079-67927245", new string[] { "3182-8441-451383-1035701221" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2256-6296-146217-56699200", new string[] { "3182-8441-451383-1057979994" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7175-3680-403769-22039014", new string[] { "3182-8441-451383-1042804873" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4694-1518-405919-60770250", new string[] { "3182-8441-451383-1059553880" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9447-5948-815256-54476010", new string[] { "3182-8441-451383-1021595337" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2464-8091-151765-14148467", new string[] { "3182-8441-451383-1059679373" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3139-2556-070457-28787277", new string[] { "3182-8441-451383-1059799601" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9305-4979-355083-66404088", new string[] { "3182-8441-451383-1046030053" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0927-6488-017725-68486663", new string[] { "3182-8441-451383-1060056761" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5921-2789-235099-02891034", new string[] { "3182-8441-451383-1060957110" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8688-2273-258345-81036375", new string[] { "3182-8441-451383-1062326357" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5752-1439-642853-97100152", new string[] { "3182-8441-451383-1037917494" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6410-8724-479496-10834558", new string[] { "3182-8441-451383-1060358333" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7110-3775-870662-89750219", new string[] { "3182-8441-451383-1046098778" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8216-1625-607868-02914055", new string[] { "3182-8441-451383-1061771438" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6426-1031-550225-44472623", new string[] { "3182-8441-451383-1064950400" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0043-3882-161755-80123825", new string[] { "3182-8441-451383-1065733121" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6847-3924-710566-65837550", new string[] { "3182-8441-451383-1061128839" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0663-3380-069129-32689191", new string[] { "3182-8441-451383-1065896383" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7482-2684-228139-34225332", new string[] { "3182-8441-451383-1066331591" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8581-3329-722464-31023374", new string[] { "3182-8441-451383-1066911512" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5620-1010-450259-48901756", new string[] { "3182-8441-451383-1068208723" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7762-2034-200652-30152051", new string[] { "3182-8441-451383-1068888513" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3748-2598-864737-31706482", new string[] { "3182-8441-451383-1069011067" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8292-1213-488496-88937417", new string[] { "3182-8441-451383-1069177300" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6123-6345-285189-49922156", new string[] { "3182-8441-451383-1069868922" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6040-6760-539843-32001332", new string[] { "3182-8441-451383-1069558351" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2282-8324-668397-37255339", new string[] { "3182-8441-451383-1070351329" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0143-6258-959496-50879634", new string[] { "3182-8441-451383-1071205928" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3653-8966-597124-40635745", new string[] { "3182-8441-451383-1071647997" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0192-5075-471324-77610902", new string[] { "3182-8441-451383-1072043308" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3727-6451-384402-99699560", new string[] { "3182-8441-451383-1072644778" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9108-6629-989766-07568060", new string[] { "3182-8441-451383-1073257976" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5373-0130-859525-43330508", new string[] { "3182-8441-451383-1073965046" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6187-0583-471037-06479336", new string[] { "3182-8441-451383-1074060257" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0823-8814-588761-48788786", new string[] { "3182-8441-451383-1074143931" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7095-0969-676076-89665382", new string[] { "3182-8441-451383-1074880509" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7922-9426-079489-70453926", new string[] { "3182-8441-451383-1075600061" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8879-6708-085980-97446120", new string[] { "3182-8441-451383-1076023220" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9474-9734-333101-51163011", new string[] { "3182-8441-451383-1076388587" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3086-0841-312551-04325728", new string[] { "3182-8441-451383-1076830372" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1475-0894-905350-08253436", new string[] { "3182-8441-451383-1077630671" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3491-3384-465621-54910473", new string[] { "3182-8441-451383-1077601563" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2846-4341-780221-33568777", new string[] { "3182-8441-451383-1078120916" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0765-7454-089422-11693210", new string[] { "3182-8441-451383-1079010914" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6867-5119-276531-57567438", new string[] { "3182-8441-451383-1079449170" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2710-3979-707093-46819588", new string[] { "3182-8441-451383-1080135437" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0286-2676-547448-69831854", new string[] { "3182-8441-451383-1080693570" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8593-3190-692657-32573937", new string[] { "3182-8441-451383-1081402913" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9143-3236-515109-50787511", new string[] { "3182-8441-451383-1081342588" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9072-5535-954212-36205842", new string[] { "3182-8441-451383-1081993921" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7429-8224-285551-37616948", new string[] { "3182-8441-451383-1082384313" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8089-1483-323473-84281981", new string[] { "3182-8441-451383-1016471439" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1346-9976-183304-96629442", new string[] { "3182-8441-451383-1080070181" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8965-7098-606673-80908651", new string[] { "3182-8441-451383-1083598048" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3128-5383-431628-73824304", new string[] { "3182-8441-451383-1037158493" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1350-3174-215656-25814031", new string[] { "3182-8441-451383-1083924213" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9565-6926-616045-32170361", new string[] { "3182-8441-451383-1054509302" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8472-8398-937794-23731902", new string[] { "3182-8441-451383-1064112130" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7484-6634-162476-68618910", new string[] { "3182-8441-451383-1077855603" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8900-9954-516660-20099019", new string[] { "3182-8441-451383-1090361437" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9255-9145-262984-49803202", new string[] { "3182-8441-451383-1090835738" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0237-1789-409031-49237830", new string[] { "3182-8441-451383-1093101837" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3624-0619-453814-10200828", new string[] { "3182-8441-451383-1094937854" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5307-4031-673990-95256148", new string[] { "3182-8441-451383-1095116483" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9669-9137-345308-17667556", new string[] { "3182-8441-451383-1096649629" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8414-8071-645851-75239593", new string[] { "3182-8441-451383-1098378735" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6333-9335-024030-02198247", new string[] { "3182-8441-451383-1099914071" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5765-7558-385920-95296108", new string[] { "3182-8441-451383-1100319157" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0290-6942-231311-68998206", new string[] { "3182-8441-451383-1100404357" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9813-1503-439119-90206257", new string[] { "3182-8441-451383-1100538346" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6435-7198-310546-77261552", new string[] { "3182-8441-451383-1100825448" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6769-3005-477535-85424718", new string[] { "3182-8441-451383-1101320393" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3710-6295-560085-24575478", new string[] { "3182-8441-451383-1101281904" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3198-8763-059233-87008037", new string[] { "3182-8441-451383-1101318415" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4772-3956-834839-21522792", new string[] { "3182-8441-451383-1101956954" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2381-8731-766543-76232291", new string[] { "3182-8441-451383-1102473175" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8818-3993-841416-28698620", new string[] { "3182-8441-451383-1103538215" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6846-2552-019520-03501304", new string[] { "3182-8441-451383-1103874747" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1323-6713-640502-09621263", new string[] { "3182-8441-451383-1104338372" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6964-2608-460667-14143637", new string[] { "3182-8441-451383-1104847977" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0166-4852-948312-61048761", new string[] { "3182-8441-451383-1105863213" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6120-2838-516295-61121239", new string[] { "3182-8441-451383-1106088151" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7683-7463-485391-52099491", new string[] { "3182-8441-451383-1106488783" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4984-5476-036199-94436630", new string[] { "3182-8441-451383-1106777858" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3843-5742-383175-34417569", new string[] { "3182-8441-451383-1107253495" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4932-3528-652017-24774893", new string[] { "3182-8441-451383-1107425959" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0241-8501-362567-65194745", new string[] { "3182-8441-451383-1107867157" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4859-1603-624063-72518447", new string[] { "3182-8441-451383-1108292109" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9230-2667-797953-44729363", new string[] { "3182-8441-451383-1108787619" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3465-4896-970492-89329299", new string[] { "3182-8441-451383-1109532001" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2589-3006-943523-18036245", new string[] { "3182-8441-451383-1110330912" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6136-1344-632409-18731783", new string[] { "3182-8441-451383-1073631017" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4594-9248-530962-34221190", new string[] { "3182-8441-451383-1111685777" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4327-6617-364281-74136358", new string[] { "3182-8441-451383-1112405400" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7465-7468-537294-20193743", new string[] { "3182-8441-451383-1112947673" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5620-9664-346899-59355991", new string[] { "3182-8441-451383-1113027728" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5461-9694-373724-39395329", new string[] { "3182-8441-451383-1113750121" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5504-5156-536938-93995947", new string[] { "3182-8441-451383-1114437034" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3983-0742-629469-73437134", new string[] { "3182-8441-451383-1096841484" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5948-6431-536806-37680757", new string[] { "3182-8441-451383-1115486711" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2607-1393-220809-50595335", new string[] { "3182-8441-451383-1115269995" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7360-1808-486393-69387869", new string[] { "3182-8441-451383-1102377863" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2243-5238-974764-85028406", new string[] { "3182-8441-451383-1076824438" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4951-2422-181313-13018504", new string[] { "3182-8441-451383-1080374857" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6002-7393-427765-99615866", new string[] { "3182-8441-451383-1108043940" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8164-6733-060501-04829845", new string[] { "3182-8441-451383-1117274635" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2822-4981-130308-21548939", new string[] { "3182-8441-451383-1117948911" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1090-6278-244746-33340863", new string[] { "3182-8441-451383-1118108501" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5219-5292-948607-63724063", new string[] { "3182-8441-451383-386550614" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0027-9363-320820-24436478", new string[] { "3182-8441-451383-1120044360" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7831-4382-653094-33640829", new string[] { "3182-8441-451383-1120311243" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6513-9245-710456-00792134", new string[] { "3182-8441-451383-1121067472" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3488-6967-336719-70630464", new string[] { "3182-8441-451383-1121402053" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8456-7378-279363-97563598", new string[] { "3182-8441-451383-1121832267" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4872-0124-189979-96362406", new string[] { "3182-8441-451383-1122645392" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9842-6563-756376-65406424", new string[] { "3182-8441-451383-1123389248" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6171-7932-749214-36489110", new string[] { "3182-8441-451383-1124161085" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7876-1467-954405-15394063", new string[] { "3182-8441-451383-1125557829" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8908-8073-744948-70470404", new string[] { "3182-8441-451383-1125588195" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4386-3193-419462-49519805", new string[] { "3182-8441-451383-1126890839" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6472-2108-612926-75855870", new string[] { "3182-8441-451383-1127137766" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1983-4572-856261-20178364", new string[] { "3182-8441-451383-1127657031" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8507-0635-296588-40563647", new string[] { "3182-8441-451383-1128186528" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8754-7555-411333-71657834", new string[] { "3182-8441-451383-1128654694" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8858-2727-354059-67113745", new string[] { "3182-8441-451383-1128980367" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8831-7365-875174-27070785", new string[] { "3182-8441-451383-1129841502" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1255-5590-567321-20603994", new string[] { "3182-8441-451383-1130080887" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8187-7976-128333-90445386", new string[] { "3182-8441-451383-1130498926" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2626-8672-065281-93777527", new string[] { "3182-8441-451383-1130506142" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0057-0664-720260-30997043", new string[] { "3182-8441-451383-1131366158" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2843-0408-586157-09979489", new string[] { "3182-8441-451383-1131714728" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0888-3049-297198-60884770", new string[] { "3182-8441-451383-524535040" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4805-2281-465002-11840740", new string[] { "3182-8441-451383-1132329601" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6174-2307-913566-07718119", new string[] { "3182-8441-451383-1132656761" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4459-8507-119895-35695662", new string[] { "3182-8441-451383-1133127939" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9991-7984-192746-40524422", new string[] { "3182-8441-451383-1133701486" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6002-6377-832155-04096016", new string[] { "3182-8441-451383-1134316507" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3920-9785-921753-53003119", new string[] { "3182-8441-451383-1134808978" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1454-4108-529714-90320880", new string[] { "3182-8441-451383-1135242429" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4967-9372-016037-64706565", new string[] { "3182-8441-451383-1135796960" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4489-7250-252527-39150895", new string[] { "3182-8441-451383-1136120602" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7610-8286-581678-54627037", new string[] { "3182-8441-451383-1136222701" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4490-6002-895993-68456114", new string[] { "3182-8441-451383-1136395448" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3148-3806-24502-360401031", new string[] { "3182-8441-451383-359783412" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7685-4776-838262-33997432", new string[] { "3182-8441-451383-1134809677" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3376-3225-542861-69151917", new string[] { "3182-8441-451383-1166004358" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3580-6243-953557-90129001", new string[] { "3182-8441-451383-1165529925" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9228-9812-906117-81176472", new string[] { "3182-8441-451383-1167101295" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4868-3668-260289-55026560", new string[] { "3182-8441-451383-1167219760" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2201-8875-232999-28883236", new string[] { "3182-8441-451383-1167344872" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4250-3133-381149-92590204", new string[] { "3182-8441-451383-1167923668" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1385-2443-473337-08065395", new string[] { "3182-8441-451383-1168846875" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9447-5748-762048-73620594", new string[] { "3182-8441-451383-1137022210" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1717-0546-870150-70171707", new string[] { "3182-8441-451383-1169318262" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9852-4570-454793-72302370", new string[] { "3182-8441-451383-1170238186" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0660-4728-077343-08264830", new string[] { "3182-8441-451383-1170578166" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6763-2885-594808-18334076", new string[] { "3182-8441-451383-1171787417" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8781-8567-850696-83156787", new string[] { "3182-8441-451383-1172810236" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7831-5616-532814-03215245", new string[] { "3182-8441-451383-1173900086" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3292-7907-316634-00957645", new string[] { "3182-8441-451383-1174527934" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6474-3183-948979-15805033", new string[] { "3182-8441-451383-1174879690" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7579-4321-274069-50002402", new string[] { "3182-8441-451383-1175097944" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8001-8929-919658-22402566", new string[] { "3182-8441-451383-1175616727" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9280-3056-820241-62968645", new string[] { "3182-8441-451383-1176002316" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0195-0896-946395-89146470", new string[] { "3182-8441-451383-1176454993" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2702-9288-781542-40199475", new string[] { "3182-8441-451383-1179122475" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8195-8597-478002-45098874", new string[] { "3182-8441-451383-1178728130" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9489-8705-264394-88027395", new string[] { "3182-8441-451383-1177734883" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6999-6775-381545-05167952", new string[] { "3182-8441-451383-1079531112" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5943-0128-785661-40468289", new string[] { "3182-8441-451383-1179146264" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5466-2396-493568-67214929", new string[] { "3182-8441-451383-1179948258" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7692-5326-656557-03535687", new string[] { "3182-8441-451383-1179324406" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7496-9731-541475-21541655", new string[] { "3182-8441-451383-1180934112" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2331-9550-27818-463010296", new string[] { "3182-8441-451383-459603446" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7141-3630-693556-94532890", new string[] { "3182-8441-451383-1181108982" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8775-5895-542000-94468079", new string[] { "3182-8441-451383-1181833051" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5982-2371-232585-58687294", new string[] { "3182-8441-451383-1182122044" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1682-7894-641030-67781409", new string[] { "3182-8441-451383-1182601851" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6625-9931-040834-87750813", new string[] { "3182-8441-451383-1132065731" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2462-3253-261019-90195774", new string[] { "3182-8441-451383-1180676327" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1427-6816-682135-81331669", new string[] { "3182-8441-451383-1184513233" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5029-3391-872316-41368629", new string[] { "3182-8441-451383-1184560604" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9707-8775-082912-56143142", new string[] { "3182-8441-451383-1185111154" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1131-1366-273650-57211167", new string[] { "3182-8441-451383-1185790266" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2596-0948-009353-53175252", new string[] { "3182-8441-451383-1186037344" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2091-8113-898125-44623035", new string[] { "3182-8441-451383-1187360002" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9237-6530-806861-58208892", new string[] { "3182-8441-451383-1186312745" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5967-0309-794672-79346747", new string[] { "3182-8441-451383-1188458948" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1317-6838-372561-27367375", new string[] { "3182-8441-451383-1189261152" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5047-0793-558032-34679294", new string[] { "3182-8441-451383-1189543231" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7445-4155-904105-72190870", new string[] { "3182-8441-451383-1190656273" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6839-7317-756908-83651970", new string[] { "3182-8441-451383-1190847366" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1926-8473-818635-52023258", new string[] { "3182-8441-451383-1190662912" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4691-9490-514424-04116522", new string[] { "3182-8441-451383-1191404502" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3810-0256-358590-46754754", new string[] { "3182-8441-451383-1191846161" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7679-0242-501749-72623114", new string[] { "3182-8441-451383-1193576164" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4784-1319-030336-92603640", new string[] { "3182-8441-451383-1194720737" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5200-0211-319706-95443932", new string[] { "3182-8441-451383-1195134844" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2476-8310-751368-34617423", new string[] { "3182-8441-451383-1197324766" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2596-6621-825870-08008883", new string[] { "3182-8441-451383-1197583020" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1985-1817-292424-00657421", new string[] { "3182-8441-451383-1199062006" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1660-1896-253786-66511400", new string[] { "3182-8441-451383-1199143080" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6481-9157-968171-76894768", new string[] { "3182-8441-451383-1200821535" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3663-8591-629124-30621551", new string[] { "3182-8441-451383-1202458240" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7538-4017-5183-460233057", new string[] { "3182-8441-451383-1202811717" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5605-5571-908675-42689491", new string[] { "3182-8441-451383-1203055487" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8172-3464-341085-17197367", new string[] { "3182-8441-451383-1203531392" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5994-6677-282790-53994707", new string[] { "3182-8441-451383-1206045650" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9315-5634-258437-28285379", new string[] { "3182-8441-451383-1207153126" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8453-6318-781662-67210827", new string[] { "3182-8441-451383-1207916571" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7320-7704-842434-21576703", new string[] { "3182-8441-451383-1208653828" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9059-5516-539396-07765986", new string[] { "3182-8441-451383-1210353598" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9120-0671-097617-15907833", new string[] { "3182-8441-451383-1211171879" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1181-8656-839346-53125882", new string[] { "3182-8441-451383-1212367734" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5772-3669-928733-94167105", new string[] { "3182-8441-451383-1213303302" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7937-0714-257899-21000235", new string[] { "3182-8441-451383-1215484577" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6809-0014-995073-10997553", new string[] { "3182-8441-451383-1217693320" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5024-8315-663445-69951033", new string[] { "3182-8441-451383-1218049078" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5048-2741-403886-73412622", new string[] { "3182-8441-451383-1218814094" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8398-8810-256100-08428821", new string[] { "3182-8441-451383-1178560962" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "4051-2355-985764-26480679", new string[] { "3182-8441-451383-874176895" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1594-8899-205130-60200765", new string[] { "3182-8441-451383-1059963240" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2749-2487-154477-47069666", new string[] { "3182-8441-451383-913001612" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9412-7364-348941-58019224", new string[] { "3182-8441-451383-850980715" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1406-9051-074865-82265682", new string[] { "3182-8441-451383-1002649807" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2002-7854-132460-00099035", new string[] { "3182-8441-451383-750293498" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0268-0021-137405-76470000", new string[] { "3182-8441-451383-830988666" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7092-5322-070279-14442822", new string[] { "3182-8441-451383-1210237919" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6097-3821-879771-02937823", new string[] { "3182-8441-451383-861089290" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "3998-8877-408092-12587678", new string[] { "3182-8441-451383-774586850" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5243-9781-286973-39257096", new string[] { "3182-8441-451383-814180915" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "7474-6077-336051-01531401", new string[] { "3182-8441-451383-837258940" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "0961-4666-259897-19534159", new string[] { "3182-8441-451383-942104284" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2218-5512-645150-78468132", new string[] { "3182-8441-451383-888527828" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9538-2454-127637-97966785", new string[] { "3182-8441-451383-1012979044" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5904-5499-499219-04543080", new string[] { "3182-8441-451383-822777783" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "6856-5104-857279-27010078", new string[] { "3182-8441-451383-754337645" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "2256-1355-014500-66489145", new string[] { "3182-8441-451383-959591227" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "8252-8868-616764-81475028", new string[] { "3182-8441-451383-24762546" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "1182-9078-731880-23420136", new string[] { "3182-8441-451383-1105037489" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5461-5848-361836-76035734", new string[] { "3182-8441-451383-894821862" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "5456-3322-443896-99405320", new string[] { "3182-8441-451383-800280722" }));
            _blackList.Add(new BlackListedSerial(string.Empty, "9840-5969-137537-91685837", new string[] { "3182-8441-451383-972042338" }));
            // The method appends to the list without clearing it first. A second call therefore
            // adds every entry again. IsBlackListed keeps giving the same answers, but each lookup
            // then walks twice as many entries.
            _blackList.Add(new BlackListedSerial(string.Empty, "6980-6285-422641-95513016", new string[] { "3182-8441-451383-1101795655" }));
        }

        /// <summary>
        /// Determines whether the specified serial is black listed.
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if the specified serial is black listed; otherwise, <c>false</c>.
        /// </returns>
        /// <summary>
        /// The licences a token carries. Its signature can't be verified here (the key is not part
        /// of this source), so a token gives one licence that is not valid; an empty token none.
        /// </summary>
        public static JwtLicense[] GetLicenseJwtModels(string token)
        {
            // IsNullOrEmpty treats null and the empty string as one case. Both get a zero-length
            // array rather than null, so a caller can loop over or count the result without a null
            // check. Any other string, including one made only of spaces, is passed to the
            // JwtLicense constructor unchanged and yields exactly one element. The array never
            // holds more than one.
            return string.IsNullOrEmpty(token) ? new JwtLicense[0] : new[] { new JwtLicense(token) };
        }

        /// <summary>
        /// This overload for a licence object forwards only the raw token and lets the string
        /// overload decide the result. Both overloads therefore keep the same zero-or-one rule.
        /// </summary>
        public static JwtLicense[] GetLicenseJwtModels(Daldevel.Licensing.Entities.DaldevelLicense license)
        {
            // The null-conditional chain turns a null licence, a null TokenMetadata or a null
            // RawToken into a null string. The string overload maps that to an empty array instead
            // of throwing. For example, passing a null licence returns a zero-length array.
            return GetLicenseJwtModels(license?.TokenMetadata?.RawToken);
        }

        /// <summary>
        /// A licence file's token, as given: decoding it needs no key, but nothing in it counts until
        /// RegistrationManager.ValidateTokenJWT verifies it.
        /// </summary>
        public static Daldevel.Licensing.Entities.DaldevelLicense GetDecodedLicense(string token, Daldevel.Licensing.Entities.EnvironmentValidation environmentValidation)
        {
            // This wraps the token in a new licence object and does nothing else: no part of the
            // token is read or checked here. A null token is stored as string.Empty, so RawToken
            // on the result is never null. Traced through the overloads above, a null token gives
            // an empty RawToken, and GetLicenseJwtModels on that licence returns a zero-length
            // array. A non-empty token comes back as one JwtLicense.
            return new Daldevel.Licensing.Entities.DaldevelLicense { TokenMetadata = new Daldevel.Licensing.Entities.TokenMetadata { RawToken = token ?? string.Empty } };
        }

        /// <summary>
        /// The answer depends only on the entries in the static list at the time of the call, so
        /// the result for the same serial can change after BlackListOnline or Add runs. Worked
        /// example with the first entry BlackListOnline adds: once the list is filled,
        /// "3182-8441-451383-37538986" matches that entry's array and the method returns true.
        /// "6448-7351-281320-84299880" is stored only in the second constructor slot, so it finds
        /// no match and the method returns false.
        /// </summary>
        public static bool IsBlackListed(string serial)
        {
            // Linear scan over every entry and every serial it holds. The cost grows with the list
            // size on each call, and the first match ends the search.
            foreach(BlackListedSerial item in _blackList)
            {
                // Every serial an entry carries is checked. An entry whose set is empty produces
                // no match, and the scan moves on to the next entry.
                foreach(var s in item.Serials)
                {
                    // The comparison ignores case, so a serial typed in lower case matches an
                    // entry stored in upper case.
                    if (StringUtils.AreCaseInsensitiveEquals(serial, s))
                    {
                        // Returning from inside both loops stops at the first hit, so later
                        // entries are never visited. The method reports only whether a match
                        // exists, not how many entries hold the serial.
                        return true;
                    }
                }
            }

            // Also reached when the list is empty, so an unfilled list revokes nothing.
            return false;
        }

        /// <summary>
        /// Determines whether [is online database basic] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is online database basic] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsOnlineDatabaseBasic(string serial)
        {
            // A serial passes if either test succeeds: first the key/IV match, then the
            // parsed-license check. The revoked list is not consulted here, so callers must check
            // IsBlackListed separately.
            if (MatchKey(serial, "Common.Licences.OnlineDatabase.Basic.Key", "Common.Licences.OnlineDatabase.Basic.IV"))
            {
                // Because of this early return, Exam, and with it LicoriceLicense.Create, runs
                // only for serials whose extracted key does not match this product's key and IV
                // names.
                return true;
            }

            // Reached only when the key match fails. The parsed license must name this product and
            // carry exactly the Basic type.
            return Exam(serial, ProductLicense.ProductNames.OnlineDatabase, ProductLicense.ProductTypes.Basic);
        }

        /// <summary>
        /// Determines whether [is online database enterprise] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is online database enterprise] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsOnlineDatabaseEnterprise(string serial)
        {
            // Only the name pair differs from the Basic check. For the first stage to succeed, the
            // serial must match the Enterprise key and IV names.
            if (MatchKey(serial, "Common.Licences.OnlineDatabase.Enterprise.Key", "Common.Licences.OnlineDatabase.Enterprise.IV"))
            {
                // A serial that passes the first stage returns true here, whatever product name or
                // type its parsed form would carry, because Exam is never reached.
                return true;
            }

            // Same two-stage test as the Basic check, but only the Enterprise type passes the
            // second stage.
            return Exam(serial, ProductLicense.ProductNames.OnlineDatabase, ProductLicense.ProductTypes.Enterprise);
        }

        /// <summary>
        /// Determines whether [is online database pro] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is online database pro] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsOnlineDatabasePro(string serial)
        {
            // This check uses the Professional pair of names. A serial that matches only the Basic
            // or Enterprise pair fails this stage and falls through to Exam.
            if (MatchKey(serial, "Common.Licences.OnlineDatabase.Professional.Key", "Common.Licences.OnlineDatabase.Professional.IV"))
            {
                // Returning here skips the type comparison below, so the first stage alone can
                // give a true answer for Professional.
                return true;
            }

            // Same two-stage test, but only the Professional type passes the second stage.
            return Exam(serial, ProductLicense.ProductNames.OnlineDatabase, ProductLicense.ProductTypes.Professional);
        }

        /// <summary>
        /// Determines whether [is password server cal] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is password server cal] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPasswordServerCal(string serial)
        {
            // Unlike the edition-specific checks, this name pair has no edition segment. The
            // fallback below places no constraint on type either.
            if (MatchKey(serial, "Common.Licences.PasswordServerCal.Key", "Common.Licences.PasswordServerCal.IV"))
            {
                // Either stage alone is enough for true, and MatchKey is always tried first.
                return true;
            }

            // A null product type means any type recorded for this product name is accepted.
            return Exam(serial, ProductLicense.ProductNames.DaldevelPasswordServerCal, null);
        }

        /// <summary>
        /// Determines whether [is password server enterprise] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is password server enterprise] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPasswordServerEnterprise(string serial)
        {
            // The Enterprise, Platinum and Team checks pass the same product name to Exam. They
            // differ only in the type they require and in their key and IV name pair.
            if (MatchKey(serial, "Common.Licences.PasswordServer.Enterprise.Key", "Common.Licences.PasswordServer.Enterprise.IV"))
            {
                return true;
            }

            // Only a license of this product name with the Enterprise type passes. Other editions
            // of the same product fail here.
            return Exam(serial, ProductLicense.ProductNames.DaldevelPasswordServer, ProductLicense.ProductTypes.Enterprise);
        }

        /// <summary>
        /// Determines whether [is password server platinium] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is password server platinium] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPasswordServerPlatinium(string serial)
        {
            // These are the Platinum key and IV names. A serial whose key matches only the
            // Enterprise or Team names fails this stage.
            if (MatchKey(serial, "Common.Licences.PasswordServer.Platinum.Key", "Common.Licences.PasswordServer.Platinum.IV"))
            {
                return true;
            }
            
            // Only the Platinum type of this product name passes the second stage.
            return Exam(serial, ProductLicense.ProductNames.DaldevelPasswordServer, ProductLicense.ProductTypes.Platinum);

        }

        /// <summary>
        /// Determines whether [is password server team] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is password server team] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPasswordServerTeam(string serial)
        {

            // The first stage uses the Team key and IV names, following the same pattern as the
            // other two editions of this product.
            if (MatchKey(serial, "Common.Licences.PasswordServer.Team.Key", "Common.Licences.PasswordServer.Team.IV"))
            {
                return true;
            }
            
            // Only the Team type of this product name passes the second stage.
            return Exam(serial, ProductLicense.ProductNames.DaldevelPasswordServer, ProductLicense.ProductTypes.Team);
        }

        /// <summary>
        /// Determines whether [is password vault manager] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is password vault manager] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPasswordVaultManager(string serial)
        {

            // The name pair tried first differs from the product name given to Exam below. The two
            // stages are linked only because this method calls both.
            if (MatchKey(serial, "Common.Licences.HeidisqlManager.Key", "Common.Licences.HeidisqlManager.IV"))
            {
                return true;
            }
            // A null type accepts any edition of this product, including one typed Free. A free
            // serial therefore also satisfies this check through the second stage.
            return Exam(serial, ProductLicense.ProductNames.PasswordVaultManager, null);
            
        }

        /// <summary>
        /// Determines whether [is password vault manager free] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is password vault manager free] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPasswordVaultManagerFree(string serial)
        {
            // These are the Free-edition key and IV names. In the fallback, any serial this method
            // accepts because its parsed type is Free is also accepted by IsPasswordVaultManager,
            // whose fallback takes any type for the same product name.
            if (MatchKey(serial, "Common.Licences.HeidisqlManagerFree.Key", "Common.Licences.HeidisqlManagerFree.IV"))
            {
                return true;
            }

            // Only the Free type of this product passes the second stage.
            return Exam(serial, ProductLicense.ProductNames.PasswordVaultManager, ProductLicense.ProductTypes.Free);

        }

        /// <summary>
        /// Determines whether [is remote desktop manager] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is remote desktop manager] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsRemoteDesktopManager(string serial)
        {
            // These are the key and IV names for the full product. The Free check below uses a
            // different key name.
            if (MatchKey(serial, "Common.Licences.RemoteDesktopManager.Key", "Common.Licences.RemoteDesktopManager.IV"))
            {
                return true;
            }
            // A null type accepts every edition of this product name, so a Free-typed license
            // passes here too.
            return Exam(serial, ProductLicense.ProductNames.RemoteDesktopManager, null);
        }

        /// <summary>
        /// Determines whether [is remote desktop manager free] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is remote desktop manager free] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsRemoteDesktopManagerFree(string serial)
        {

            // As with the vault pair, a serial accepted here because its parsed type is Free is
            // also accepted by IsRemoteDesktopManager's fallback, which takes any type.
            if (MatchKey(serial, "Common.Licences.RemoteDesktopManagerFree.Key", "Common.Licences.RemoteDesktopManager.IV"))
            {
                return true;
            }
            // Only the Free type of this product passes the second stage.
            return Exam(serial, ProductLicense.ProductNames.RemoteDesktopManager, ProductLicense.ProductTypes.Free);

        }

        /// <summary>
        /// Determines whether [is wayk] [the specified serial].
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <returns>
        ///   <c>true</c> if [is wayk] [the specified serial]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWayk(string serial)
        {
            // The first stage uses this product's key and IV names, and the fallback checks the
            // WaykNow product name.
            if (MatchKey(serial, "Common.Licences.Wayk.Key", "Common.Licences.Wayk.IV"))
            {
                return true;
            }
            // A null type accepts any edition recorded for this product name.
            return Exam(serial, ProductLicense.ProductNames.WaykNow, null);
        }

        /// <summary>
        /// Stores the given serial in the array that IsBlackListed reads. The email goes in the
        /// second constructor slot, which the lookup does not use.
        /// </summary>
        private static void Add(string email, string serial)
        {
            // Each call appends a new entry even when the serial is already listed. Repeated calls
            // grow the list without changing IsBlackListed's answer. The empty string in the first
            // slot is the same value BlackListOnline passes there.
            _blackList.Add(new BlackListedSerial(string.Empty, email, new string[] { serial }));
        }

        /// <summary>
        /// The key and IV arguments are name strings, not key material. The extracted key decides
        /// how they are resolved and compared.
        /// </summary>
        private static bool MatchKey(string serial, string key, string iv)
        {
            // A new key is extracted from the serial on every call, so each product check repeats
            // the extraction. The result is exactly what Match returns for the two names.
            return License.ExtractKey(serial).Match(key, iv);
        }

        /// <summary>
        /// Shared fallback for every product check. A serial passes when its parsed product name
        /// matches and the type is either unconstrained (null) or equal to the one requested.
        /// </summary>
        private static bool Exam(string serial, ProductLicense.ProductNames productName, ProductLicense.ProductTypes? productType)
        {
            // Create may yield null for a serial that cannot be parsed. That case falls through to
            // false instead of throwing here.
            Daldevel.RemoteDesktopManager.Business.Licenses.LicoriceLicense aLicense = LicoriceLicense.Create(serial);

            // Only a parsed license goes on to the name and type tests.
            if (aLicense != null)
            {
                // The product name must match exactly before the type is considered at all. A
                // serial for another product fails even when the requested type is null.
                if (aLicense.ProductName == productName)
                {
                    // A null type means the product name alone decides the result.
                    if (productType == null) return true;
                    // This compares a nullable enum with a non-null value, so it is true only when
                    // the values are equal.
                    if (productType == aLicense.ProductType) return true;

                }
            }
    
            // Covers an unparsable serial, a different product name, and a type mismatch alike.
            return false;
        }
        
    }
}
