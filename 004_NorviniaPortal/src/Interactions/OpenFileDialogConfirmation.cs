/*
 * Holds the options and results of an open-file confirmation. The nullable flags and FilterIndex
 * stay null when not set, Confirmed records whether the user accepted, and the string arrays start
 * empty, unlike the settings base, which starts them with one blank entry.
 */
using System.Collections.Generic;

using Microsoft.Win32;

namespace NorviniaPortal.Interactions;

public class OpenFileDialogConfirmation : IConfirmContext
{
    public string DefaultExt { get; set; } = string.Empty;
    public string SafeFileName { get; set; } = string.Empty;
    public string[] SafeFileNames { get; set; } = Array.Empty<string>();
    public string FileName { get; set; } = string.Empty;
    public string[] FileNames { get; set; } = Array.Empty<string>();
    public string Filter { get; set; } = string.Empty;
    public string InitialDirectory { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public IList<FileDialogCustomPlace> CustomPlaces { get; set; } = new List<FileDialogCustomPlace>();
    public bool? Multiselect { get; set; }
    public bool? ReadOnlyChecked { get; set; }
    public bool? ShowReadOnly { get; set; }
    public bool? AddExtension { get; set; }
    public bool? CheckFileExists { get; set; }
    public bool? CheckPathExists { get; set; }
    public bool? DereferenceLinks { get; set; }
    public int? FilterIndex { get; set; }
    public bool? RestoreDirectory { get; set; }
    public bool? ValidateNames { get; set; }

    public object? Tag { get; set; }

    /// <summary>
    /// Plain flag, false until a caller sets it.
    /// </summary>
    public bool Confirmed { get; set; }
}
