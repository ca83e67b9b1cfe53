using System.Linq;

namespace Client.Scaffolds
{
	public partial class OptionModel
	{
		/// <summary>
		/// The custom variables of the options, each wrapped for the preference list; null when none is
		/// stored. Setting replaces the stored variables with the wrapped ones, skipping empty slots.
		/// </summary>
		public OptionVariableModel[] OptionVariableModels
		{
			get => option?.VariablesArray?.Select(v => new OptionVariableModel(v)).ToArray();
			set => option.VariablesArray = value?.Where(m => m != null).Select(m => m.OptionVariable).ToArray();
		}
	}
}
