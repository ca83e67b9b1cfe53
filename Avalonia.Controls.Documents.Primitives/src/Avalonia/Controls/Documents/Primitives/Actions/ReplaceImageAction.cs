/*
 * Replaces the targeted image with one the user picks. The async path checks again, opens the
 * picker, and stores the picked bytes and MIME type.
 */
using System.Threading.Tasks;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed partial class ReplaceImageAction : EditorAction
{
	public override string Id => "Image.Replace";

	public override string DisplayName => "Replace Image";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly)
		{
			return false;
		}
		return TableTargets.GetTargetImage(host) != null;
	}

	public override void Execute(ITextEditorHost host)
	{
	}

	public override async Task ExecuteAsync(ITextEditorHost host)
	{
		// CanExecute runs again, because the async path can be started without it. The host must
		// be a Visual to parent the picker.
		if (!CanExecute(host) || !(host is Visual parent))
		{
			return;
		}
		ImagePicker.PickedImage? picked = await ImagePicker.PickImageAsync(parent, "Replace Image");
		// No value means nothing was picked, and the image stays as it is.
		if (picked.HasValue)
		{
			ImagePicker.PickedImage image = picked.GetValueOrDefault();
			SetImageData(host, image.Data, image.MimeType);
		}
	}
}
