/*
 * Fills two lookup tables on the static ConnectionLoaderManager class. Each entry pairs a DBFields
 * member with a ConnectionLoaderPropertyType tag. InitializeConnectionProperties writes 32 pairs
 * into c337dd8b34f71b4880f7f608699bc7ba7, and InitializeTerminalProperties writes 87 pairs into
 * c6b4c0cbb76dab17133127c1ac0b3db37. Both methods are private, so only ConnectionLoaderManager
 * itself can call them. Neither method reads the other's table, so they can run in either order.
 * Each method only calls Add and never clears or inspects its table first, so how often they run
 * is up to their caller.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Registers field-to-type pairs in c337dd8b34f71b4880f7f608699bc7ba7, one Add call per
        /// field, in a fixed top-to-bottom order. The method returns nothing, and its only effect
        /// is on that table. No DBFields key repeats within this method, so after one call the
        /// table gains exactly 32 distinct field keys from here.
        /// </summary>
        private static void InitializeConnectionProperties()
        {
            // Each Add takes the DBFields member as its first argument and the
            // ConnectionLoaderPropertyType tag as its second. Changing how one field is typed
            // therefore means editing only the second argument on that field's line. This method
            // uses four tag values: String, Enum, Int and Bool, but never Complex.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.ConnectionType, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.DisplayMessage, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherType, ConnectionLoaderPropertyType.Enum);
            // HelpLauncherUser is registered here and again in the terminal table, with String in
            // both places. A field can therefore belong to both tables, and whoever changes its
            // tag in one method has to change the other to keep the two agreeing.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherUser, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherHost, ConnectionLoaderPropertyType.String);
            // From here the Enum and String tags alternate line by line through the host and
            // notify fields. Each field's type has to be read from its own line rather than
            // assumed from its neighbour.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherPort, ConnectionLoaderPropertyType.Enum);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherPassword, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherPasswordEncryption, ConnectionLoaderPropertyType.Enum);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherHostFQDN, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherHostPort, ConnectionLoaderPropertyType.Enum);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherHostUserName, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherHostUserNamePassword, ConnectionLoaderPropertyType.Enum);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyUserName, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPort, ConnectionLoaderPropertyType.Enum);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyHostName, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyHostIp, ConnectionLoaderPropertyType.Enum);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyComputerName, ConnectionLoaderPropertyType.String);
            // HelpLauncherNotifyPortNumber is the only entry in this method tagged Int; every
            // other entry here is String, Enum or Bool. It is also a different key from
            // HelpLauncherPortNumber further down, which is tagged String.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPortNumber, ConnectionLoaderPropertyType.Int);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyUserNamePassword, ConnectionLoaderPropertyType.String);
            // This entry and the three after it are the method's run of Bool-tagged
            // NotifyTechImage fields. The method's only other Bool entries are
            // StaySystemtrayOnStartup and UsePitbull near its end, six Bool entries in total.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageType, ConnectionLoaderPropertyType.Bool);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageUseExternal, ConnectionLoaderPropertyType.Bool);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageScreenshot, ConnectionLoaderPropertyType.Bool);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageScreenshotAuto, ConnectionLoaderPropertyType.Bool);
            // The five NotifyIconImage entries that start here are all tagged String. They are
            // separate keys from the terminal table's HelpLauncherNotifyIconImageToDisplay, which
            // is an Enum, and HelpLauncherNotifyIconImageNotificationFromTray, which is a Bool.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageNoBoom, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageProduct, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageNone, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageSku, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageTeamViewer, ConnectionLoaderPropertyType.String);
            // HelpLauncherUsername differs from HelpLauncherUser only in its suffix and is a
            // separate key. Both appear in this method, and both are also registered in the
            // terminal table, each with String.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherUsername, ConnectionLoaderPropertyType.String);
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherStaySystemtrayOnStartup, ConnectionLoaderPropertyType.Bool);
            // HelpLauncherPortNumber is also added to the terminal table, tagged String there as
            // well, so the two tables agree on its type.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherPortNumber, ConnectionLoaderPropertyType.String);
            // Last entry of the connection table; new connection fields are appended after it.
            // Because the method only adds, a field added here does not appear in the terminal
            // table unless it is added there too.
            c337dd8b34f71b4880f7f608699bc7ba7.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherUsePitbull, ConnectionLoaderPropertyType.Bool);
        }

        /// <summary>
        /// Registers field-to-type pairs in c6b4c0cbb76dab17133127c1ac0b3db37, using the same
        /// one-call-per-field pattern. It shares three keys with the connection table:
        /// HelpLauncherUser, HelpLauncherUsername and HelpLauncherPortNumber, each tagged String in
        /// both methods. Every other key here appears only in this method, and none repeats within
        /// it, giving 87 distinct keys. Like its sibling, it neither clears nor checks the table,
        /// so a second call issues every Add again.
        /// </summary>
        private static void InitializeTerminalProperties()
        {
            // This table uses all five tag values. Most entries are Bool or String, twelve are
            // Enum, seven are Int, and exactly one is Complex.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherDisableWhenNotRunning, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImage, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherOptions, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherOptionsBitness, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyBackground, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisplayMode, ConnectionLoaderPropertyType.Enum);
            // First of the seven Int entries in this method. The others are the UAC wait time,
            // assistance port, port-app, retry count, kick-off count and log-level fields; every
            // remaining entry uses a non-numeric tag.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyConnectionTimeout, ConnectionLoaderPropertyType.Int);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyShowTaskBar, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconTray, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyUacWaitTimeSec, ConnectionLoaderPropertyType.Int);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconExit, ConnectionLoaderPropertyType.Bool);
            // WindowState and StartupMode sit next to each other and are both Enum. Reordering
            // entries changes only the order of the Add calls, not any field's tag.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyWindowState, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyStartupMode, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconSendCtrlAltDel, ConnectionLoaderPropertyType.Bool);
            // HelpLauncherNotifySettings is the only field in either table tagged Complex. It is
            // the one key whose tag falls outside the four simple types used everywhere else in
            // this file.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifySettings, ConnectionLoaderPropertyType.Complex);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherMyCompanyName, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyColorDepth, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherFileName, ConnectionLoaderPropertyType.String);
            // HelpLauncherNotifyAssistancePort is Int here. The connection table's
            // HelpLauncherNotifyPort is a different key and is tagged Enum there.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAssistancePort, ConnectionLoaderPropertyType.Int);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAutoCopyText, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPreSetInfo, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyShowOnStartup, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableConnectionCenter, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisablePopUpText, ConnectionLoaderPropertyType.Bool);
            // Re-registers HelpLauncherUser, which is already in the connection table, with the
            // same String tag. Keeping the two tags equal keeps the field's type the same
            // whichever table it is looked up in.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherUser, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherFilversion, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyShowLogo, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyReceiveFile, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableFileTransfer, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyShowWebsite, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageOnlyShowCustom, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherFileVersionVisible, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageUrlTab, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageSelfUrlPage, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherFilevErrorEncountered, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherAdditionalFilename, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherPitbullConfiguration, ConnectionLoaderPropertyType.String);
            // The NotifyTechImage fields in this stretch mix tags: four String, then two Enum,
            // three Bool, one Enum and two String. Their types must be read from each line rather
            // than inferred from the shared prefix.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageDefaultText, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageTitle, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageContactName, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageContactPhone, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageHotKeys, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageCancelAction, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageCustomLogoUrl, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageCustomPhotoUrl, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageShowOnMultipleScreens, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageState, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageBackgroundUrl, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageCancelUrl, ConnectionLoaderPropertyType.String);
            // HelpLauncherNotifyIconImageToDisplay is the only icon-image field in this table with
            // an Enum tag. The icon-image fields in the connection table are all String.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageToDisplay, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyConfirmationFile, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPortApp, ConnectionLoaderPropertyType.Int);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconImageNotificationFromTray, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIconText, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableConnectBackground, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableChat, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAgentUrlForced, ConnectionLoaderPropertyType.String);
            // The four NotifyAgentUrl entries beginning just above are all String. The Bool-tagged
            // NotifyAgentBat entry follows immediately after them.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAgentUrlOptions, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAgentUrlMsi, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAgentUrlMsiOptions, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAgentBat, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAdditional, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyReleaseNoteLocation, ConnectionLoaderPropertyType.String);
            // HelpLauncherNotifyRetryCount and, further down, HelpLauncherNotifyKickOffCount are
            // both Int. Each entry's tag is independent of the others, so changing either one
            // affects only that field.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyRetryCount, ConnectionLoaderPropertyType.Int);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyUsingUacPassThrough, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyReleaseNoteLocUrls, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyReleaseNoteLocName, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPid, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyKickOffCount, ConnectionLoaderPropertyType.Int);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageSlideShowPictures, ConnectionLoaderPropertyType.String);
            // HelpLauncherUsername is the second key shared with the connection table, again
            // tagged String.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherUsername, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPhrase, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyPhraseEntryRequired, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAllowDiagnosticConnectionsOverWlan, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIpOfAssistProvider, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageSelfWebState, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyMaxPhraseEntryAttempts, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableRemoteInput, ConnectionLoaderPropertyType.Bool);
            // HelpLauncherNotifyTempLocation is tagged Enum. It sits among Bool-tagged
            // NotifyDisableRemote entries, so the run of Bool tags is not unbroken.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTempLocation, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableRemoteAudio, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableRemotePrinting, ConnectionLoaderPropertyType.Bool);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyTechImageServer, ConnectionLoaderPropertyType.Enum);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyDisableRemoteClipboard, ConnectionLoaderPropertyType.Bool);
            // HelpLauncherPortNumber is the third and last key shared with the connection table.
            // HelpLauncherNotifyPortNumber, which is Int, is a different key and appears only in
            // the connection table.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherPortNumber, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyIpOfAssistedComputer, ConnectionLoaderPropertyType.String);
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyBsmContextConstant, ConnectionLoaderPropertyType.Enum);
            // Final entry: HelpLauncherNotifyAssistanceLogLevel is the last of the seven Int
            // entries in this method. New terminal fields go after it, and a field meant for both
            // tables needs a matching line in InitializeConnectionProperties.
            c6b4c0cbb76dab17133127c1ac0b3db37.Add(Daldevel.RemoteDesktopManager.Business.DBFields.HelpLauncherNotifyAssistanceLogLevel, ConnectionLoaderPropertyType.Int);
        }
    }
}
