using Foundation;

namespace Client
{
	/// <summary>
	/// The view of InternalPrivateKeyCertificateViewController, which loads it from the nib of the same
	/// name; registered under that name so the nib can create it by class name.
	/// </summary>
	[Register("InternalPrivateKeyCertificateView")]
	public class InternalPrivateKeyCertificateView : BaseView
	{
		public InternalPrivateKeyCertificateView(ObjCRuntime.NativeHandle handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public InternalPrivateKeyCertificateView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
