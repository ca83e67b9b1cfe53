/*
 * Wraps an EnvironmentVariable in an NSObject so AppKit bindings can read and edit its name and
 * value by key. Each setter writes through to the wrapped object between will-change and
 * did-change notifications, so bound views refresh.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class EnvironmentVariableModel : NSObject
	{
		public EnvironmentVariableModel()
		{
			this.EnvironmentVariable = new EnvironmentVariable();
		}

		/// <summary>
		/// Keeps the given instance itself, so edits through Name and Value land on the caller's
		/// object.
		/// </summary>
		public EnvironmentVariableModel(EnvironmentVariable variable)
		{
			this.EnvironmentVariable = variable;
		}

		public EnvironmentVariableModel(string name, string value)
		{
			this.EnvironmentVariable = new EnvironmentVariable();
			this.Name = name;
			this.Value = value;
		}

		public EnvironmentVariable EnvironmentVariable { get; }

		[Export("name")]
		public string Name
		{
			get
			{
				return this.EnvironmentVariable.Name;
			}
			set
			{
				WillChangeValue("name");
				this.EnvironmentVariable.Name = value;
				DidChangeValue("name");
			}
		}

		[Export("value")]
		public string Value
		{
			get
			{
				return this.EnvironmentVariable.Value;
			}
			set
			{
				WillChangeValue("value");
				this.EnvironmentVariable.Value = value;
				DidChangeValue("value");
			}
		}
	}
}
