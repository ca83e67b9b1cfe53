/*
 * Binds a key and modifier combination either to an ActionState or to a plain Action, and runs it
 * on request. Execute declines System-mode shortcuts, and Global ones while content has focus, by
 * returning false. Otherwise it runs the action state's command only if that state is both enabled
 * and visible, or else it invokes the plain command.
 */
using System;
using Gdk;
using Client.Managers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Objects
{
    public class Shortcut
    {
        /// <summary>
        /// Only actionState is set here and command stays null, so Execute always takes the
        /// action-state path.
        /// </summary>
        public Shortcut(string name, string text, Key key, ModifierType modifier, ActionState actionState,
            ShortcutMappingMode shortcutMappingMode = ShortcutMappingMode.Global)
        {
            this.text = text;
            this.actionState = actionState;
            Key = key;
            Modifier = modifier;
            Mode = shortcutMappingMode;
            Name = name;
        }

        /// <summary>
        /// An entry given no key (0): it starts unbound and only the user can bind it.
        /// </summary>
        public Shortcut(string name, string text, ActionState StateChangedCondition)
            : this(name, text, 0, ModifierType.None, StateChangedCondition)
        {
        }

        /// <summary>
        /// Here actionState stays null, so Execute invokes command directly, and a null command
        /// would throw there.
        /// </summary>
        public Shortcut(string name, string text, Key key, ModifierType modifier, Action command,
            ShortcutMappingMode shortcutMappingMode = ShortcutMappingMode.Global)
        {
            this.text = text;
            this.command = command;
            Key = key;
            Modifier = modifier;
            Mode = shortcutMappingMode;
            Name = name;
        }

        /// <summary>
        /// The delegate and ActionState references are shared with the source shortcut, not
        /// duplicated.
        /// </summary>
        public Shortcut(Shortcut s)
        {
            Key = s.Key;
            Modifier = s.Modifier;
            Mode = s.Mode;
            command = s.command;
            actionState = s.actionState;
            Name = s.Name;
            text = s.Text;
            text = s.Text;
        }

        public Key Key { get; set; }
        public ModifierType Modifier { get; set; }
        public string Name { get; }

        private ActionState actionState;
        private Action command;
        private string text;

        public string Text => text;

        public ShortcutMappingMode Mode { get; set; }

        public ActionState ActionState => actionState;

        public bool Execute(ConnectionEngine engine, IConnectionSource source)
        {
            switch (Mode)
            {
                case ShortcutMappingMode.System:
                // The when guard applies only to Global mode; a Global shortcut pressed without
                // content focus falls through and runs.
                case ShortcutMappingMode.Global when ShortcutManager.IsContentFocused():
                    return false;
            }

            if (actionState != null)
            {
                var states = new ConnectionControlStates(engine, source);
                if (actionState.Enabled(source, states) && actionState.Visible(source, states))
                {
                    actionState.Command(engine, source);
                }
            }
            else
            {
                command();
            }
            
            // The method returns true even when the action state was disabled or hidden and
            // nothing ran.
            return true;
        }


        /// <summary>
        /// The display label and the accelerator name are both built by ShortcutManager from the
        /// same key and modifier.
        /// </summary>
        public string GetKeysString()
        {
            return ShortcutManager.GetKeysLabel(Key, Modifier);
        }

        public string GetAcceleratorName()
        {
            return ShortcutManager.GetAcceleratorName(Key, Modifier);
        }
    }
}
