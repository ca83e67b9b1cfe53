/*
 * Fills the static collection c4ea85051f66305ea59e653ccde89d5da of ConnectionLoaderManager with
 * property entries. Each entry pairs a name returned by Strings.Get with a
 * ConnectionLoaderPropertyType tag: Int, String, Bool, Enum, Complex or ByteArray.
 * RegisterSupportedProperties is the only method here. It makes 109 Add calls in a row and returns
 * nothing, so its whole effect is the state it leaves in that shared field. It neither clears nor
 * checks the collection first, so running it again would add every key a second time.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
		/// <summary>
		/// Being private and static, this can be called only from inside ConnectionLoaderManager,
		/// from any of its partial declarations. It takes no arguments, so the only calls here that
		/// can fail are the Strings.Get lookups and the Add calls. Keys are looked up when the
		/// method runs rather than written as literals, so the stored text is whatever Strings.Get
		/// returns for each number.
		/// </summary>
		private static void RegisterSupportedProperties()
		{
		      // Every line has the same shape: the number picks the key through Strings.Get, and
		      // the second argument tags how that key is typed. To register another property, add
		      // one more line of this form. To retype an existing one, change only its tag and
		      // keep its number, so the key stays the same.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174045), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174108), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174388), ConnectionLoaderPropertyType.String);
		      // This is the first of only two entries tagged Complex. The second is added near the
		      // end of the method, just before the final run of String entries.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(68400), ConnectionLoaderPropertyType.Complex);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174411), ConnectionLoaderPropertyType.String);
		      // Enum entries like this one are mixed in among String entries rather than grouped.
		      // Nothing in this method depends on the order of the lines, so entries are not
		      // sorted by number or by tag.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173628), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174470), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174533), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174598), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173675), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174663), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174732), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173728), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174803), ConnectionLoaderPropertyType.String);
		      // The numbers are not one contiguous range. Most lie between 172512 and 176297, but
		      // several, such as 43512 here and 68400 above, come from far lower values. Each
		      // number is passed to Strings.Get as written.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(43512), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174828), ConnectionLoaderPropertyType.String);
		      // This line and the next start the Bool entries, which are the second largest group
		      // after String. There are 29 Bool entries in all, spread through the rest of the
		      // method.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172512), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172531), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174143), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172570), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174865), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173757), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174926), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174991), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175058), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173806), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175125), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175196), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172607), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172658), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175269), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172687), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175294), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175329), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172732), ConnectionLoaderPropertyType.Bool);
		      // Int entries appear at intervals: nine in total, from the first two lines of the
		      // method down to the last line.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174170), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175356), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174211), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(84212), ConnectionLoaderPropertyType.Enum);
		      // These three String keys, 108758, 108868 and 108925, also fall outside the main
		      // range. They are registered exactly like the others, so nothing here treats them
		      // differently.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(108758), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(108868), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(108925), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172765), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175385), ConnectionLoaderPropertyType.String);
		      // The number 26609 here, and 26530 and 26539 further down, are the lowest ones
		      // passed to Strings.Get in this method. Each still yields a separate key.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(26609), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175434), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175495), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173861), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172800), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175572), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175609), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175644), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174260), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172815), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172836), ConnectionLoaderPropertyType.Bool);
		      // This run of Bool entries sits between an Int and an Enum entry. Moving a line
		      // within the method changes only the order of the Add calls, not the tag registered
		      // for its key.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172895), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172926), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173916), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(106819), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(172963), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173004), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173035), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173092), ConnectionLoaderPropertyType.Bool);
		      // The number 117570 is another Bool key from outside the main range, next to an Enum
		      // key from 70366.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(117570), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(70366), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(26530), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175679), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173157), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173186), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(109453), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175706), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175725), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175768), ConnectionLoaderPropertyType.String);
		      // This is the only entry tagged ByteArray in the whole method.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173583), ConnectionLoaderPropertyType.ByteArray);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175803), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173975), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175846), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174307), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(133743), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175875), ConnectionLoaderPropertyType.String);
		      // The Enum tag goes to 14 keys in all, including this one from 107891 and the one
		      // from 108127 further down.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(107891), ConnectionLoaderPropertyType.Enum);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175904), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175925), ConnectionLoaderPropertyType.String);
		      // From here the method alternates between short runs of Bool and String entries,
		      // with a single Int entry at 174336.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173223), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173288), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175960), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(175983), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176008), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176029), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176052), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174336), ConnectionLoaderPropertyType.Int);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176079), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173321), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173370), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173407), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173480), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173509), ConnectionLoaderPropertyType.Bool);
		      // The number 26539 sits beside 26530, which was used earlier, yet each is passed to
		      // Strings.Get separately, so the two lines register distinct keys.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(26539), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(173556), ConnectionLoaderPropertyType.Bool);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(108127), ConnectionLoaderPropertyType.Enum);
		      // This is the second Complex entry, from 176297. That number is higher than any key
		      // added after it, so the key numbers do not rise through the method.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176297), ConnectionLoaderPropertyType.Complex);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174002), ConnectionLoaderPropertyType.Enum);
		      // These six String entries, followed by one Int entry, close the list. In total 54
		      // of the 109 keys are tagged String.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176128), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176179), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176204), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176229), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(176262), ConnectionLoaderPropertyType.String);
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(110226), ConnectionLoaderPropertyType.String);
		      // This is the last registration. Once it returns, the field holds every entry added
		      // above, in the order of the Add calls.
		      c4ea85051f66305ea59e653ccde89d5da.Add(Strings.Get(174363), ConnectionLoaderPropertyType.Int);
		}
    }
}
