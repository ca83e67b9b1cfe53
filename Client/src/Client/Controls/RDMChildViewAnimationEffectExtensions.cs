namespace Client.Controls
{
	public static class RDMChildViewAnimationEffectExtensions
	{
		/// <summary>
		/// The effect that undoes this one: a slide to the opposite side. None and Fade are their own reverse.
		/// </summary>
		public static RDMChildViewAnimationEffect Reverse(this RDMChildViewAnimationEffect effect)
		{
			switch (effect)
			{
				case RDMChildViewAnimationEffect.SlideTop:
					return RDMChildViewAnimationEffect.SlideBottom;
				case RDMChildViewAnimationEffect.SlideBottom:
					return RDMChildViewAnimationEffect.SlideTop;
				case RDMChildViewAnimationEffect.SlideLeft:
					return RDMChildViewAnimationEffect.SlideRight;
				case RDMChildViewAnimationEffect.SlideRight:
					return RDMChildViewAnimationEffect.SlideLeft;
				default:
					return effect;
			}
		}
	}
}
