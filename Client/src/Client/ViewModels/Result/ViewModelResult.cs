using System;
using AndroidX.RecyclerView.Widget;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace Client.ViewModels.Result
{
    /// <summary>
    /// Encapsulates the result of an asynchronous operation. Either a success with a data
    /// object, or an error with an exception.
    /// </summary>
    public class ViewModelResult
    {
        public object Result { get; private set; }

        /// True if ViewModelResult is a successful response, false if it's an error.
        public bool Success { get; private set; }

        /// Tag to indicate which method is inside the viewModelResult
        public string Tag { get; private set; }

        /// <summary>
        /// Result holds the exception itself, so check Success before casting Result.
        /// </summary>
        public static ViewModelResult FromError(Exception ex, string tag)
        {
            return new ViewModelResult
            {
                Tag = tag,
                Result = ex,
                Success = false
            };
        }

        /// <summary>
        /// data may be null, since LoadDataWithoutResult reports success with no data.
        /// </summary>
        public static ViewModelResult FromSuccess(object data, string tag)
        {
            return new ViewModelResult
            {
                Tag = tag,
                Result = data,
                Success = true
            };
        }
    }
}
