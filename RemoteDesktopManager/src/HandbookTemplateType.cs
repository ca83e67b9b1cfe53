/*
 * Handbook template choices. After Custom = 2 the other members count on, so BuiltIn is 3 and
 * CustomStyle is 9.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	[ProductFeatureTarget]
	public enum HandbookTemplateType
	{
		Tutorial = 0,
		Empty = 1,
		Custom = 2,
		BuiltIn,
		CustomTemplate,
		Template,
		Default,
		WithNone,
		WithLastUsed,
		CustomStyle,
	}
}
