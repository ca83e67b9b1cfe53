/*
 * Options for choosing an RDP client: a client type, a custom-client flag with executable and
 * arguments, and an AlwaysAsk flag that is true by default.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    public class RDPClientOptions
    {
        /// <summary>
        /// Each assignment mirrors a DefaultValue attribute, so properties not set hold the
        /// declared defaults.
        /// </summary>
        public RDPClientOptions()
        {
            this.RDPType = RDPType.Default;
            IsCustom = false;
            CustomClient = null;
            CustomArguments = null;
            AlwaysAsk = true;
        }

        [DefaultValue(RDPType.Default)]
        public RDPType RDPType { get; set; }

        [DefaultValue(false)]
        public bool IsCustom { get; set; }

        [DefaultValue(null)]
        public string CustomClient { get; set; }
        [DefaultValue(null)]
        public string CustomArguments { get; set; }

        [DefaultValue(true)]
        public bool AlwaysAsk { get; set; }
    }
}
