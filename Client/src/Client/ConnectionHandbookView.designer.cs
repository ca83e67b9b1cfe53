using Foundation;

namespace Client
{
    partial class ConnectionHandbookView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
