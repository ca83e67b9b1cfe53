/*
 * Mutable value pair carrying an input alongside its result.
 */
namespace Client.ViewModels.Result;

public struct Flow<TData, TResult>
{
    public TData Data { get; set; }
    public TResult Result { get; set; }
}
