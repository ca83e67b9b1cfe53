using System;

namespace Daldevel.Roslyn.Attributes
{
	/// <summary>
	/// Specifies that a PowerShell conversion function should be implemented.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	class GeneratePSConnectionAttribute : System.Attribute
	{
		/// <summary>
		/// A marker attribute with no arguments for the PowerShell conversion.
		/// </summary>
		public GeneratePSConnectionAttribute() { }
	}
}
