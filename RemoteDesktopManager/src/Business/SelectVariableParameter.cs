/*
 * Holds one on/off switch per kind of variable source, which callers set to choose the variables
 * to include, plus a summary flag for the grouped kinds.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SelectVariableParameter
    {
        #region Constructor

        /// <summary>
        /// Every switch starts at the same value, so passing false gives an empty selection to opt
        /// into flag by flag, while the default selects all thirteen.
        /// </summary>
        public SelectVariableParameter(bool defaultValue = true)
        {
            IncludeCompany = defaultValue;
            IncludeComputer = defaultValue;
            IncludeCustom = defaultValue;
            IncludeCustomer = defaultValue;
            IncludeDatabase= defaultValue;
            IncludeDomain = defaultValue;
            IncludeEnvironment = defaultValue;
            IncludeGlobal = defaultValue;
            IncludeIdentity = defaultValue;
            IncludeParent = defaultValue;
            IncludeSession = defaultValue;
            IncludeSite = defaultValue;
            IncludeSoftware = defaultValue;
        }

        #endregion

        /// <summary>
        /// True when any of the nine grouped switches is set; Custom, Environment, Global and
        /// Session are left out, so selecting only those four yields false.
        /// </summary>
        public bool HasGroup => IncludeParent || IncludeDatabase || IncludeDomain || 
                                IncludeCompany || IncludeSoftware || IncludeSite || IncludeComputer || 
                                IncludeIdentity || IncludeCustomer;

        public bool IncludeCompany { set; get; }
        public bool IncludeComputer { set; get; }
        public bool IncludeCustom { set; get; }
        public bool IncludeCustomer { set; get; }
        public bool IncludeDatabase { set; get; }
        public bool IncludeDomain { set; get; }
        public bool IncludeEnvironment { set; get; }
        public bool IncludeGlobal { set; get; }
        public bool IncludeIdentity { set; get; }
        public bool IncludeParent { set; get; }
        public bool IncludeSession { set; get; }
        public bool IncludeSite { set; get; }
        public bool IncludeSoftware { set; get; }
    }
}
