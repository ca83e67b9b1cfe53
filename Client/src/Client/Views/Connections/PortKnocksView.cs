/*
 * Edits an ordered list of port knocks, each a protocol and a port, in a tree view with add, edit,
 * delete and move buttons. The order lives in orderList, and the ListStore mirrors it: each row
 * holds the protocol text, the port, the protocol value and the PortKnock object itself. Add and
 * edit share one popover, and OnOk tells them apart by the widget the popover was opened from.
 * Moves reorder orderList and rebuild the store, and the PortKnocks getter turns the final order
 * into sort priorities.
 */
using Gtk;
using System.Collections.ObjectModel;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using DialogResult = System.Windows.Forms.DialogResult;
namespace Client.Views.Connections;

public class PortKnocksView : Grid
{
    /// <summary>
    /// Store column that holds the PortKnock object, used to map a selected row back to its item.
    /// </summary>
    private const int MODEL_VALUE_COLUMN_ID = 3;
    /// <summary>
    /// Authoritative order of the knocks; the store is rebuilt from it after every move.
    /// </summary>
    private readonly ObservableCollection<PortKnock> orderList = new ();
#pragma warning disable 0649, 0169
    [Builder.Object] private readonly TreeView tvPortKnocks;
    [Builder.Object] private readonly ListStore storePortKnocks;
    [Builder.Object] private readonly Button butEdit;
    [Builder.Object] private readonly Button butDelete;
    [Builder.Object] private readonly Button butMoveUp;
    [Builder.Object] private readonly Button butMoveDown;
    [Builder.Object] private readonly Popover popAddEdit;
    [Builder.Object] private readonly ComboBox cbProtocolType;
    [Builder.Object] private readonly SpinButton sbPort;
#pragma warning restore 0649, 0169

    public PortKnocksView() : this(BuilderHelper.CreateBuilder())
    {
    }
    
    private PortKnocksView(Builder builder) : base(builder.GetRawOwnedObject(nameof(PortKnocksView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        BuilderHelper.Translate(popAddEdit);
    }

    /// <summary>
    /// Returns the knocks in list order and writes each one's index into SortPriority, so three
    /// knocks get 0, 1 and 2. Reading this property therefore changes the items themselves.
    /// </summary>
    public List<PortKnock> PortKnocks
    {
        get
        {
            var result = new List<PortKnock>();

            foreach (var pk in orderList)
            {
                pk.SortPriority = orderList.IndexOf(pk);
                result.Add(pk);
            }

            return result;
        }
    }

    /// <summary>
    /// Appends each knock to both the store and orderList in array order, then selects the first
    /// row so the buttons start in a usable state.
    /// </summary>
    public void LoadSettings(PortKnock[] portKnocks)
    {
        foreach (var pk in portKnocks)
        {
            storePortKnocks.AppendValues(new object[] { pk.ProtocolType.ToString(), pk.Port, pk.ProtocolType, pk });
            orderList.Add(pk);
        }

        SelectFirstPortKnock();

        SetControlStates();
    }

    /// <summary>
    /// Clears the store and refills it from orderList, which drops the selection; callers reselect
    /// afterwards.
    /// </summary>
    private void Reload()
    {
        storePortKnocks.Clear();

        foreach (var portKnock in orderList)
        {
            storePortKnocks.AppendValues(new object[] { portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock });
        }
    }

    private void SelectFirstPortKnock()
    {
        if (tvPortKnocks.Model.GetIterFirst(out var iter))
        {
            tvPortKnocks.Selection.SelectIter(iter);
        }
    }

    /// <summary>
    /// Walks the rows and selects and scrolls to the one whose stored object compares == to the
    /// given knock. A null knock, or one with no row, leaves the selection unchanged.
    /// </summary>
    private void SelectPortKnock(PortKnock portKnock)
    {
        if (portKnock == null)
        {
            return;
        }
            
        if (tvPortKnocks.Model.GetIterFirst(out var iter))
        {
            do
            {
                var testPortKnock = (PortKnock)tvPortKnocks.Model.GetValue(iter, MODEL_VALUE_COLUMN_ID);

                if (testPortKnock == portKnock)
                {
                    tvPortKnocks.Selection.SelectIter(iter);
                    tvPortKnocks.ScrollToCell(tvPortKnocks.Model.GetPath(iter), null, true, 0, 0);
                    return;
                }
            } while (tvPortKnocks.Model.IterNext(ref iter));
        }
    }

    /// <summary>
    /// Reads the protocol from column 1 of the active combo row; with no active row it defaults to
    /// Tcp.
    /// </summary>
    private PortKnockProtocolType GetProtocolType()
    {
        if (!cbProtocolType.GetActiveIter(out var activeIter))
        {
            return PortKnockProtocolType.Tcp;
        }

        return (PortKnockProtocolType)cbProtocolType.Model.GetValue(activeIter, 1);
    }
    
    /// <summary>
    /// Returns the knock in the selected row along with its iterator, or null and TreeIter.Zero
    /// when nothing is selected.
    /// </summary>
    private PortKnock GetSelectedPortKnock(out TreeIter selectedIter)
    {
        selectedIter = TreeIter.Zero;
        
        if (tvPortKnocks.Selection.GetSelected(out var model, out selectedIter))
        {
            return (PortKnock)model.GetValue(selectedIter, MODEL_VALUE_COLUMN_ID);
        }

        return null;
    }

    private bool HasSelectedPortKnock()
    {
        return (GetSelectedPortKnock(out _) != null);
    }

    /// <summary>
    /// Refills the protocol combo with Tcp preselected, resets the port to 0, and opens the popover
    /// anchored at the clicked widget. OnOk treats any anchor other than butEdit as an add.
    /// </summary>
    private void OnAdd(object sender, EventArgs args)
    {
        (cbProtocolType.Model as ListStore)?.Clear();
        cbProtocolType.PopulateLocalized<PortKnockProtocolType>(value => value == PortKnockProtocolType.Tcp);
        
        sbPort.Value = 0;
        popAddEdit.RelativeTo = sender as Widget;
        popAddEdit.Show();
    }
    
    /// <summary>
    /// After a yes/no confirmation, deletes the selected knock from both the store and orderList,
    /// then selects the first remaining row.
    /// </summary>
    private void OnRemove(object sender, EventArgs args)
    {
        var portKnock = GetSelectedPortKnock(out var selectedIter);

        if (portKnock == null)
        {
            return;
        }

        if (UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedPortKnock) != DialogResult.Yes)
        {
            return;
        }

        storePortKnocks.Remove(ref selectedIter);
        orderList.Remove(portKnock);

        SelectFirstPortKnock();
        SetControlStates();
    }

    /// <summary>
    /// Prefills the popover with the selected knock's protocol and port; the knock itself changes
    /// only in OnOk.
    /// </summary>
    private void OnEdit(object sender, EventArgs args)
    {
        var portKnock = GetSelectedPortKnock(out var iter);
        
        if (portKnock == null)
        {
            return;
        }

        (cbProtocolType.Model as ListStore)?.Clear();
        cbProtocolType.PopulateLocalized<PortKnockProtocolType>(value => value == portKnock.ProtocolType);

        sbPort.Value = portKnock.Port;
        popAddEdit.RelativeTo = sender as Widget;
        popAddEdit.Show();
    }

    /// <summary>
    /// Moves the selected knock one place earlier, for example from index 2 to 1. SetControlStates
    /// disables this button at index 0, so the UI never asks Move for index -1.
    /// </summary>
    private void OnMoveUp(object sender, EventArgs args)
    {
        var portKnock = GetSelectedPortKnock(out var iter);

        if (portKnock == null)
        {
            return;
        }

        var currentIndex = orderList.IndexOf(portKnock);
        orderList.Move(currentIndex, currentIndex - 1);

        Reload();
        SelectPortKnock(portKnock);
        SetControlStates();
    }
    
    /// <summary>
    /// Moves the selected knock one place later; the button is disabled on the last row.
    /// </summary>
    private void OnMoveDown(object sender, EventArgs args)
    {
        var portKnock = GetSelectedPortKnock(out var iter);

        if (portKnock == null)
        {
            return;
        }

        var currentIndex = orderList.IndexOf(portKnock);
        orderList.Move(currentIndex, currentIndex + 1);

        Reload();
        SelectPortKnock(portKnock);
        SetControlStates();
    }

    private void OnCancel(object sender, EventArgs args)
    {
        popAddEdit.Hide();
    }

    /// <summary>
    /// The edit path updates the selected knock and its row in place. If the selection was lost in
    /// the meantime, it returns and leaves the popover open. The add path creates a new knock and
    /// appends it to the end of both the store and the list.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
        if (popAddEdit.RelativeTo == butEdit)
        {
            var portKnock = GetSelectedPortKnock(out var iter);
        
            if (portKnock == null)
            {
                return;
            }
            
            portKnock.ProtocolType = GetProtocolType();
            portKnock.Port = sbPort.ValueAsInt;

            storePortKnocks.SetValues(iter, new object[] { portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock });

            SelectPortKnock(portKnock);
        }
        else
        {
            var portKnock = new PortKnock
            {
                ProtocolType = GetProtocolType(),
                Port = sbPort.ValueAsInt
            };
            
            storePortKnocks.AppendValues(new object[] { portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock });
            orderList.Add(portKnock);

            SelectPortKnock(portKnock);
        }
        
        popAddEdit.Hide();
        SetControlStates();
    }

    private void OnSelectionChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Move up is enabled only when the knock is not first, and move down only when it is not last.
    /// A single knock at index 0 of 1 disables both, while edit and delete stay enabled.
    /// </summary>
    private void SetControlStates()
    {
        if (HasSelectedPortKnock())
        {
            var portKnock = GetSelectedPortKnock(out var iter);
            
            butMoveUp.Sensitive = orderList.IndexOf(portKnock) > 0;
            butMoveDown.Sensitive = orderList.IndexOf(portKnock) < orderList.Count - 1;
            butEdit.Sensitive = butDelete.Sensitive = true;
        }
        else
        {
            butMoveUp.Sensitive = butMoveDown.Sensitive = butEdit.Sensitive = butDelete.Sensitive = false;
        }
    }
}
