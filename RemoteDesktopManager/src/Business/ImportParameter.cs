/*
 * Holds the options an import runs with: how to treat duplicate entries, whether imported entries
 * are saved to the data source right away, and what to do when rights are missing. The two
 * constructors pick different missing-rights defaults.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ImportParameter
    {
	    private bool _automaticallySaveToDataSource;
	    private DuplicateAction _duplicationAction;
	    private MissingRightsAction m_missingRightsAction;

        /// <summary>
        /// Defaults to DuplicateAction.Cancel, automatic save on and MissingRightsAction.Skip.
        /// </summary>
        public ImportParameter()
        {
            DuplicationAction = DuplicateAction.Cancel;
            AutomaticallySaveToDataSource = true;
	        MissingRightsAction = MissingRightsAction.Skip;
        }

        /// <summary>
        /// When the caller leaves out missingRightsAction, it becomes SkipAll, not the Skip that
        /// the parameterless constructor picks.
        /// </summary>
        public ImportParameter(DuplicateAction duplicateAction, bool automaticallySaveToDataSource, MissingRightsAction missingRightsAction = MissingRightsAction.SkipAll)
        {
            DuplicationAction = duplicateAction;
            AutomaticallySaveToDataSource = automaticallySaveToDataSource;
            MissingRightsAction = missingRightsAction;
        }
        
        public bool AutomaticallySaveToDataSource
        {
            get { return _automaticallySaveToDataSource; }
            set { _automaticallySaveToDataSource = value; }
        }

        public DuplicateAction DuplicationAction
        {
            get { return _duplicationAction; }
            set { _duplicationAction = value; }
        }

	    public MissingRightsAction MissingRightsAction
	    {
		    get { return m_missingRightsAction; }
		    set { m_missingRightsAction = value; }
	    }

        /// <summary>
        /// The import that brings deleted entries back: each is added (it no longer exists) and
        /// saved at once.
        /// </summary>
        public static ImportParameter GetResurrectionParameters()
        {
            // The missing-rights action falls to SkipAll through the optional parameter.
            return new ImportParameter(DuplicateAction.AddAll, true);
        }
    }
}
