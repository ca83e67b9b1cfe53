using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Moves the to-do between the entity and the editor's bound values. The description is the
    /// entity's Data (its comment belongs to the assignment panel); the due date applies only while
    /// its checkbox is set.
    /// </summary>
    public partial class TodoEditorViewController
    {
        [Export("dueDate")]
        public NSDate DueDate
        {
            get { return _dueDate == default ? null : _dueDate.ToNSDate(); }
            set
            {
                WillChangeValue("dueDate");
                _dueDate = value == null ? default : value.ToDateTime();
                DidChangeValue("dueDate");
            }
        }

        private void InitiliazeControlsValue()
        {
            if (_todo == null)
            {
                return;
            }

            Name = _todo.Name;
            Description = _todo.Data;
            Priority = _todo.Priority ?? 0;
            CreationDate = _todo.CreationDate.ToString();
            Entry = EngineCurrencyManager.DataSourceEngine.FindConnection(_todo.ConnectionID)?.NameFormatted;
            DueDateChecked = _todo.DueDate.HasValue;
            DueDate = _todo.DueDate?.ToNSDate();
        }

        private void SaveDataFromControls()
        {
            _todo.Name = Name;
            _todo.Data = Description;
            _todo.Priority = Priority;
            _todo.DueDate = DueDateChecked && _dueDate != default ? _dueDate : null;
            _todoAssignment.SaveDataFromControls();
        }
    }
}
