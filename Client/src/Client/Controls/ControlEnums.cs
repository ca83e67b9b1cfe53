/*
 * Enums for integer width choices and child view animation effects.
 */
namespace Client.Controls
{
	public enum IntegerBase
	{
		Unsigned32bits,
		Unsigned64bits
	}

	public enum RDMChildViewAnimationEffect
	{
		None,
		Fade,
		SlideTop,
		SlideRight,
		SlideBottom,
		SlideLeft
	}
}
