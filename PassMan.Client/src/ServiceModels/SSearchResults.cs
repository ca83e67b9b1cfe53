namespace PassMan.Client.ServiceModels;

/// <summary>
/// The results of a search. Nothing reads its fields, so it holds none.
/// </summary>
public class SSearchResults
{
}
