/*
 * Wraps a native transfer-rate object made with a sample count. Add and Reset forward to native
 * code and return its int unchanged.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk transferrate_t
    /// </summary>
    public class NowTransferRate : NowObject
    {
        public NowTransferRate(int count) : base(NativeNow.NowTransferRate_New(count))
        {
        }

        public int Add(int sample)
        {
            return NativeNow.NowTransferRate_Add(this, sample);
        }

        public int Reset()
        {
            return NativeNow.NowTransferRate_Reset(this);
        }

        /// <summary>
        /// The native object is freed before the base class cleans up.
        /// </summary>
        public override void Dispose()
        {
            NativeNow.NowTransferRate_Free(this);
            base.Dispose();
        }
    }
}
