/*
 * Describes a looked-up item. The parameterless constructor marks it not found, while the other
 * constructor sets exactly one of file or directory and counts a non-null target as a link.
 */
namespace Daldevel.Protocols
{
	public readonly struct ItemType
	{
		public readonly bool NotFound;

		public readonly bool IsFile;

		public readonly bool IsDirectory;

		public readonly string? Target;

		public bool IsLink
		{
			get => Target != null;
		}

		public ItemType()
		{
			IsFile = false;
			IsDirectory = false;
			Target = null;
			NotFound = true;
		}

		public ItemType(bool isDirectory, string target = null)
		{
			NotFound = false;
			IsFile = !isDirectory;
			IsDirectory = isDirectory;
			Target = target;
		}

		public override string ToString()
		{
			// Example: a directory link gives "--D L", and new ItemType() gives "N-- -".
			return (NotFound ? "N" : "-") + (IsFile ? "F" : "-") + (IsDirectory ? "D" : "-") + " " + (IsLink ? "L" : "-");
		}
	}
}
