/*
 * Document controller that reports a maximum of zero recent documents, so AppKit keeps no Open
 * Recent entries for opened files.
 */
using System;

using AppKit;
using Foundation;

namespace Client
{
	[Register("DocumentController")]
	public class DocumentController : NSDocumentController
	{
		#region Constructors
		
		public DocumentController() : base()
		{
		}
		#endregion

		#region Properties
		public override nint MaximumRecentDocumentCount
		{
			get
			{
				return 0;
			}
		}
		#endregion Properties

	}
}
