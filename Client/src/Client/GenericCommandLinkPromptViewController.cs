/*
 * Shows a prompt with an image and caption above one button for each non-empty message. A click on
 * one of those buttons stores the button's tag in Result and closes the dialog host with OK. The
 * host's OK button is retitled as Cancel and its Cancel button hidden, so OnBeforeOKClick closes
 * with Cancel instead. Long button texts are shortened by PathEllipsis, which keeps the leading
 * path segments and the last one around an ellipsis.
 */
using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using System;
using System.Linq;

namespace Client
{
	public class GenericCommandLinkPromptViewController : BaseViewController
	{
		private readonly string[] buttonMessages;
		private readonly string caption;
		private readonly Daldevel.Drawing.Image image;
		public GenericCommandLinkPromptViewController(Daldevel.Drawing.Image image, string caption, string[] messages)
		{
			buttonMessages = messages;
			this.caption = caption;
			this.image = image;
		}
		/// <summary>
		/// Tag of the clicked button, counted over non-empty messages only: for {"A", "", "B"},
		/// clicking B gives 1, not 2.
		/// </summary>
		public int Result{ get; private set; }

		public override void LoadView()
		{
			base.LoadView();

			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblCancel;
				DialogHost.CancelButton.Hidden = true;
			}

			Daldevel.UIGrid.UIGrid grid = new Daldevel.UIGrid.UIGrid(Class.Name);

			Daldevel.UIGrid.UIBox box = grid.CreateBox();

			UIImageCell icon = new UIImageCell(image.ToNSImage(), 48f);
			icon.NativeImage.ImageScaling = NSImageScale.ProportionallyUpOrDown;
			icon.TopPadding = 4f;

			UIMultiLineLabelCell lcCaption = new UIMultiLineLabelCell(caption, 400f, 32f);
			lcCaption.NativeLabel.Alignment = NSTextAlignment.Left;
			lcCaption.TopPadding = 12f;

			UIRow row1 = box.CreateRow(60f, icon, lcCaption);

			int tag = 0;

			// Iterate over the messages, we have to skip any empty messages as we are using row/col
			foreach (var message in buttonMessages)
			{
				if (!string.IsNullOrEmpty(message))
				{
					var buttonText = PathEllipsis(message, 40);

					UIButtonCell bc = new UIButtonCell(buttonText, 420, false);
					// The tag advances only for buttons actually added, which keeps the numbering
					// dense.
					bc.NativeButton.Tag = tag++;
					bc.LeftPadding = 20f;

					bc.NativeButton.Activated += button_Activated;
					box.CreateStandardRow(bc);
				}
			}

			var minSize = grid.GetMinimumSize();

			View.PreferredSize = new CGSize(minSize.Width, minSize.Height);

			grid.EmbedUnder((NSView)View);
		}

		public override bool OnBeforeOKClick()
		{
			// The visible OK button stands for Cancel, so its click closes the dialog with Cancel
			// rather than OK.
			if (DialogHost != null)
				this.DialogHost.Close((System.Windows.Forms.DialogResult)System.Windows.Forms.DialogResult.Cancel);
			return false;
		}
		
		private void button_Activated(object sender, EventArgs e)
		{
			if (DialogHost != null)
			{
				var button = sender as NSButton;
				this.Result = (int)button.Tag;
				this.DialogHost.Close((System.Windows.Forms.DialogResult)System.Windows.Forms.DialogResult.OK);
			}
		}

		/// <summary>
		/// Returns texts shorter than length unchanged and splits longer ones on the separator,
		/// which defaults to a backslash.
		/// </summary>
		private string PathEllipsis(string text, int length, char seperator = '\\')
		{
			if (string.IsNullOrEmpty(text))
				return text;
			if (text.Length < length)
				return text;
			if (!text.Contains(seperator))
				return text.Substring(0, length - 1).Trim() + @"…";

			string[] words = text.Split(seperator, StringSplitOptions.None);
			string lastWord = words.Last().Trim();

			if (lastWord.Length >= length)
				return @"…" + seperator + lastWord.Substring(0, length - 3).Trim() + @"…";

			string fistWord = words.First().Trim(), result = fistWord;
			int index = 1;

			if (lastWord.Length + fistWord.Length > length - 2)
				return fistWord.Substring(0, Math.Max(0, length - 2 - lastWord.Length)) + @"…" + seperator + lastWord;

			// Adds segments while they fit; result trails fistWord by one segment. For
			// "Root\Alpha\Beta\Gamma\Delta\Epsilon\Zeta" (40 chars, length 40) the loop stops when
			// Epsilon is added, returning "Root\Alpha\Beta\Gamma\Delta\…\Zeta".
			while (lastWord.Length + fistWord.Length < length - 3)
			{
				result = fistWord;
				fistWord += seperator + words.Skip(index).First();
				index++;
			}

			return result + seperator + @"…" + seperator + lastWord;
		}
	}
}
