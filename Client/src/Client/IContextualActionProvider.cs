/*
 * Exposes a set of menu items and a method that updates control states.
 */
using System.Collections.Generic;

namespace Client
{
    public interface IContextualActionProvider
    {
        IEnumerable<IToolStripMenuItem> ContextualActions { get; }

        void SetControlStates();
    }
}
