/*
 * Shared options for the open and save dialog settings, and also the slots that receive the chosen
 * file names after the dialog closes. Defaults start in the user's Documents folder with the first
 * filter selected, and path checks, link dereferencing, automatic extension and name validation
 * switched on.
 */
using System.Collections.Generic;

using Microsoft.Win32;

namespace NorviniaPortal.Interactions;

public class CommonFileDialogSettingBase : ICommonFileDialogSettings
{
    public string DefaultExt { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string SafeFileName { get; set; } = string.Empty;
    /// <summary>
    /// Both arrays start with one empty string rather than empty, so a caller that reads them
    /// before a dialog runs sees one blank entry.
    /// </summary>
    public string[] FileNames { get; set; } = new string[] { string.Empty };
    public string[] SafeFileNames { get; set; } = new string[] { string.Empty };
    public string Filter { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string InitialDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    public int FilterIndex { get; set; } = 1;

    /// <summary>
    /// Has no initializer, so it stays null until a caller assigns it.
    /// </summary>
    public IList<FileDialogCustomPlace> CustomPlace { get; set; }

    /// <summary>
    /// Defaults to false, so a nonexistent file name is not rejected unless a caller turns this on.
    /// </summary>
    public bool CheckFileExists { get; set; }
    public bool CheckPathExists { get; set; } = true;
    public bool DereferenceLinks { get; set; } = true;
    public bool AddExtention { get; set; } = true;
    public bool ValidateNames { get; set; } = true;

    public object? Tag { get; set; }
}
