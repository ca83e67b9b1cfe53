/// <summary>
/// Represents the outcome of a single backend player task, with any produced failure message
/// for diagnostics.
/// </summary>
/// <param name="IsSuccess">Indicates whether the task succeeded.
/// </param>
/// <param name="Message">Contains a descriptive message from the failure.</param>
internal sealed record BackendTaskStatus(bool IsSuccess = true, string? Message = null);
