using System;

namespace Daldevel.Roslyn.Attributes
{
	/// <summary>
	/// Empty check has more priority of this value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	class IsEmptyPriorityAttribute : System.Attribute
	{
		/// <summary>
		/// The priority is stored as given and never validated.
		/// </summary>
		public IsEmptyPriorityAttribute(int priority)
		{
			Priority = priority;
		}

		public int Priority { get; }
	}
}
