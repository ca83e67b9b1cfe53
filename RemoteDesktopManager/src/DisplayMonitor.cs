/*
 * Picks a monitor with one enum value. The first eleven members have explicit values from 0 to 10,
 * and the enum carries the ProductFeatureTarget attribute.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager {
	[ProductFeatureTarget]
	public enum DisplayMonitor
	{
		Primary = 0,

		Secondary = 1,

		Current = 2,

        Configured = 3,

        Default = 4,

        First = 5,

        Second = 6,

        Third = 7,

        Fourth = 8,

        Fifth = 9,

        Sixth = 10,
		/// <summary>
		/// The implicit values resume after Sixth = 10, so AllMonitorsSpanned is 11, FirstMonitor
		/// is 12 and NetworkSettings is 43.
		/// </summary>
		AllMonitorsSpanned,
		FirstMonitor,
		SecondMonitor,
		ThirdMonitor,
		FourthMonitor,
		FifthMonitor,
		SixthMonitor,
		PrimaryMonitor,
		Prompt,
		Choose,
		Spanning,
		Same,
		FirstAvailable,
		Monitor1,
		Monitor2,
		Monitor3,
		Monitor4,
		Monitor5,
		Monitor6,
		WithWindow,
		All,
		Full,
		Specific,
		NoIPC,
		MonitorNumber,
		Automatic,
		MainClient,
		SameAsMRDM,
		MonitorAboveMRDM,
		None,
		AllMonitors,
		MinusOne,
		NetworkSettings,
    }
}
