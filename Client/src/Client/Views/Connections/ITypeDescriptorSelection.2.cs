using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Connections
{
    /// <summary>
    /// Represents the selelection panel part of the base frame
    /// Contains the controls and functions
    /// </summary>
    public interface ITypeDescriptorSelection
    {
        /// <summary>
        /// Protocol panel shown when this selection is active.
        /// </summary>
        Widget FrameUserControl { get; set; }
        
        Image Image { get; set; }
        
        /// <summary>
        /// Selected marks the entry chosen in the selection panel.
        /// </summary>
        bool Selected { get; set; }

        /// <summary>
        /// SubMode is kept as a plain int alongside TypeDescriptor.
        /// </summary>
        int SubMode { get; set; }
        
        string Text { get; set; }

        /// <summary>
        /// Gets or sets the best rendering type descriptor.
        /// </summary>
        ITypeDescriptor TypeDescriptor { get; set; }

        /// <summary>
        ///  SetControlStates.
        /// </summary>
        void SetControlStates();

        /// <summary>
        /// Set descriptor for the best supported renderer on this platform
        /// </summary>
        /// <param name="descriptor"></param>
        void SetActiveTypeDescriptor(IConnectionTypeDescriptor descriptor);
    }

    /// <summary>
    /// Dynemic/protocol dedicated panel selection
    /// </summary>
    /// <typeparam name="N">Type of protocol dedicated panel</typeparam>
    public interface ITypeDescriptorSelection<N> : ITypeDescriptorSelection where N : Widget
    {
        /// <summary>
        /// Typed access to the protocol panel; N must be a GTK widget.
        /// </summary>
        public N Frame { get; set; }
    }
}
