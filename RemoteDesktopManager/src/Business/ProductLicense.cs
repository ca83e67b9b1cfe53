/*
 * Defines a catalogue of licensable products, each pairing a display name with a version, a
 * product enum and a license type enum. The static constructor fills one list once, and Products
 * hands out that same list instance to every caller, so changes made through it are shared. One
 * name string can appear under several license types, so name alone does not identify an entry.
 * Names are expected to start with a three-character code followed by two more characters, which
 * GetCode and GetDescription cut by fixed position. GetProductTypeFromSku maps the second
 * dash-separated part of a SKU to a ProductTypes value.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    [AngularModelGenerator(Includes = new[] { SetupStep.CSharp, SetupStep.TypeScript })]
    public class ProductLicense
    {
        public const int COUNTRY_LICENSE_CAL_COUNT = 501;
        public const int GLOBAL_LICENSE_CAL_COUNT = 502;
        // The catalogue below repeats these name and version strings as literals instead of
        // referring to the constants, so editing a constant does not change the matching catalogue
        // entry.
        public const string PRODUCT_DALDEVEL_LAUNCHER_CAL = "DCL: Daldevel Launcher";
        public const string PRODUCT_DALDEVEL_PASSWORD_SERVER_CAL = "CAL: Daldevel Password CAL";
        public const string PRODUCT_DALDEVEL_PASSWORD_SERVER_CAL_CODE = "CAL";
        public const string PRODUCT_DALDEVEL_PASSWORD_SERVER_ENTERPRISE = "RDS: Daldevel Password (Enterprise)";
        public const string PRODUCT_DALDEVEL_PASSWORD_SERVER_PLATINUM = "DVP: Daldevel Password (Platinum)";
        public const string PRODUCT_DALDEVEL_PASSWORD_SERVER_TEAM = "RDL: Daldevel Server (Team)";
        public const string PRODUCT_EMPTY_VERSION = "1.0";
        public const string PRODUCT_VERSION_TRAINING = "1";
        public const string PRODUCT_ONLINE_DATABASE_BASIC = "ROB: Remote Desktop Manager Subscription (Basic)";
        public const string PRODUCT_ONLINE_DATABASE_ENTERPRISE = "ROE: Daldevel Online Database Subscription (Enterprise)";
        public const string PRODUCT_ONLINE_DATABASE_PRO = "ROP: Daldevel Online Database Subscription (Professional)";
        public const string PRODUCT_PASSWORD_VAULT_MANAGER = "PVM: Password Vault Manager";
        public const string PRODUCT_PASSWORD_VAULT_MANAGER_FREE = "PVF: Password Vault Manager Free";
        public const string PRODUCT_REMOTE_DESKTOP_MANAGER = "Rem: Remote Desktop Manager";
        public const string PRODUCT_REMOTE_DESKTOP_MANAGER_JUMP = "RDJ: Remote Desktop Manager Jump";
        public const string PRODUCT_REMOTE_DESKTOP_MANAGER_FREE = "RDF: Remote Desktop Manager Free";
        public const string PRODUCT_TRAINING = "TNG: Training";
        public const string PRODUCT_VERSION_DALDEVEL_PASSWORD_SERVER = "1.0";
        public const string PRODUCT_VERSION_ONLINE_DATABASE = "1.0";
        public const string PRODUCT_VERSION_PASSWORD_VAULT_MANAGER = "1.0";
        public const string PRODUCT_VERSION_REMOTE_DESKTOP_MANAGER = "5.0";
        public const string PRODUCT_WAYK = "WAK: Wayk Now";
        public const int SITE_LICENSE_CAL_COUNT = 500;

        // Shared backing list for Products, created and filled only in the static constructor.
        private static readonly List<ProductLicense> _products;

        // Runs once before the first use of the type; the order of the Add calls is the order
        // callers see when enumerating Products.
        static ProductLicense()
        {
            _products = new List<ProductLicense>();
            // RDM
            _products.Add(new ProductLicense("Rem: Remote Desktop Manager", "5.0", ProductNames.RemoteDesktopManager, ProductTypes.None));
            // The free edition has its own name string, while the site, country and global entries
            // reuse the standard name and differ only in Type.
            _products.Add(new ProductLicense("RDF: Remote Desktop Manager Free", "5.0", ProductNames.RemoteDesktopManager, ProductTypes.Free));
            _products.Add(new ProductLicense("Rem: Remote Desktop Manager", "5.0", ProductNames.RemoteDesktopManager, ProductTypes.Site));
            _products.Add(new ProductLicense("Rem: Remote Desktop Manager", "5.0", ProductNames.RemoteDesktopManager, ProductTypes.Country));
            _products.Add(new ProductLicense("Rem: Remote Desktop Manager", "5.0", ProductNames.RemoteDesktopManager, ProductTypes.Global));
            // RDMJ
            _products.Add(new ProductLicense("RDJ: Remote Desktop Manager Jump", "5.0", ProductNames.RemoteDesktopManagerJump, ProductTypes.None));
            _products.Add(new ProductLicense("RDJ: Remote Desktop Manager Jump", "5.0", ProductNames.RemoteDesktopManagerJump, ProductTypes.Site));
            _products.Add(new ProductLicense("RDJ: Remote Desktop Manager Jump", "5.0", ProductNames.RemoteDesktopManagerJump, ProductTypes.Global));
            // TRAINING
            _products.Add(new ProductLicense("TNG: Training", "1", ProductNames.Training, ProductTypes.None));
            // PVM
            _products.Add(new ProductLicense("PVM: Password Vault Manager", "1.0", ProductNames.PasswordVaultManager, ProductTypes.None));
            _products.Add(new ProductLicense("PVF: Password Vault Manager Free", "1.0", ProductNames.PasswordVaultManager, ProductTypes.Free));
            _products.Add(new ProductLicense("PVM: Password Vault Manager", "1.0", ProductNames.PasswordVaultManager, ProductTypes.Site));
            _products.Add(new ProductLicense("PVM: Password Vault Manager", "1.0", ProductNames.PasswordVaultManager, ProductTypes.Country));
            _products.Add(new ProductLicense("PVM: Password Vault Manager", "1.0", ProductNames.PasswordVaultManager, ProductTypes.Global));
            // These three entries have no None entry; each subscription level is its own type with
            // its own name string.
            _products.Add(new ProductLicense("ROB: Remote Desktop Manager Subscription (Basic)", "1.0", ProductNames.OnlineDatabase, ProductTypes.Basic));
            _products.Add(new ProductLicense("ROP: Daldevel Online Database Subscription (Professional)", "1.0", ProductNames.OnlineDatabase, ProductTypes.Professional));
            _products.Add(new ProductLicense("ROE: Daldevel Online Database Subscription (Enterprise)", "1.0", ProductNames.OnlineDatabase, ProductTypes.Enterprise));
            //DPG
            _products.Add(new ProductLicense("RDS: Daldevel Password (Enterprise)", "1.0", ProductNames.DaldevelPasswordServer, ProductTypes.Enterprise));
            // Shares its name string with the Enterprise entry above, so the two differ only by
            // Type.
            _products.Add(new ProductLicense("RDS: Daldevel Password (Enterprise)", "1.0", ProductNames.DaldevelPasswordServer, ProductTypes.Corporate));
            _products.Add(new ProductLicense("DVP: Daldevel Password (Platinum)", "1.0", ProductNames.DaldevelPasswordServer, ProductTypes.Platinum));
            _products.Add(new ProductLicense("RDL: Daldevel Server (Team)", "1.0", ProductNames.DaldevelPasswordServer, ProductTypes.Team));
            _products.Add(new ProductLicense("CAL: Daldevel Password CAL", "1.0", ProductNames.DaldevelPasswordServerCal, ProductTypes.None));
            _products.Add(new ProductLicense("CAL: Daldevel Password CAL", "1.0", ProductNames.DaldevelPasswordServerCal, ProductTypes.Site));
            _products.Add(new ProductLicense("CAL: Daldevel Password CAL", "1.0", ProductNames.DaldevelPasswordServerCal, ProductTypes.Country));
            _products.Add(new ProductLicense("CAL: Daldevel Password CAL", "1.0", ProductNames.DaldevelPasswordServerCal, ProductTypes.Global));
            // Launcher CAL
            _products.Add(new ProductLicense("DCL: Daldevel Launcher", "1.0", ProductNames.LauncherCal, ProductTypes.None));
            _products.Add(new ProductLicense("DCL: Daldevel Launcher", "1.0", ProductNames.LauncherCal, ProductTypes.Site));
            _products.Add(new ProductLicense("DCL: Daldevel Launcher", "1.0", ProductNames.LauncherCal, ProductTypes.Country));
            _products.Add(new ProductLicense("DCL: Daldevel Launcher", "1.0", ProductNames.LauncherCal, ProductTypes.Global));
            // Wayk Now
            _products.Add(new ProductLicense("WAK: Wayk Now", "1.0", ProductNames.WaykNow, ProductTypes.None));
            _products.Add(new ProductLicense("WAK: Wayk Now", "1.0", ProductNames.WaykNow, ProductTypes.Site));
            _products.Add(new ProductLicense("WAK: Wayk Now", "1.0", ProductNames.WaykNow, ProductTypes.Country));
            _products.Add(new ProductLicense("WAK: Wayk Now", "1.0", ProductNames.WaykNow, ProductTypes.Global));
        }

        // Product defaults to Invalid and type to None when omitted; all four values are fixed
        // after construction because the setters are private.
        public ProductLicense(string name, string version, ProductNames product = ProductNames.Invalid, ProductTypes type = ProductTypes.None)
        {
            Name = name;
            Version = version;
            Product = product;
            Type = type;
        }

        [AngularModelGenerator(Includes = new[] { SetupStep.CSharp, SetupStep.TypeScript })]
        public enum ProductNames
        {
            // Members after WaykDen have no explicit value, so ProductNameCount is 22,
            // EnterpriseCredentials 23 and so on; inserting a member anywhere after WaykDen shifts
            // every later value. Invalid is 0, the default of an unassigned field of this enum.
            Invalid = 0,
            RemoteDesktopManager = 1,
            PasswordVaultManager = 2,
            OnlineDatabase = 3,
            DaldevelPasswordServer = 4,
            DaldevelPasswordServerCal = 5,
            LauncherCal = 6,
            RemoteDesktopManagerJump = 7,
            Training = 8,
            WaykNow = 20,
            WaykDen = 21,
            ProductNameCount,
            EnterpriseCredentials,
            Vault,
            BRAROVAN,
            RDMFree,
            RDMProfessional,
            RDMEnterprise,
            PAM,
            CredentialResolver,
            CyberArk,
            CyberArkPSM,
            RCTools,
            RDM,
            RDMS,
            RDPro,
            RemoteDesktopManagerAndSecretServer,
            RemoteDesktopManagerMac,
            RemoteDesktopManagerOffline,
            SecretServer,
        }
        [AngularModelGenerator(Includes = new[] { SetupStep.CSharp, SetupStep.TypeScript })]
        public enum ProductTypes
        {
            // Members after Global have no explicit value, so ProductTypeCount is 13, Advanced 14
            // and so on; inserting a member after Global shifts every later value. None is 0 and
            // is also what GetProductTypeFromSku returns for an unrecognised SKU.
            None = 0,
            Free = 1,
            Basic = 2,
            Professional = 3,
            Enterprise = 4,
            Team = 5,
            Corporate = 6,
            Platinum = 7,
            Site = 10,
            Country = 11,
            Global = 12,
            ProductTypeCount,
            Advanced,
            ModuleCyberArkCredentialResolver,
            PAM,
            AdvancedCredentialResolver,
            BeyondTrustPasswordSafe,
            BeyondTrustPasswordSafeIntegration,
            ConnectionType,
            CyberArk,
            CyberArkAccessGroup,
            CyberArkPSM,
            Dashboard,
            Password,
            QVaultAccessGroup,
            RDM_RDG,
            SecretServerCredentialsResolver,
            SecretServerREST,
        }

        /// <summary>
        /// Gets all available Daldevel products.
        /// </summary>
        public static List<ProductLicense> Products
        {
            // Returns the list itself, not a copy, so an Add or Remove by one caller is seen by
            // all others.
            get { return _products; }
        }

        /// <summary>
        /// The product's name.
        /// </summary>
        public string Name { get; private set; }

        public ProductNames Product { get; private set; }

        /// <summary>
        /// The type of license.
        /// </summary>
        public ProductTypes Type { get; private set; }

        // Kept as a string, so versions are compared as text, not numerically.
        public string Version { get; private set; }

        /// <summary>
        /// Extracts a product type from its SKU.
        /// </summary>
        /// <param name="sku">The product's SKU.</param>
        /// <returns>The product type.</returns>
        public static ProductTypes GetProductTypeFromSku(string sku)
        {
            // A null sku throws NullReferenceException here; an empty string splits into one empty
            // part and falls through to None.
            string[] parts = sku.Split('-');
            ProductTypes type = ProductTypes.None;

            // A SKU with no dash yields None, for example "ABC" gives one part and returns
            // immediately.
            if (parts.Length < 2)
            {
                return type;
            }

            // Each test compares only the second part, using case-sensitive ordinal equality, and
            // parts after the second are ignored; for example "ABC-Site-1Y" splits into "ABC",
            // "Site", "1Y" and returns Site, while "ABC-site" returns None.
            if (parts[1] == "Free")
            {
                type = ProductTypes.Free;
            }

            if (parts[1] == "Basic")
            {
                type = ProductTypes.Basic;
            }

            if (parts[1] == "Professional")
            {
                type = ProductTypes.Professional;
            }

            // Both "ENT" and "Enterprise" map to Enterprise, for example "TP-ENT" gives
            // Enterprise.
            if (parts[1] == "ENT" || parts[1] == "Enterprise" || parts[0] + "-" + parts[1] == "TP-ENT")
            {
                type = ProductTypes.Enterprise;
            }

            // "Pro" maps to Team, not to Professional; only the full word "Professional" yields
            // Professional.
            if (parts[1] == "Pro" || parts[1] == "Team")
            {
                type = ProductTypes.Team;
            }

            if (parts[1] == "Corporate")
            {
                type = ProductTypes.Corporate;
            }

            if (parts[1] == "Platinum")
            {
                type = ProductTypes.Platinum;
            }

            if (parts[1] == "Site")
            {
                type = ProductTypes.Site;
            }

            if (parts[1] == "Country")
            {
                type = ProductTypes.Country;
            }

            if (parts[1] == "Global")
            {
                type = ProductTypes.Global;
            }

            return type;
        }

        /// <summary>
        /// Gets the product's code, which is a three-letter acronym of its name.
        /// </summary>
        /// <returns>The product's code.</returns>
        public string GetCode()
        {
            // Takes the first three characters, for example "ABC: Some Name" gives "ABC"; a Name
            // shorter than three characters throws ArgumentOutOfRangeException.
            return Name.Substring(0, 3);
        }

        /// <summary>
        /// Gets the product's description, which is the name without its leading code.
        /// </summary>
        /// <returns>The product's description.</returns>
        public string GetDescription()
        {
            // Skips the three-character code plus two characters, for example "ABC: Some Name"
            // gives "Some Name"; a Name of exactly five characters gives an empty string and a
            // shorter one throws ArgumentOutOfRangeException.
            return Name.Substring(5);
        }

        /// <summary>
        /// ToString Override
        /// </summary>
        /// <returns>The product name</returns>
        public override string ToString()
        {
            // Returns the full Name with its code prefix, unlike GetDescription.
            return Name;
        }
    }
}
