namespace Client
{
    public abstract class BaseLoadProcess
    {
        private ILoadManager _loadManager;

        public ILoadManager LoadManager
        {
            get
            {
                return _loadManager;
            }

            set
            {
                _loadManager = value;
            }
        }

        protected BaseLoadProcess()
        {
        }

        /// <summary>
        /// Each subclass does its load step here; LoadManager stays null unless a caller assigned
        /// it first.
        /// </summary>
        public abstract void Execute();
    }
}
