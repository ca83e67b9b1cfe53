/*
 * Lists the given hub URLs and exposes the one the user selects. The constructor appends each URL
 * as a row in column 0 of the tree store. SelectedHub reads that column from the tree view's
 * selected row.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Onboarding;

public class SelectDaldevelHubBusinessUrlWindow : BaseModalDialog
{
    private const int MODEL_VALUE_COL = 0;

    [Builder.Object] private readonly TreeStore storeHubBusinessUrls;
    [Builder.Object] private readonly TreeView tvHubBusinessUrls;

    public SelectDaldevelHubBusinessUrlWindow(string[] urls)
        : this(urls, BuilderHelper.CreateBuilder())
    {
    }

    private SelectDaldevelHubBusinessUrlWindow(string[] urls, Builder builder) : base(builder
        .GetRawOwnedObject("SelectDaldevelHubBusinessUrlWindow"))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);
        // If the store is not bound, the null-conditional skips adding rows.
        urls.ForEach(url => storeHubBusinessUrls?.AppendValues(url));
    }

    public string SelectedHub => tvHubBusinessUrls.GetSelectedValue<string>(MODEL_VALUE_COL);
}
