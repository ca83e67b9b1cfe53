using Foundation;

namespace Daldevel.Sparkle {
	/// <summary>
	/// The completion block of SUAppcast.FetchAppcastFromURL: called with the error, or null once
	/// the appcast is loaded.
	/// </summary>
	public delegate void NSFetchAppcastCompleted (NSError error);
}
