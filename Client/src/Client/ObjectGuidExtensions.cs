using System;

namespace Daldevel.Utils
{
	/// <summary>ToGuid for an untyped value (a list item's Tag): a Guid as is, text parsed as one, anything else Guid.Empty.</summary>
	public static class ObjectGuidExtensions
	{
		public static Guid ToGuid(this object value)
		{
			return value is Guid guid ? guid : value is string text ? text.ToGuid() : Guid.Empty;
		}
	}
}
