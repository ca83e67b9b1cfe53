using System;

namespace Daldevel.Roslyn.Attributes
{
	/// <summary>
	/// Specifies that a default value check should be implemented for the type with public setters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	class GenerateIsEmptyAttribute : System.Attribute
	{
		/// <summary>
		/// A marker attribute with no arguments for the generated empty check.
		/// </summary>
		public GenerateIsEmptyAttribute() { }
	}
}
