using System;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Represent an opened connection.
    /// </summary>
    public abstract class OpenedConnection
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenedConnection"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="connectionType">Type of the connection.</param>
        /// <param name="connectionSubType">The connection sub type.</param>
        /// <param name="title">The title.</param>
        /// <param name="openedMode">The opened mode.</param>
        /// <param name="startTime">The start time.</param>
        protected OpenedConnection(string id, Guid connectionId, ConnectionType connectionType, string connectionSubType,
                                   string title, OpenedMode openedMode, DateTime startTime)
        {
            // All values are fixed at construction; the private setters leave no way to change
            // them afterwards.
            ID = id;
            ConnectionID = connectionId;
            ConnectionType = connectionType;
            Title = title;
            // The start time is stored as given, with no conversion between local and UTC time.
            StartTime = startTime;
            ConnectionSubType = connectionSubType;
            OpenedMode = openedMode;
        }

        #endregion //Constructors

        #region Properties (8) 

        /// <summary>
        /// Gets the connection id.
        /// </summary>
        /// <value>
        /// The connection id.
        /// </value>
        public Guid ConnectionID { get; private set; }

        /// <summary>
        /// Gets the type of the connection sub.
        /// </summary>
        /// <value>
        /// The type of the connection sub.
        /// </value>
        public string ConnectionSubType { get; private set; }

        public ConnectionType ConnectionType
        {
            get; private set;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string ID { get; private set; }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public virtual IImage Image
        {
            // The image is looked up from the image service on every read rather than stored, so
            // it follows any change the service makes for this type and subtype.
            get { return Kernel.ImageService.GetDefaultSmallImage(ConnectionType, ConnectionSubType); }
        }

        /// <summary>
        /// Gets the opened mode.
        /// </summary>
        public OpenedMode OpenedMode { get; private set; }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; private set; }
        #endregion //Properties

        #region Methods (2) 

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public abstract void Close();


    /// <summary>
    /// Focuses this instance.
    /// </summary>
    public abstract void Focus();

        #endregion //Methods
    }
}
