/*
 * Server-side model carrying one roaming setting for a user: the setting's text, its
 * UserRoamingSettingType and a CacheID; it has no logic of its own.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Daldevel.Server.Models
{  
    public class UserRoamingSettingModel 
    {
        public UserRoamingSettingModel()
        {
            
        }

        public string CacheID { get; set; }    
        public string Setting { get; set; }
        public UserRoamingSettingType SettingType { get; set; }
    }
}
