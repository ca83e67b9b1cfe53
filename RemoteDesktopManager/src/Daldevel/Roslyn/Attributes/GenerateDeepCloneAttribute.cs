using System;

namespace Daldevel.Roslyn.Attributes
{
	/// <summary>
	/// Specifies that a deep clone generator should be implemented for the target type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	class GenerateDeepCloneAttribute : System.Attribute
	{
		/// <summary>
		/// A marker attribute with no arguments that generation keys on.
		/// </summary>
		public GenerateDeepCloneAttribute() { }
	}
}
