/*
 * Exposes an opened remote connection to AppleScript as an NSObject. Cocoa scripting finds the
 * object through its unique-ID object specifier, reads its id, name and type through key-value
 * coding, and sends the close command to it. Closing can first show a Yes/No dialog, built as
 * AppleScript source and run through NSAppleScript.
 */
using System;

using RemoteDesktopManager.macOS;
using AppKit;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;
using Daldevel.RemoteDesktopManager.Presenters;

namespace Client.Scripting
{
	[Register("ScriptableOpenedConnection")]
	public class ScriptableOpenedConnection : NSObject
    {
		/// <summary>
		/// Set only by the managed constructor. The native-handle constructors leave it null, so
		/// the specifier falls back to an empty ID.
		/// </summary>
		private OpenedConnection _openedConnection;

		public OpenedConnection OpenedConnection
		{
			get { return _openedConnection; }
		}

        public ScriptableOpenedConnection(OpenedConnection openedConnection)
		{
			_openedConnection = openedConnection;
		}

		/// <summary>
		/// These constructors let the Objective-C runtime wrap existing native instances. They wrap
		/// no connection.
		/// </summary>
		public ScriptableOpenedConnection(NSObjectFlag x) : base(x)
		{
		}

		public ScriptableOpenedConnection(IntPtr handle) : base(handle)
		{
		}

		public ScriptableOpenedConnection(IntPtr handle, bool alloced) : base(handle, alloced)
		{
		}
			
		/// <summary>
		/// Key-value coding key names answered by ValueForUndefinedKey; any other key is passed to
		/// the base behavior.
		/// </summary>
		private const string uid = "id";
		private const string name = "name";
		private const string type = "type";

        #region public

        [Export("objectSpecifier")]
		NSObject internalObjectSpecifier {
			get {
				// The specifier names this object as the element of the application's
				// "Connections" collection whose unique ID is the connection ID.
				NSObject containerClassDescription = RDMApplication.SharedApplication.ClassDescription();
				NSObject containerSpecifier = RDMApplication.SharedApplication.ObjectSpecifier;
                string key = "Connections";

                string uniqueIdValue = "";

				if (OpenedConnection != null)
                {
                    uniqueIdValue = OpenedConnection.ConnectionID.ToString();
				}

				UniqueIDSpecifier connectionSpecifier = new UniqueIDSpecifier (containerClassDescription, containerSpecifier, key, (string)new NSString(uniqueIdValue));
				// The native specifier object is returned, not the managed wrapper.
				return connectionSpecifier.ManagedObject;
            }
		}

        public override NSObject ValueForUndefinedKey(NSString key)
		{
            // Each answer is returned as an NSString, so the ID and type are converted to text
            // first.
            string internalKey = key.ToString();

			if (internalKey == uid)
				return new NSString(OpenedConnection.ConnectionID.ToString());
			else if (internalKey == name)
				return new NSString(OpenedConnection.Title);
			else if (internalKey == type)
				return new NSString(OpenedConnection.ConnectionType.ToString());
			else
				return base.ValueForUndefinedKey(key);
		}

		[Export ("close:")]
		void Close(NSObject rcvr)
        {
            // Nothing happens unless AppleScript support is enabled and the command's receiver
            // resolves to a wrapper that still has a connection.
            LogManager.HandleAction(() => {
                ScriptCommand command = new ScriptCommand(rcvr);
            
                if (ApplicationService.SupportAppleScript && command != null)
                {
                    ScriptableOpenedConnection receiver = command.EvaluatedReceivers as ScriptableOpenedConnection;

                    if (receiver != null && receiver.OpenedConnection != null)
                    {
                        NSString askConfirmationKey = new NSString("askConfirmation");
                        bool askConfirmation = false;

                        // The askConfirmation argument is optional and defaults to false; with it
                        // false, the connection closes at once.
                        if (command.Arguments.ContainsKey(askConfirmationKey))
                            askConfirmation = ((NSNumber)command.Arguments.ValueForKey(askConfirmationKey)).BoolValue;

                        if (askConfirmation)
                        {
                            var appleScript =
                                "set MsgBoxReply to (display dialog \"" + EscapeAppleScriptString(string.Format(MsgResources.DoYouReallyWantToCloseTheSessionX, receiver.OpenedConnection.Title)) + "\" buttons {\"" + EscapeAppleScriptString(UIResources.lblNo) + "\",\"" + EscapeAppleScriptString(UIResources.lblYes) + "\"})";

                            // Script errors are discarded. A null result or an empty result list
                            // aborts without closing.
                            var res = new NSAppleScript(appleScript).ExecuteAndReturnError(out _);
                            if (res == null || res.NumberOfItems < 1)
                                return;

                            // The first result item is compared with the No label; any other
                            // answer falls through to closing.
                            if (res.DescriptorAtIndex(1).StringValue == UIResources.lblNo)
                                return;
                        }

                        receiver.OpenedConnection.Close();
                    }
                }
            });
        }

        private static string EscapeAppleScriptString(string value)
        {
            if (value == null)
                return string.Empty;

            // Backslashes are doubled before quotes are escaped, so the escape characters added
            // for quotes are not doubled again: a"b becomes a\"b. Null becomes empty text.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #endregion
	}
}
