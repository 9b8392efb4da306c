/*
 * Shows a Win32 open or save file dialog from a settings object and writes the chosen file names
 * back into that same object. The concrete settings type picks the dialog type and its specific
 * options, then shared options are applied, the dialog is shown modally, and the results are
 * copied back. Callers read the selected paths from the settings object after the call; the return
 * value only says whether the user confirmed.
 */
using Microsoft.Win32;

namespace NorviniaPortal.Interactions;

public class CommonFileDialogService : ICommonFileDialogService
{
    /// <summary>
    /// Returns false without showing anything when the settings are null or of an unsupported type.
    /// </summary>
    public bool ShowDialog(ICommonFileDialogSettings settings)
    {
        var dialogService = CreateDialogService(settings);
        if (dialogService == null)
        {
            return false;
        }

        var result = dialogService.ShowDialog();
        // File names are copied back whenever the dialog returns a value, including when the user
        // cancels, so callers should check the return value before using them.
        if (result != null)
        {
            SetReturnValues(dialogService, settings);
            return (bool)result;
        }

        return false;
    }

    /// <summary>
    /// Open settings build an OpenFileDialog with its multi-select and read-only options, save
    /// settings build a SaveFileDialog with its create and overwrite prompts; any other type yields
    /// null.
    /// </summary>
    private static FileDialog? CreateDialogService(ICommonFileDialogSettings settings)
    {
        if (settings == null)
        {
            return null;
        }

        FileDialog dialog;
        if (settings is OpenFileDialogSettings openFileDialogSettings)
        {
            dialog = new OpenFileDialog
            {
                Multiselect = openFileDialogSettings.MultiSelect,
                ReadOnlyChecked = openFileDialogSettings.ReadOnlyChecked,
                ShowReadOnly = openFileDialogSettings.ShowReadOnly,
            };
            // Shared options are applied after the type-specific ones, onto the same dialog
            // instance.
            dialog = InitializeFileDialog(dialog, settings);
        }
        else if (settings is SaveFileDialogSettings saveFileDialogSettings)
        {
            dialog = new SaveFileDialog
            {
                CreatePrompt = saveFileDialogSettings.CreatePrompt,
                OverwritePrompt = saveFileDialogSettings.OverwritePrompt,
            };
            dialog = InitializeFileDialog(dialog, settings);
        }
        else
        {
            return null;
        }

        return dialog;
    }

    private static FileDialog InitializeFileDialog(FileDialog dialog, ICommonFileDialogSettings settings)
    {
        dialog.AddExtension   = settings.AddExtention;
        dialog.CheckFileExists = settings.CheckFileExists;
        dialog.CheckPathExists = settings.CheckPathExists;
        // The plural dialog property is fed from the settings property named CustomPlace.
        dialog.CustomPlaces   = settings.CustomPlace;
        dialog.DefaultExt     = settings.DefaultExt;
        dialog.DereferenceLinks = settings.DereferenceLinks;
        dialog.Filter         = settings.Filter;
        // FileDialog.FilterIndex is one-based, which matches the default of 1 in the settings
        // base.
        dialog.FilterIndex    = settings.FilterIndex;
        dialog.InitialDirectory = settings.InitialDirectory;
        dialog.Tag = settings.Tag;
        dialog.Title = settings.Title;
        dialog.ValidateNames = settings.ValidateNames;

        return dialog;
    }

    /// <summary>
    /// Writes results to whichever settings subclass was passed; other types receive nothing.
    /// </summary>
    private static void SetReturnValues(FileDialog dialog, ICommonFileDialogSettings settings)
    {
        if (settings is OpenFileDialogSettings openFileDialogSettings)
        {
            openFileDialogSettings.FileName      = dialog.FileName;
            openFileDialogSettings.FileNames     = dialog.FileNames;
            openFileDialogSettings.SafeFileName  = dialog.SafeFileName;
            openFileDialogSettings.SafeFileNames = dialog.SafeFileNames;
        }
        else if (settings is SaveFileDialogSettings saveFileDialogSettings)
        {
            saveFileDialogSettings.FileName      = dialog.FileName;
            saveFileDialogSettings.FileNames     = dialog.FileNames;
            saveFileDialogSettings.SafeFileName  = dialog.SafeFileName;
            saveFileDialogSettings.SafeFileNames = dialog.SafeFileNames;
        }
    }
}
