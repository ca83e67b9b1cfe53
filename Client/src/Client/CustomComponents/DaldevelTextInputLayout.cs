/*
 * Text input layout whose reported baseline follows the text inside its edit field, so parents
 * that align by baseline line it up with neighbouring text.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Google.Android.Material.TextField;

namespace Client.CustomComponents {
	public class DaldevelTextInputLayout : TextInputLayout
	{
		public DaldevelTextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public DaldevelTextInputLayout(Context context) : base(context)
		{
		}

		public DaldevelTextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public DaldevelTextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public override int Baseline
		{
			get
			{
				var editor = this.EditText;

				// Adds the layout's and the field's top padding to the field's own baseline; with
				// no field the base value is used.
				if (editor != null)
					return PaddingTop + editor.PaddingTop + editor.Baseline;
				else
					return base.Baseline;
			}
		}
	}
}
