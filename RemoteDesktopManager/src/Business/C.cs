namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Keys of the strings this code reads through <see cref="StringCatalogManager"/>. Their catalog is not part of
    /// this source, so each key gives itself as its string (each stays distinct); nothing is decoded.
    /// </summary>
    internal static class C
    {
        public const string __NAMESPACE_2002_08_End_00 = "__NAMESPACE_2002_08_End_00";
        public const string __NAMESPACE_2002_08_End_02 = "__NAMESPACE_2002_08_End_02";
        public const string __NAMESPACE_2002_08_End_04 = "__NAMESPACE_2002_08_End_04";
        public const string __NAMESPACE_2002_08_End_06 = "__NAMESPACE_2002_08_End_06";
        public const string __NAMESPACE_2002_08_End_08 = "__NAMESPACE_2002_08_End_08";
        public const string __NAMESPACE_2002_09_End_00 = "__NAMESPACE_2002_09_End_00";
        public const string __NAMESPACE_2003_04_End_00 = "__NAMESPACE_2003_04_End_00";
        public const string __NAMESPACE_2003_04_End_02 = "__NAMESPACE_2003_04_End_02";
        public const string __NAMESPACE_2003_04_End_04 = "__NAMESPACE_2003_04_End_04";
        public const string __NAMESPACE_2003_04_End_06 = "__NAMESPACE_2003_04_End_06";
        public const string __NAMESPACE_2003_04_End_08 = "__NAMESPACE_2003_04_End_08";
        public const string __NAMESPACE_2003_04_End_10 = "__NAMESPACE_2003_04_End_10";
        public const string __NAMESPACE_2003_04_End_12 = "__NAMESPACE_2003_04_End_12";
        public const string __NAMESPACE_2003_04_End_14 = "__NAMESPACE_2003_04_End_14";
        public const string __NAMESPACE_2003_04_End_16 = "__NAMESPACE_2003_04_End_16";
        public const string __NAMESPACE_2003_04_End_18 = "__NAMESPACE_2003_04_End_18";
        public const string __NAMESPACE_2003_04_End_20 = "__NAMESPACE_2003_04_End_20";
        public const string __NAMESPACE_2003_04_End_22 = "__NAMESPACE_2003_04_End_22";
        public const string __NAMESPACE_2003_04_End_24 = "__NAMESPACE_2003_04_End_24";
        public const string __NAMESPACE_2003_04_End_26 = "__NAMESPACE_2003_04_End_26";
        public const string __NAMESPACE_2003_04_End_28 = "__NAMESPACE_2003_04_End_28";
        public const string __NAMESPACE_2003_04_End_30 = "__NAMESPACE_2003_04_End_30";
        public const string __NAMESPACE_2003_04_End_32 = "__NAMESPACE_2003_04_End_32";
        public const string __NAMESPACE_2003_04_End_34 = "__NAMESPACE_2003_04_End_34";
        public const string __NAMESPACE_2003_04_End_36 = "__NAMESPACE_2003_04_End_36";
        public const string __NAMESPACE_2003_04_End_38 = "__NAMESPACE_2003_04_End_38";
        public const string __NAMESPACE_2003_04_End_40 = "__NAMESPACE_2003_04_End_40";
        public const string __NAMESPACE_2003_04_End_42 = "__NAMESPACE_2003_04_End_42";
        public const string __NAMESPACE_2003_04_End_44 = "__NAMESPACE_2003_04_End_44";
        public const string __NAMESPACE_2003_04_End_46 = "__NAMESPACE_2003_04_End_46";
        public const string __NAMESPACE_2003_04_End_48 = "__NAMESPACE_2003_04_End_48";
        public const string __NAMESPACE_2003_04_End_50 = "__NAMESPACE_2003_04_End_50";
        public const string __NAMESPACE_2003_04_End_52 = "__NAMESPACE_2003_04_End_52";
        public const string __NAMESPACE_2003_04_End_54 = "__NAMESPACE_2003_04_End_54";
        public const string __NAMESPACE_2003_04_End_56 = "__NAMESPACE_2003_04_End_56";
        public const string __NAMESPACE_2003_04_End_58 = "__NAMESPACE_2003_04_End_58";
        public const string __NAMESPACE_2003_04_End_60 = "__NAMESPACE_2003_04_End_60";
        public const string __NAMESPACE_2003_04_End_62 = "__NAMESPACE_2003_04_End_62";
        public const string __NAMESPACE_2003_04_End_64 = "__NAMESPACE_2003_04_End_64";
        public const string __NAMESPACE_2003_04_End_66 = "__NAMESPACE_2003_04_End_66";
        public const string __NAMESPACE_2003_04_End_68 = "__NAMESPACE_2003_04_End_68";
        public const string __NAMESPACE_2003_04_End_70 = "__NAMESPACE_2003_04_End_70";
        public const string __NAMESPACE_2003_04_End_72 = "__NAMESPACE_2003_04_End_72";
        public const string __NAMESPACE_2003_04_End_74 = "__NAMESPACE_2003_04_End_74";
        public const string __NAMESPACE_2003_04_End_76 = "__NAMESPACE_2003_04_End_76";
        public const string __NAMESPACE_2003_04_End_78 = "__NAMESPACE_2003_04_End_78";
        public const string __NAMESPACE_2003_04_End_80 = "__NAMESPACE_2003_04_End_80";
        public const string __NAMESPACE_2003_04_End_82 = "__NAMESPACE_2003_04_End_82";
        public const string __NAMESPACE_2003_04_End_84 = "__NAMESPACE_2003_04_End_84";
        public const string __NAMESPACE_2003_04_End_86 = "__NAMESPACE_2003_04_End_86";
        public const string __NAMESPACE_2003_04_End_88 = "__NAMESPACE_2003_04_End_88";
        public const string __NAMESPACE_2003_04_End_90 = "__NAMESPACE_2003_04_End_90";
        public const string __NAMESPACE_2003_04_End_94 = "__NAMESPACE_2003_04_End_94";
        public const string __NAMESPACE_2003_04_End_96 = "__NAMESPACE_2003_04_End_96";
        public const string __NAMESPACE_2003_04_End_98 = "__NAMESPACE_2003_04_End_98";
        public const string __NAMESPACE_2003_04_End_100 = "__NAMESPACE_2003_04_End_100";
        public const string __NAMESPACE_2003_04_End_102 = "__NAMESPACE_2003_04_End_102";
        public const string __NAMESPACE_2003_04_End_104 = "__NAMESPACE_2003_04_End_104";
        public const string __NAMESPACE_2003_04_End_106 = "__NAMESPACE_2003_04_End_106";
        public const string __NAMESPACE_2003_04_End_108 = "__NAMESPACE_2003_04_End_108";
        public const string __NAMESPACE_2003_04_End_110 = "__NAMESPACE_2003_04_End_110";
        public const string __NAMESPACE_2003_04_End_10004 = "__NAMESPACE_2003_04_End_10004";
        public const string __NAMESPACE_2003_09_End_10 = "__NAMESPACE_2003_09_End_10";
        public const string __NAMESPACE_2006_03_End_15 = "__NAMESPACE_2006_03_End_15";
        public const string __NAMESPACE_2006_03_End_20 = "__NAMESPACE_2006_03_End_20";
        public const string __NAMESPACE_2006_03_End_68 = "__NAMESPACE_2006_03_End_68";
        public const string __NAMESPACE_2006_03_End_85 = "__NAMESPACE_2006_03_End_85";
        public const string __NAMESPACE_2006_03_End_95 = "__NAMESPACE_2006_03_End_95";
        public const string __NAMESPACE_2006_04_End_2 = "__NAMESPACE_2006_04_End_2";
        public const string __NAMESPACE_2006_04_End_4 = "__NAMESPACE_2006_04_End_4";
        public const string __NAMESPACE_2006_04_End_6 = "__NAMESPACE_2006_04_End_6";
        public const string __NAMESPACE_2006_04_End_8 = "__NAMESPACE_2006_04_End_8";
        public const string __NAMESPACE_2006_04_End_10 = "__NAMESPACE_2006_04_End_10";
        public const string __NAMESPACE_2006_04_End_12 = "__NAMESPACE_2006_04_End_12";
        public const string __NAMESPACE_2006_04_End_14 = "__NAMESPACE_2006_04_End_14";
        public const string __NAMESPACE_2006_04_End_16 = "__NAMESPACE_2006_04_End_16";
        public const string __NAMESPACE_2006_04_End_18 = "__NAMESPACE_2006_04_End_18";
        public const string __NAMESPACE_2006_04_End_20 = "__NAMESPACE_2006_04_End_20";
        public const string __NAMESPACE_2006_04_End_22 = "__NAMESPACE_2006_04_End_22";
        public const string __NAMESPACE_2006_04_End_24 = "__NAMESPACE_2006_04_End_24";
        public const string __NAMESPACE_2006_04_End_26 = "__NAMESPACE_2006_04_End_26";
        public const string __NAMESPACE_2006_04_End_28 = "__NAMESPACE_2006_04_End_28";
        public const string __NAMESPACE_2006_04_End_30 = "__NAMESPACE_2006_04_End_30";
        public const string __NAMESPACE_2006_04_End_32 = "__NAMESPACE_2006_04_End_32";
        public const string __NAMESPACE_2006_04_End_34 = "__NAMESPACE_2006_04_End_34";
        public const string __NAMESPACE_2006_04_End_36 = "__NAMESPACE_2006_04_End_36";
        public const string __NAMESPACE_2006_04_End_38 = "__NAMESPACE_2006_04_End_38";
        public const string __NAMESPACE_2006_04_End_40 = "__NAMESPACE_2006_04_End_40";
        public const string __NAMESPACE_2006_04_End_42 = "__NAMESPACE_2006_04_End_42";
        public const string __NAMESPACE_2006_04_End_44 = "__NAMESPACE_2006_04_End_44";
        public const string __NAMESPACE_2006_04_End_46 = "__NAMESPACE_2006_04_End_46";
        public const string __NAMESPACE_2006_04_End_48 = "__NAMESPACE_2006_04_End_48";
        public const string __NAMESPACE_2006_04_End_50 = "__NAMESPACE_2006_04_End_50";
        public const string __NAMESPACE_2006_04_End_100 = "__NAMESPACE_2006_04_End_100";
        public const string __NAMESPACE_2006_04_End_130 = "__NAMESPACE_2006_04_End_130";
        public const string __NAMESPACE_2006_04_End_132 = "__NAMESPACE_2006_04_End_132";
        public const string __NAMESPACE_2006_04_End_134 = "__NAMESPACE_2006_04_End_134";
        public const string __NAMESPACE_2006_04_End_136 = "__NAMESPACE_2006_04_End_136";
        public const string __NAMESPACE_2006_04_End_138 = "__NAMESPACE_2006_04_End_138";
        public const string __NAMESPACE_2006_04_End_140 = "__NAMESPACE_2006_04_End_140";
        public const string __NAMESPACE_2006_04_End_226 = "__NAMESPACE_2006_04_End_226";
        public const string __NAMESPACE_2006_04_End_10002 = "__NAMESPACE_2006_04_End_10002";
        public const string __NAMESPACE_2006_04_End_10004 = "__NAMESPACE_2006_04_End_10004";
        public const string __NAMESPACE_2006_04_End_10006 = "__NAMESPACE_2006_04_End_10006";
        public const string __NAMESPACE_2006_04_End_10008 = "__NAMESPACE_2006_04_End_10008";
        public const string __NAMESPACE_2006_04_End_10010 = "__NAMESPACE_2006_04_End_10010";
        public const string __NAMESPACE_2006_04_End_10012 = "__NAMESPACE_2006_04_End_10012";
        public const string __NAMESPACE_2006_04_End_10014 = "__NAMESPACE_2006_04_End_10014";
        public const string __NAMESPACE_2006_04_End_10016 = "__NAMESPACE_2006_04_End_10016";
        public const string __NAMESPACE_2006_04_End_10018 = "__NAMESPACE_2006_04_End_10018";
        public const string __NAMESPACE_2006_04_End_10020 = "__NAMESPACE_2006_04_End_10020";
        public const string __NAMESPACE_2006_05_End_26 = "__NAMESPACE_2006_05_End_26";
        public const string __NAMESPACE_2006_05_End_28 = "__NAMESPACE_2006_05_End_28";
        public const string __NAMESPACE_2006_05_End_30 = "__NAMESPACE_2006_05_End_30";
        public const string __NAMESPACE_2006_05_End_32 = "__NAMESPACE_2006_05_End_32";
        public const string __NAMESPACE_2006_05_End_34 = "__NAMESPACE_2006_05_End_34";
        public const string __NAMESPACE_2006_05_End_36 = "__NAMESPACE_2006_05_End_36";
        public const string __NAMESPACE_2006_05_End_38 = "__NAMESPACE_2006_05_End_38";
        public const string __NAMESPACE_2006_05_End_40 = "__NAMESPACE_2006_05_End_40";
        public const string __NAMESPACE_2006_05_End_42 = "__NAMESPACE_2006_05_End_42";
        public const string __NAMESPACE_2006_05_End_44 = "__NAMESPACE_2006_05_End_44";
        public const string __NAMESPACE_2006_05_End_46 = "__NAMESPACE_2006_05_End_46";
        public const string __NAMESPACE_2006_05_End_48 = "__NAMESPACE_2006_05_End_48";
        public const string __NAMESPACE_2006_05_End_50 = "__NAMESPACE_2006_05_End_50";
        public const string __NAMESPACE_2006_05_End_52 = "__NAMESPACE_2006_05_End_52";
        public const string __NAMESPACE_2006_05_End_54 = "__NAMESPACE_2006_05_End_54";

        internal static class StringCatalogManager
        {
            public static string Localized(string key)
            {
                return key;
            }
        }
    }
}
