using System;
using System.Linq.Expressions;
using System.Reflection;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Key-value names from member expressions, so change notices name the key bindings observe.
	/// </summary>
	public static class TypeResolver
	{
		/// <summary>
		/// The key of the member in () => member: the selector of its [Export], else its own name.
		/// </summary>
		public static string ParseProperty<T>(Expression<Func<T>> property)
		{
			var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
			var member = ((MemberExpression)body).Member;
			var export = member.GetCustomAttribute<ExportAttribute>();
			return string.IsNullOrEmpty(export?.Selector) ? member.Name : export.Selector;
		}
	}
}
