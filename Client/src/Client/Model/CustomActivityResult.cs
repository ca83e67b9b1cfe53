/*
 * Groups an activity result's request code, Result code and returned Intent into one mutable
 * object; the constructor fills all three and each property can be reassigned later.
 */
using Android.App;
using Android.Content;

namespace Client.Model
{
    public class CustomActivityResult
    {
        private Result resultCode;
        private Intent resultData;
        private int requestCode;

        public CustomActivityResult(int requestCode, Result resultCode, Intent resultData)
        {
            this.RequestCode = requestCode;
            this.ResultCode = resultCode;
            this.ResultData = resultData;
        }

        public Result ResultCode { get => resultCode; set => resultCode = value; }
        public Intent ResultData { get => resultData; set => resultData = value; }
        public int RequestCode { get => requestCode; set => requestCode = value; }
    }
}
