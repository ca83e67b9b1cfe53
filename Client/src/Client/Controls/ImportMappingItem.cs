/*
 * Builds one row of an import mapping editor: a horizontal box holding a combo for an import
 * property, a combo for a mapping field and a remove button. Both combos display column 0 of the
 * list stores passed to the constructor, and the two properties read and write each combo's
 * current selection. Clicking remove takes the row out of its parent container and disposes it, so
 * no reference to the row should be used after that.
 */
using Client.Utils;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

namespace Client.Controls
{
    public class ImportMappingItem : Box
    {
        private readonly Button butRemove;
        private readonly ComboBox cbImportProperty;
        private readonly ComboBox cbMappingField;

        /// <summary>
        /// The stores are set as the combo models as given rather than copied, so rows built from
        /// the same stores share their contents.
        /// </summary>
        public ImportMappingItem(ListStore importPropertyStore, ListStore mappingFieldStore) : base(Orientation.Horizontal, 5)
        {
            CellRendererText importPropertyCellRendererText = new CellRendererText();
            CellRendererText mappingFieldCellRendererText = new CellRendererText();

            this.butRemove = new Button(new Image(ImageResources.RibbonDeleteSmall)) { BorderWidth = 0, Relief = ReliefStyle.None, TooltipText = UIResources.gbRemove }; 
            this.cbImportProperty = new ComboBox();
            this.cbMappingField = new ComboBox();

            this.cbImportProperty.PackStart(importPropertyCellRendererText, false);
            this.cbMappingField.PackStart(mappingFieldCellRendererText, false);
            this.cbImportProperty.SetAttributes(importPropertyCellRendererText, "text", 0);
            this.cbMappingField.SetAttributes(mappingFieldCellRendererText, "text", 0);
            this.cbImportProperty.Model = importPropertyStore;
            this.cbMappingField.Model = mappingFieldStore;

            this.cbMappingField.Hexpand = this.cbImportProperty.Hexpand = true;

            this.Add(this.cbImportProperty);
            this.Add(this.cbMappingField);
            this.Add(this.butRemove);

            // Removal goes through Parent cast to Container; a row with no parent is only
            // disposed.
            this.butRemove.Clicked += (sender, args) =>
                {
                    var parent = this.Parent as Container;
                    parent?.Remove(this);
                    this.Dispose();
                };
        }

        public Daldevel.RemoteDesktopManager.ImportProperty ImportProperty
        {
            get => this.cbImportProperty.GetSelectedValue<Daldevel.RemoteDesktopManager.ImportProperty>();
            set => this.cbImportProperty.SelectValue<Daldevel.RemoteDesktopManager.ImportProperty>(value);
        }

        public string MappingField
        {
            get => this.cbMappingField.GetSelectedValue<string>(0);
            set => this.cbMappingField.SelectValue<string>(value, 0);
        }
    }
}
