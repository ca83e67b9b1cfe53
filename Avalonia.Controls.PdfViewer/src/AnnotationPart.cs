using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The value of one form field widget at a moment, for undoing and redoing form edits: which
/// widget, its field type and name, and its text, checked state and selected options.
/// </summary>
internal sealed class AnnotationPart(int annotationIndex, int fieldType, string fieldName, string value, bool isSelected, IReadOnlyList<int> selectedOptions)
{
    public int AnnotationIndex { get; } = annotationIndex;

    /// <summary>PDFium's field type: 2 check box, 3 radio button, 4 combo box, 5 list box, 6 text field, ...</summary>
    public int FieldType { get; } = fieldType;

    public string FieldName { get; } = fieldName;

    public string Value { get; } = value;

    /// <summary>Whether a check box or radio button is checked.</summary>
    public bool IsSelected { get; } = isSelected;

    public IReadOnlyList<int> SelectedOptions { get; } = selectedOptions;

    public bool ValueEquals(AnnotationPart other) =>
        Value == other.Value && IsSelected == other.IsSelected && SelectedOptions.SequenceEqual(other.SelectedOptions);
}

/// <summary>The field type that the snapshot restore puts back last: radio buttons, PDFium's type 3.</summary>
internal enum SnapshotFieldType
{
    Redaction = 3,
}
