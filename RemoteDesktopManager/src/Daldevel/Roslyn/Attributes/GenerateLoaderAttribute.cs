using System;

namespace Daldevel.Roslyn.Attributes
{
	/// <summary>
	/// Specifies that a static loader method should be implemented.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	sealed class GenerateLoaderAttribute : System.Attribute
	{
		/// <summary>
		/// A marker attribute with no arguments. It is sealed, unlike its siblings.
		/// </summary>
		public GenerateLoaderAttribute() { }
	}
}
