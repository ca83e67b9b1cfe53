using System;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives
{
    /// <summary>
    /// A control that shows a document in a text view and lets the user select and edit it; the
    /// text view components (keyboard, mouse, clipboard, context menu, caret) work through it.
    /// </summary>
    public interface IInteractiveTextHost : ITextViewHost
    {
        /// <summary>The main document.</summary>
        FlowDocument Document { get; }

        /// <summary>The text model being edited: the main one, or a band's or footnote's.</summary>
        TextDocument? TextDocument { get; }

        TextSelection? Selection { get; }

        /// <summary>The band or footnote document being edited, or null for the main document.</summary>
        TextDocument? ActiveDocument { get; }

        /// <summary>Moves editing into <paramref name="document"/>, at <paramref name="position"/>.</summary>
        bool ActivateDocument(TextDocument? document, TextPointer? position);

        /// <summary>The element that takes input and focus for the host.</summary>
        InputElement? UIScope { get; }

        bool IsReadOnly { get; }

        event EventHandler? ContentChanged;

        event EventHandler? SelectionChanged;

        T? GetComponent<T>() where T : class, ITextViewComponent;

        void Undo();

        void Redo();
    }
}
