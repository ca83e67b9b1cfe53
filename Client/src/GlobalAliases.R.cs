// The SessionLogs copies (another version's) name the core's resource classes LocalizedStrings2 (UI texts)
// and MessageKey (messages): the same members.
global using LocalizedStrings2 = Daldevel.RemoteDesktopManager.Properties.UIResources;
global using MessageKey = Daldevel.RemoteDesktopManager.Properties.MsgResources;
// The download window names the downloads list's item base, Managers.BaseDownloadStatusItem, DownloadStatusItem.
global using DownloadStatusItem = Daldevel.RemoteDesktopManager.Managers.BaseDownloadStatusItem;
