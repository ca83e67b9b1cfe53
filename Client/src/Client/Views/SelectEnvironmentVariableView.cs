/*
 * Fills the inherited variable picker with environment variables: for Windows it shows names with
 * examples, and for Unix it shows names with values. No session or mode filtering is applied. All
 * rows are added as not supporting titles, and the third tree column is hidden.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views
{
    public class SelectEnvironmentVariableView : SelectVariableView
    {
        public enum EnvironmentVariableType
        {
            Windows,
            Unix
        }

        public SelectEnvironmentVariableView(EnvironmentVariableType environmentVariableType)
        {
            switch (environmentVariableType)
            {
                case EnvironmentVariableType.Windows:
                    foreach (var environmentVariable in VariableManager.EnvironmentVariables)
                    {
                        this.AddVariable(environmentVariable.Name, environmentVariable.Example, false);
                    }
                    break;
                case EnvironmentVariableType.Unix:
                    foreach (var environmentVariable in VariableManager.UnixEnvironmentVariables)
                    {
                        this.AddVariable(environmentVariable.Name, environmentVariable.Value, false);
                    }
                    break;
            }
            
            // The third view column is hidden because every row in this picker is added with
            // supportTitle false.
            this.TvVariables.Columns[2].Visible = false;
        }
    }
}
