using Daldevel.RemoteDesktopManager.Business.Options;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value-coding wrapper that exposes a custom variable of the options to Cocoa bindings and
	/// observers under the keys Name and Value.
	/// </summary>
	public class OptionVariableModel : NSObject
	{
		public OptionVariableModel(ObjCRuntime.NativeHandle handle) : base(handle)
		{
			OptionVariable = new OptionVariable();
		}

		public OptionVariableModel(OptionVariable optionVariable)
		{
			OptionVariable = optionVariable;
		}

		/// <summary>
		/// The wrapped variable, which the setters write through.
		/// </summary>
		public OptionVariable OptionVariable { get; }

		[Export("Name")]
		public string Name
		{
			get => OptionVariable.Name;
			set
			{
				WillChangeValue("Name");
				OptionVariable.Name = value;
				DidChangeValue("Name");
			}
		}

		[Export("Value")]
		public string Value
		{
			get => OptionVariable.Value;
			set
			{
				WillChangeValue("Value");
				OptionVariable.Value = value;
				DidChangeValue("Value");
			}
		}
	}
}
