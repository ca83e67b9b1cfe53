/*
 * Declares an attribute whose constructor accepts a string and discards it.
 */
using System;

namespace SessionLogs
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str) {}
	}
}
