namespace Client
{
	/// <summary>
	/// What the models share: the separator of a group path ("Team\Servers"), as the entries'
	/// folders are written and split.
	/// </summary>
	public class BaseModel
	{
		public const char GroupSeparator = '\\';
	}
}
