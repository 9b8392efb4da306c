/*
 * The options that every file dialog takes from its settings.
 */
using System.Collections.Generic;

using Microsoft.Win32;

namespace NorviniaPortal.Interactions;

/// <summary>
/// Only getters: nothing can change these options through this interface, and Tag alone is declared
/// nullable.
/// </summary>
public interface ICommonFileDialogSettings
{
    bool AddExtention { get; }
    bool CheckFileExists { get; }
    bool CheckPathExists { get; }
    /// <summary>
    /// FileDialogCustomPlace comes from Microsoft.Win32 and stands for an extra folder in the
    /// dialog's list of places.
    /// </summary>
    IList<FileDialogCustomPlace> CustomPlace { get; }
    string DefaultExt { get; }
    bool DereferenceLinks { get; }
    string Filter { get; }
    int FilterIndex { get; }
    string InitialDirectory { get; }
    object? Tag { get; }
    string Title { get; }
    bool ValidateNames { get; }
}
