using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// The names under which the other pieces of this class reach its fields. Each stands for the field of
    /// DataSourceSettingsModel.cs that holds the same thing; the cached enum lists take one cache field each.
    /// </summary>
    public partial class DataSourceSettingsModel
    {
        private DataSourceSettings c638285fe64dc17bf089f4eceb826d2cb { get => dataSourceSettings; set => dataSourceSettings = value; }
        private static string[] manualNotificationKeys => nameList;
        private UserInfoTemplate c763a08f7ac77ee0f31d71585c94490f5 { get => userInfoTemplate; set => userInfoTemplate = value; }
        private PasswordConfigurationModel[] caa4e65197ccf917fefe7d09b390743bc { get => passwordConfigurations; set => passwordConfigurations = value; }
        private TimeZoneInfoModel[] c3e1472f6139ac9f12173eebd4a6a43dd { get => timeZones; set => timeZones = value; }
        private NSArray c0d83aca7f1b0342b2dc260e345ca7e31 { get => arrayCache1; set => arrayCache1 = value; }
        private NSArray c92a0c9932b1f4be2be382f573388d092 { get => arrayCache2; set => arrayCache2 = value; }
        private NSArray c4f80ecc443d07bbc4108cc826b20b0a5 { get => arrayCache3; set => arrayCache3 = value; }
        private NSArray cc7c337884d11e95ef91650f65dd4a614 { get => arrayCache4; set => arrayCache4 = value; }
        private NSArray cd9bb21b96d3a95f00cb4242858820fc7 { get => arrayCache5; set => arrayCache5 = value; }
        private NSArray c0fea4b8502a0845a10a2d364b786cb96 { get => arrayCache6; set => arrayCache6 = value; }
        private NSArray ce66e8475ad2120ce91bcef4cc031c809 { get => arrayCache7; set => arrayCache7 = value; }
        private NSArray ce3c4258e9d92f4aa20e803b0fc33834b { get => arrayCache8; set => arrayCache8 = value; }
        private NSArray ce31a0488f74302e4aed02ab6a42ec5aa { get => arrayCache9; set => arrayCache9 = value; }
        private NSArray cbceb731d69c70fe7ba1338b763b1d415 { get => arrayCache10; set => arrayCache10 = value; }
        private NSArray ce1bf30c3543cdcfbe741c8cb151ae298 { get => arrayCache11; set => arrayCache11 = value; }
        private NSArray c9c6c27a308e2e863b99527f99832ab68 { get => arrayCache12; set => arrayCache12 = value; }
        private NSArray c1069aa15aa0f905be1bf9e2190b0b34c { get => arrayCache13; set => arrayCache13 = value; }
        private NSArray c89c13f289dce2297e7c767c4d3377bf8 { get => arrayCache14; set => arrayCache14 = value; }
        private NSArray cde9a262901fbd8eff3b528157fdb77a3 { get => arrayCache15; set => arrayCache15 = value; }
    }
}
