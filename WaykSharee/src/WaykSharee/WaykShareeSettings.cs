/*
 * Holds the connection, authentication, den and display options read by WaykSharee, which copies
 * some into NowSettings and reads the rest during authentication and Initialize.
 */
using System;

namespace WaykSharee
{
   public class WaykShareeSettings
   {
      public string Hostname { get; set; }

      public string Username { get; set; }

      public string Password { get; set; }

      public uint LoginSessionType { get; set; }

      public Uri DenUri { get; set; }

      public Guid? DenAuthContextId { get; set; }

      public bool UseWaykDen { get; set; }

      public int Port { get; set; } = 4489;

      public string RegistrationSerial { get; set; }

      public bool IsEnterpriseVersion { get; set; }

      public int QualityMode { get; set; } = 2;

      /// <summary>
      /// The auth-begin handler reads this as a byte, and values other than password, PFP or TASKIN
      /// make authentication fail.
      /// </summary>
      public int AuthType { get; set; } = (int)Daldevel.Wayk.Native.NowAuthType.NOW_AUTH_TYPE_PASSWORD;

      public int AuthTimeout { get; set; } = 20;

      public string FriendlyName { get; set; }

      public string FriendlyText { get; set; }

      public string Answer { get; set; }

      public string UniqueID { get; set; }

      public bool DisableWallpaper { get; set; }

      public bool DisableFullWindowDrag { get; set; }

      public bool DisableMenuAnimation { get; set; }
   }
}
