/*
 * Log record targets; the last four names are aliases: All is Both (0), DBOnly and DatabaseOnly
 * are Database (1), and FileOnly is File (2).
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LocalLogRecordType
	{
		Both,
		Database,
		File,
		Notepad,
		TextEditor,
		Notepadpp,
		Enable,
		LogAndEventException,
		LogOnly,
		FileOnly = File,
		All = Both,
		DBOnly = Database,
		DatabaseOnly = Database,
	}
}
