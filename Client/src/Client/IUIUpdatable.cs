namespace Client
{
    /// <summary>
    /// Interface for elements that required their UI elements not to be populated during the connection
    /// </summary>
    public interface IUIUpdatable
    {
        /// <summary>
        /// Refreshes the element's UI fields once populating them is allowed again.
        /// </summary>
        void UpdateUI();
    }
}
