using Foundation;

namespace Client
{
    partial class WaykCustomCellView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
