/*
 * Letter-case modes; LowerCase is 0 and the default, and None is last at 7.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PronounceableCaseMode
	{
		LowerCase,
		UpperCase,
		MixedCase,
		RandomCase,
		RandomMixedCase,
		WordsCapitalized,
		CapitalizeFirst,
		None,
	}
}
