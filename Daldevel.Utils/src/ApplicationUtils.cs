/*
 * Returns a GUID for this installation, read from the user defaults key or created and saved there
 * on first access, then cached in a static field for the process.
 */
using System;

using Foundation;
using AppKit;


namespace Daldevel.Utils
{
	public static class ApplicationUtils
	{
		static Guid? applicationInstallUniqueID = null;
		public static Guid ApplicationInstallUniqueID
		{
			get
			{
				if (applicationInstallUniqueID == null)
				{
					var prefValue = NSUserDefaults.StandardUserDefaults.StringForKey("DaldevelInstallID");
					// When the key is missing, a new lowercase GUID is stored so later launches
					// read the same value back.
					if (prefValue == null)
					{
						prefValue = Guid.NewGuid().ToString().ToLower();
						NSUserDefaults.StandardUserDefaults.SetString(prefValue, "DaldevelInstallID");
					}
					applicationInstallUniqueID = new Guid(prefValue);
				}
				return applicationInstallUniqueID.Value;
			}
		}
	}
}
