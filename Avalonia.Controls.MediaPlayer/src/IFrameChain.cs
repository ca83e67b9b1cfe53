/// <summary>
/// A frame pool seen without its frame and key types.
/// </summary>
internal interface IFrameChain
{
}
