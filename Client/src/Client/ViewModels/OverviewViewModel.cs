/*
 * Produces an HTML overview of one connection and holds the connection's control states, each in
 * lazily created LiveData that wraps values in JavaObjectWrapper. ExportHTML builds the page on a
 * background task and posts an (html, isSealed) pair. Readers get it through the LiveData or
 * through GetHtmlOverviewValue.
 */
using AndroidX.Lifecycle;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using System.Linq;
using System.Threading.Tasks;

namespace Client.ViewModels;

public class OverviewViewModel : ViewModel
{
    private MutableLiveData htmlOverview;
    private MutableLiveData controlStates;

    public MutableLiveData GetHtmlOverviewLiveData()
    {
        htmlOverview ??= new MutableLiveData();

        return htmlOverview;
    }

    /// <summary>
    /// Yields (null, false) when there is no LiveData or no value yet, and (empty string, false)
    /// when the stored value is some other type.
    /// </summary>
    public (string, bool) GetHtmlOverviewValue()
    {
        if (htmlOverview?.Value is null)
            return (null, false);

        if (htmlOverview.Value is JavaObjectWrapper<(string, bool)> htmlAndSealedCheckWrapper)
            return htmlAndSealedCheckWrapper.obj;
        
        return (string.Empty, false);
    }

    public MutableLiveData GetControlStatesLiveData()
    {
        controlStates ??= new MutableLiveData();

        return controlStates;
    }

    public void ClearHtmlOverviewValue()
    {
        htmlOverview = null;
    }

    public void ExportHTML(Connection connection, Color color)
    {   
        // The LiveData is captured before the task starts, so a ClearHtmlOverviewValue during the
        // export still delivers to the instance that observers were attached to.
        MutableLiveData target = htmlOverview ??= new MutableLiveData();
        
        Task.Run(() =>
        {
            bool isSealedBox = false;
            HtmlExportParameters parameters = new HtmlExportParameters { Mode = HtmlExportMode.big, ShowState = true };

            string html;
            if (connection.SealState == SealState.Sealed)
            {
                isSealedBox = true;
                html = HtmlExportManager.Sealed(connection, parameters);
            }
            else
                html = HtmlExportManager.Export(new Connection[]{ connection }.ToList(), connection.GetNameExpanded(), parameters);

            // Variables are replaced unless all three conditions hold: a data entry, with at least
            // one database-connection type, whose secure note type is MultipleFields. A data entry
            // without the database type, for example, is still replaced.
            if(connection.ConnectionType != ConnectionType.DataEntry || 
                connection.DataEntry.ConnectionTypes.All(info => info.DataEntryConnectionType != DataEntryConnectionType.DatabaseConnection) ||
                connection.DataEntry.SecureNoteType != SecureNoteType.MultipleFields)
                html = VariableManager.ReplaceVariables(html, false, true, connection);

            html += @"
<style>
body {
    background-color: " + ImagePaletteManager.ToHexColor(color, true) + @";
}
</style>";
            
            JavaObjectWrapper<(string, bool)> designImmutable = new JavaObjectWrapper<(string, bool)>
            {
                obj = (html, isSealedBox)
            };

            // PostValue is used because this runs off the main thread.
            target.PostValue(designImmutable);
        });
    }

    public void UpdateConnectionControlState(ConnectionControlStates states)
    {
        controlStates ??= new MutableLiveData();
        JavaObjectWrapper<ConnectionControlStates> immutable = new JavaObjectWrapper<ConnectionControlStates>
        {
            obj = states
        };
        // SetValue requires the main thread, so callers must be on it.
        controlStates.SetValue(immutable);
    }

    public ConnectionControlStates GetConnectionControlStates()
    {
        if (controlStates?.Value is JavaObjectWrapper<ConnectionControlStates> wrapper)
            return wrapper.obj;

        return null;
    }
}
