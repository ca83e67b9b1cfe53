/*
 * Models a nested prerequisites document for a connection: a top-level Required flag plus sections
 * for connection user parameters, dual control, reason and ticketing, each carrying its own
 * Required flag. Every class is a plain bag of settable properties with no behaviour, suited to
 * mapping JSON keys by property name. None of the lists is initialised, so each stays null until
 * assigned and consumers must check before enumerating.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkPrerequisites
    {
        #region Properties

        public CyberArkConnection Connection { get; set; }
        public DualControl DualControl { get; set; }
        public CyberArkReason Reason { get; set; }
        public bool Required { get; set; }
        public CyberArkTicketing Ticketing { get; set; }

        #endregion Properties
    }

    public class CyberArkReason
    {
        #region Properties

        public bool AllowFreeText { get; set; }
        /// <summary>
        /// AllowFreeText is a separate flag, so this list alone does not say whether other reasons
        /// are accepted.
        /// </summary>
        public List<string> PreDefinedReasons { get; set; }
        public bool Required { get; set; }

        #endregion Properties
    }

    public class DualControl
    {
        #region Properties

        public string AccountDescriptor { get; set; }

        public AdditionalInformationParams AdditionalInformationParams { get; set; }

        public bool AllowMultipleAccess { get; set; }

        public bool AllowTimeframe { get; set; }
        /// <summary>
        /// Typed as object, so whatever JSON value appears here is kept without conversion to a
        /// specific type.
        /// </summary>
        public object ConfirmedConnectionComponentID { get; set; }
        public bool DefaultMultipleAccess { get; set; }
        public int DefaultTimeFrame { get; set; }
        public bool ExistingNonConfirmedRequest { get; set; }
        public bool ForceMultipleAccess { get; set; }
        public bool ForceTimeframe { get; set; }
        /// <summary>
        /// FromTime and ToTime are plain longs; no unit or conversion is applied to them here.
        /// </summary>
        public long FromTime { get; set; }
        public bool IsMultiLevel { get; set; }
        public int MaxTimeFrame { get; set; }
        public string RequestID { get; set; }
        public bool Required { get; set; }
        public bool ShowAdditionalInformation { get; set; }
        public int TotalConfirmers { get; set; }
        public long ToTime { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// Has no members, so any content under this node is dropped when mapped onto it.
    /// </summary>
    public class AdditionalInformationParams
    {
    }

    public class CyberArkTicketing
    {
        #region Properties

        public bool Required { get; set; }
        public bool SkipDualControlPossible { get; set; }
        public List<string> TicketingSystems { get; set; }

        #endregion Properties
    }

    public class CyberArkConnection
    {
        #region Properties

        public List<ConnectionUserParameter> ConnectionUserParameters { get; set; }
        public bool Required { get; set; }

        #endregion Properties
    }

    public class ConnectionUserParameter
    {
        #region Properties

        public bool AllowNewValues { get; set; }

        public bool AllowSave { get; set; }

        public string DisplayName { get; set; }

        public string Name { get; set; }

        public bool Required { get; set; }

        public bool RequiredInDualControlRequest { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Holds the list of candidate entries, while Value holds the single current value
        /// separately.
        /// </summary>
        public List<ValueDetail> ValuesList { get; set; }

        #endregion Properties
    }

    public class ValueDetail
    {
        #region Properties

        public string Category { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// The lowercase name differs from its siblings; Newtonsoft's default case-insensitive
        /// matching still binds a "value" key to it.
        /// </summary>
        public string value { get; set; }

        #endregion Properties
    }
}
