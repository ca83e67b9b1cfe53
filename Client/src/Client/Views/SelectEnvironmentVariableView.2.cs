/*
 * Fills the variable list with Windows or Unix environment variables instead of vault variables;
 * Windows rows take the variable's Example as their description, Unix rows its Value.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views
{
	public class SelectEnvironmentVariableView : SelectVariableView
	{
		public enum EnvironmentVariableType
		{
			Windows,
			Unix
		}

		public SelectEnvironmentVariableView(EnvironmentVariableType environmentVariableType) : base()
		{
			switch (environmentVariableType)
			{
				case EnvironmentVariableType.Windows:
					foreach (var environmentVariable in VariableManager.EnvironmentVariables)
					{
						AddVariable(environmentVariable.Name, environmentVariable.Example, false);
					}

					break;
				case EnvironmentVariableType.Unix:
					foreach (var environmentVariable in VariableManager.UnixEnvironmentVariables)
					{
						AddVariable(environmentVariable.Name, environmentVariable.Value, false);
					}
					break;
			}
			// Column 2 holds the supported flag, and every row here is added with false, so the
			// column is hidden.
			TvVariables.Columns[2].Visible = false;
		}
	}
}
