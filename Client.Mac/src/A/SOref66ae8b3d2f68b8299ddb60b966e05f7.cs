namespace A
{
    /// <summary>
    /// Strings the front end reads by hidden name. Their text is not part of this source, so each gives its own name
    /// as its string (each stays distinct); nothing is decoded.
    /// </summary>
    internal static class SOref66ae8b3d2f68b8299ddb60b966e05f7
    {
        public const string S033fa036ff82ab0c10e9dda8e3b4a0ab = nameof(S033fa036ff82ab0c10e9dda8e3b4a0ab);
        public const string S04e42cb04988ab4674761c81f51a99ad = nameof(S04e42cb04988ab4674761c81f51a99ad);
        public const string S08ffc9301abcccee5e49b462a9750e34 = nameof(S08ffc9301abcccee5e49b462a9750e34);
        public const string S17ddc244e09529e5d5bfdd7d02c54825 = nameof(S17ddc244e09529e5d5bfdd7d02c54825);
        public const string S1dfb966b6ad26ce8b2d02b5dc1888b27 = nameof(S1dfb966b6ad26ce8b2d02b5dc1888b27);
        public const string S237814a1b09a521a49cd04360f6536f7 = nameof(S237814a1b09a521a49cd04360f6536f7);
        public const string S35e8c2957213d609af386515d15c9ace = nameof(S35e8c2957213d609af386515d15c9ace);
        public const string S368655068ea7f73a36d65e69911fe884 = nameof(S368655068ea7f73a36d65e69911fe884);
        public const string S37cd50f965212a3c752346e9002c6b49 = nameof(S37cd50f965212a3c752346e9002c6b49);
        public const string S3e7b721ae22d2c5e7ff6bcb68cde8034 = nameof(S3e7b721ae22d2c5e7ff6bcb68cde8034);
        public const string S46602172887eabe6062d49a37b6a82bd = nameof(S46602172887eabe6062d49a37b6a82bd);
        public const string S46fd7415916d2b702353d8ce90c0d471 = nameof(S46fd7415916d2b702353d8ce90c0d471);
        public const string S488e264f7a641af68f4fd5753c8ce797 = nameof(S488e264f7a641af68f4fd5753c8ce797);
        public const string S4ffca87c0a6472c0929fadfda13e7fc9 = nameof(S4ffca87c0a6472c0929fadfda13e7fc9);
        public const string S50447973fd72d363a6a9a3c8150e65cd = nameof(S50447973fd72d363a6a9a3c8150e65cd);
        public const string S679f28643ba91d5c7f72f675d7484afc = nameof(S679f28643ba91d5c7f72f675d7484afc);
        public const string S6877631d3cc94b52820296fb07bd7321 = nameof(S6877631d3cc94b52820296fb07bd7321);
        public const string S69606ffe1409ad9b7b6f20b6ce5de9a4 = nameof(S69606ffe1409ad9b7b6f20b6ce5de9a4);
        public const string S6fa1017ba1fa07a17de64be9dff0e27a = nameof(S6fa1017ba1fa07a17de64be9dff0e27a);
        public const string S6fa1ef6f432a471e22aea931b9ca203a = nameof(S6fa1ef6f432a471e22aea931b9ca203a);
        public const string S70e1ff1c9ff6d80e2b47decb9c74ba65 = nameof(S70e1ff1c9ff6d80e2b47decb9c74ba65);
        public const string S72ddd43ec2527292be4415bca8f0dcab = nameof(S72ddd43ec2527292be4415bca8f0dcab);
        public const string S7a44b7b4f000ee083c52ae8bea092d63 = nameof(S7a44b7b4f000ee083c52ae8bea092d63);
        public const string S846a2f951021f4bc46f8a28ccc270f18 = nameof(S846a2f951021f4bc46f8a28ccc270f18);
        public const string S865274d9959bf7d3066c46e8a2df43c6 = nameof(S865274d9959bf7d3066c46e8a2df43c6);
        public const string Sa22fb2c9fd6a09277e54ea34845fcbee = nameof(Sa22fb2c9fd6a09277e54ea34845fcbee);
        public const string Sa40af4cd5b622908eb53d0d3ef4c6f2b = nameof(Sa40af4cd5b622908eb53d0d3ef4c6f2b);
        public const string Sa718dc17bac48e6b8ecc7d705441f85c = nameof(Sa718dc17bac48e6b8ecc7d705441f85c);
        public const string Sacc624cca9c71eff2776cd84434f4d4b = nameof(Sacc624cca9c71eff2776cd84434f4d4b);
        public const string Saf2ae35fca607c597bc1aa488d34c80c = nameof(Saf2ae35fca607c597bc1aa488d34c80c);
        public const string Sbe0c1daeed5f99916e8ef764f2e0298a = nameof(Sbe0c1daeed5f99916e8ef764f2e0298a);
        public const string Sc1fb714c0cfcfbaf882a3591f1270170 = nameof(Sc1fb714c0cfcfbaf882a3591f1270170);
        public const string Sc274b36b40a4cc1e1599c048e7c477a6 = nameof(Sc274b36b40a4cc1e1599c048e7c477a6);
        public const string Sd2b117e055893145b97b4b34b69a1f03 = nameof(Sd2b117e055893145b97b4b34b69a1f03);
        public const string Se06b78897e7f7b1393fc5e2b445380fa = nameof(Se06b78897e7f7b1393fc5e2b445380fa);
        public const string Se595b8e36d18e646cab56a56da84581f = nameof(Se595b8e36d18e646cab56a56da84581f);
        public const string Se5d54de5nfa9225ce42aee45f8b0f8728 = nameof(Se5d54de5nfa9225ce42aee45f8b0f8728);
        public const string Se693f1cd9e691937708befc31e33b0f4 = nameof(Se693f1cd9e691937708befc31e33b0f4);
        public const string Sec16dc0938928712261b422595d86160 = nameof(Sec16dc0938928712261b422595d86160);
        public const string Seeb15a7e2fec568f4dfafc9dccc33ae0 = nameof(Seeb15a7e2fec568f4dfafc9dccc33ae0);
        public const string Sf4cea6c8673318a72951b6dd2f1baf21 = nameof(Sf4cea6c8673318a72951b6dd2f1baf21);
        public const string Sf67a22221f1a55f6e2408e3eb72db821 = nameof(Sf67a22221f1a55f6e2408e3eb72db821);
        public const string Sf882661b8ff6255d588a7d509bdc62ee = nameof(Sf882661b8ff6255d588a7d509bdc62ee);
    }
}
