/*
 * Acts as the central registry of editor actions, each held as a single shared instance. Each
 * action is exposed as a static property, and the static constructor gathers them into an ordered
 * list and an Id lookup table. UI code can either reference a property directly or resolve an
 * action by Id through GetById. Some entries are the same action class built with a different
 * argument, such as alignment, list kind, page-band role or page-number field, so those must have
 * distinct Ids to be told apart by lookup.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public static class EditorActions
{
    /// <summary>
    /// Maps each action Id to its instance. It is filled once by the static constructor and only
    /// read after that.
    /// </summary>
    private static readonly Dictionary<string, IEditorAction> s_actionsById;

    /// <summary>
    /// Static auto-property initializers run in textual order before this constructor body, so
    /// every property below already holds its instance when this array is built.
    /// </summary>
    static EditorActions()
    {
        // The order here becomes the order of All, and it can differ from the order the properties
        // are declared in. For example, InsertFootnote comes before GoToFootnote here.
        IEditorAction[] actions =
        [
            Undo,
            Redo,
            Cut,
            Copy,
            Paste,
            PasteUnformatted,
            SelectAll,
            Bold,
            Italic,
            Underline,
            Strikethrough,
            Superscript,
            Subscript,
            FontFamily,
            FontSize,
            ForegroundColor,
            BackgroundColor,
            TextAlignmentAction,
            AlignLeft,
            AlignCenter,
            AlignRight,
            AlignJustify,
            LineHeight,
            Margin,
            Padding,
            BlockBackground,
            BorderThickness,
            BorderBrush,
            BlockBorder,
            ToggleBulletList,
            ToggleNumberedList,
            BulletMarkerStyle,
            NumberedMarkerStyle,
            InsertTable,
            InsertRowBefore,
            InsertRowAfter,
            DeleteRow,
            InsertColumnBefore,
            InsertColumnAfter,
            DeleteColumn,
            MergeCells,
            SplitCell,
            DeleteTable,
            InsertImage,
            ReplaceImage,
            DeleteImage,
            GoToHeader,
            GoToFooter,
            RemoveHeader,
            RemoveFooter,
            DifferentFirstPage,
            DifferentOddAndEvenPages,
            LinkToPrevious,
            InsertPageNumber,
            InsertPageCount,
            ReturnToBody,
            InsertFootnote,
            GoToFootnote,
            GoToFootnoteReference
        ];

        // The capacity is sized to the array. If two actions share an Id, the Dictionary ends up
        // with fewer entries than the array.
        s_actionsById = new Dictionary<string, IEditorAction>(actions.Length);

        foreach (var action in actions)
        {
            // The indexer overwrites rather than throws, so with duplicate Ids the later action
            // wins the lookup while both still appear in All.
            s_actionsById[action.Id] = action;
        }

        // All is assigned last and exposes the same array in its built order.
        All = actions;
    }

    public static IEditorAction Undo { get; } = new UndoAction();
    public static IEditorAction Redo { get; } = new RedoAction();
    public static IEditorAction Cut { get; } = new CutAction();
    public static IEditorAction Copy { get; } = new CopyAction();
    public static IEditorAction Paste { get; } = new PasteAction();
    public static IEditorAction PasteUnformatted { get; } = new PasteUnformattedAction();
    public static IEditorAction SelectAll { get; } = new SelectAllAction();
    public static IEditorAction Bold { get; } = new BoldAction();
    public static IEditorAction Italic { get; } = new ItalicAction();
    public static IEditorAction Underline { get; } = new UnderlineAction();
    public static IEditorAction Strikethrough { get; } = new StrikethroughAction();
    public static IEditorAction Superscript { get; } = new SuperscriptAction();
    public static IEditorAction Subscript { get; } = new SubscriptAction();
    public static IEditorAction FontFamily { get; } = new FontFamilyAction();
    public static IEditorAction FontSize { get; } = new FontSizeAction();
    public static IEditorAction ForegroundColor { get; } = new ForegroundColorAction();
    public static IEditorAction BackgroundColor { get; } = new BackgroundColorAction();
    public static IEditorAction TextAlignmentAction { get; } = new TextAlignmentAction();
    /// <summary>
    /// One alignment class, made four times with a different TextAlignment each time.
    /// </summary>
    public static IEditorAction AlignLeft { get; } = new TextAlignmentToggleAction(Media.TextAlignment.Left);
    public static IEditorAction AlignCenter { get; } = new TextAlignmentToggleAction(Media.TextAlignment.Center);
    public static IEditorAction AlignRight { get; } = new TextAlignmentToggleAction(Media.TextAlignment.Right);
    public static IEditorAction AlignJustify { get; } = new TextAlignmentToggleAction(Media.TextAlignment.Justify);
    public static IEditorAction LineHeight { get; } = new LineHeightAction();
    public static IEditorAction Margin { get; } = new MarginAction();
    public static IEditorAction Padding { get; } = new PaddingAction();
    public static IEditorAction BlockBackground { get; } = new BlockBackgroundAction();
    public static IEditorAction BorderThickness { get; } = new BorderThicknessAction();
    public static IEditorAction BorderBrush { get; } = new BorderBrushAction();
    public static IEditorAction BlockBorder { get; } = new BlockBorderToggleAction();
    /// <summary>
    /// The same list toggle class makes the bullet list (Disc) and the numbered list (Decimal).
    /// </summary>
    public static IEditorAction ToggleBulletList { get; } = new ListToggleAction(DocumentNodes.TextMarkerStyle.Disc);
    public static IEditorAction ToggleNumberedList { get; } = new ListToggleAction(DocumentNodes.TextMarkerStyle.Decimal);
    /// <summary>
    /// These two are typed as IPropertyAction&lt;TextMarkerStyle&gt;, which gives callers typed
    /// access to the value without casting.
    /// </summary>
    public static IPropertyAction<DocumentNodes.TextMarkerStyle> BulletMarkerStyle { get; } = new BulletMarkerStyleAction();
    public static IPropertyAction<DocumentNodes.TextMarkerStyle> NumberedMarkerStyle { get; } = new NumberedMarkerStyleAction();
    public static IEditorAction InsertTable { get; } = new InsertTableAction();
    /// <summary>
    /// The row and column insert actions come from static members of their classes, not from new
    /// instances here.
    /// </summary>
    public static IEditorAction InsertRowBefore { get; } = InsertTableRowAction.Before;
    public static IEditorAction InsertRowAfter { get; } = InsertTableRowAction.After;
    public static IEditorAction DeleteRow { get; } = new DeleteTableRowAction();
    public static IEditorAction InsertColumnBefore { get; } = InsertTableColumnAction.Before;
    public static IEditorAction InsertColumnAfter { get; } = InsertTableColumnAction.After;
    public static IEditorAction DeleteColumn { get; } = new DeleteTableColumnAction();
    public static IEditorAction MergeCells { get; } = new MergeTableCellsAction();
    public static IEditorAction SplitCell { get; } = new SplitTableCellAction();
    public static IEditorAction DeleteTable { get; } = new DeleteTableAction();
    public static IEditorAction InsertImage { get; } = new InsertImageAction();
    public static IEditorAction ReplaceImage { get; } = new ReplaceImageAction();
    public static IEditorAction DeleteImage { get; } = new DeleteImageAction();

    /// <summary>
    /// The header and footer commands reuse one class per command and pass in the band role.
    /// </summary>
    public static IEditorAction GoToHeader { get; } = new EditPageBandAction(PageBandRole.Header);
    public static IEditorAction GoToFooter { get; } = new EditPageBandAction(PageBandRole.Footer);
    public static IEditorAction RemoveHeader { get; } = new RemovePageBandAction(PageBandRole.Header);
    public static IEditorAction RemoveFooter { get; } = new RemovePageBandAction(PageBandRole.Footer);
    public static IEditorAction DifferentFirstPage { get; } = new DifferentFirstPageAction();
    public static IEditorAction DifferentOddAndEvenPages { get; } = new DifferentOddAndEvenPagesAction();
    public static IEditorAction LinkToPrevious { get; } = new LinkToPreviousAction();
    /// <summary>
    /// InsertPageNumber and InsertPageCount share a class and differ only by the field kind.
    /// </summary>
    public static IEditorAction InsertPageNumber { get; } = new InsertPageNumberAction(PageNumberFieldKind.PageNumber);
    public static IEditorAction InsertPageCount { get; } = new InsertPageNumberAction(PageNumberFieldKind.PageCount);
    public static IEditorAction ReturnToBody { get; } = new ReturnToBodyAction();
    public static IEditorAction GoToFootnote { get; } = new GoToFootnoteAction();
    public static IEditorAction InsertFootnote { get; } = new InsertFootnoteAction();
    public static IEditorAction GoToFootnoteReference { get; } = new GoToFootnoteReferenceAction();

    /// <summary>
    /// Read-only property set once in the static constructor.
    /// </summary>
    public static IEnumerable<IEditorAction> All { get; }

    /// <summary>
    /// Returns null for an unknown Id. Lookup is case-sensitive because the Dictionary uses the
    /// default string comparer.
    /// </summary>
    public static IEditorAction? GetById(string id)
        => s_actionsById.TryGetValue(id, out var action) ? action : null;
}
