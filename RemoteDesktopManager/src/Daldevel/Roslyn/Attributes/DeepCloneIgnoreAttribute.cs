using System;

namespace Daldevel.Roslyn.Attributes
{
	/// <summary>
	/// Indicates that the member should be excluded from the deep clone generation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	class DeepCloneIgnoreAttribute : System.Attribute
	{
		/// <summary>
		/// The attribute takes no arguments, so its presence alone acts as the marker.
		/// </summary>
		public DeepCloneIgnoreAttribute() { }
	}
}
