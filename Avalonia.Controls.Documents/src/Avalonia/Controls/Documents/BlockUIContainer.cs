/*
 * Holds one control as block content of a document. Setting Child keeps ChildCollection in step by
 * removing the previous control and adding the new one. When text is materialized, the block adds
 * an object replacement character to stand for the control.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A block-level container for inline <see cref="Control"/>
    /// </summary>
    public class BlockUIContainer : Block
    {
        private const string ObjectReplacementCharacter = "\uFFFC";

        /// <summary>
        /// Defines the <see cref="Child"/> property.
        /// </summary>
        public static readonly StyledProperty<Control?> ChildProperty =
            AvaloniaProperty.Register<BlockUIContainer, Control?>(nameof(Child));

        public BlockUIContainer()
        {
        }

        public BlockUIContainer(Control? child)
        {
            // SetCurrentValue also runs OnPropertyChanged, so a child passed here joins
            // ChildCollection the same way as through the setter.
            SetCurrentValue(ChildProperty, child);
        }

        /// <summary>
        /// Gets or sets UI representation of this <see cref="BlockUIContainer"/>.
        /// </summary>
        [Content]
        public Control? Child
        {
            get => GetValue(ChildProperty);
            set => SetValue(ChildProperty, value);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property.Name == nameof(Child))
            {
                // The Contains check skips an old child that is already gone from the collection.
                // Removal runs before the add, so replacing the child never leaves both controls
                // in the collection.
                if (change.OldValue is Control oldChild && ChildCollection.Contains(oldChild))
                {
                    ChildCollection.Remove(oldChild);
                }

                // A null new value only clears the old child; nothing is added.
                if (change.NewValue is Control newChild)
                {
                    ChildCollection.Add(newChild);
                }
            }
        }

        internal override void MaterializeText(TextDocument buffer)
        {
            base.MaterializeText(buffer);
            // The character is inserted after the base call, and nothing is inserted when
            // ContentStart is null.
            ContentStart?.InsertText(ObjectReplacementCharacter);
        }
    }
}
