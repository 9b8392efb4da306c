/*
 * Validates pasted text for numeric text boxes. The paste is applied by hand: the selection is
 * replaced by the clipboard text, the result is checked against an integer or decimal pattern and
 * then parsed, cut to MaxLength, written back, and the caret moved after the pasted part. It also
 * tells which Ctrl shortcuts the numeric behaviours let through.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorviniaPortal.Interactions;

public class InteractionsUtils
{
    /// <summary>
    /// True for Ctrl alone with an editing shortcut (select all, copy, cut, paste, undo), so that
    /// the numeric behaviours let it through and a paste still reaches their pasting handler.
    /// </summary>
    public static bool IsAllowedCtrlPlusKey(ModifierKeys modifiers, Key key)
    {
        return modifiers == ModifierKeys.Control && key is Key.A or Key.C or Key.X or Key.V or Key.Z;
    }

    public static void OnNumericDecimalPasting(TextBox textBox, DataObjectPastingEventArgs e, bool isInteger, bool allowNegative)
    {
        // When the clipboard holds no text, the paste is left to proceed normally.
        if (e.SourceDataObject.GetDataPresent(DataFormats.Text))
        {
            var pastedText = e.SourceDataObject.GetData(DataFormats.Text) as string ?? string.Empty;
            var currentText = textBox.Text;
            var selectionStart = textBox.SelectionStart;
            var selectionLength = textBox.SelectionLength;

            // Builds the would-be text, for example "12" with the caret after "1" and pasted "34"
            // gives "1342".
            var newText = currentText.Remove(selectionStart, selectionLength).Insert(selectionStart, pastedText);

            string pattern;
            if (isInteger)
            {
                pattern = allowNegative ? @"^-?\d+$" : @"^\d+$";
            }
            else
            {
                // The decimal pattern needs at least one digit after an optional point, so ".5"
                // passes and "1." is rejected.
                pattern = allowNegative ? @"^-?\d*\.?\d+$" : @"^\d*\.?\d+$";
            }

            if (!Regex.IsMatch(newText, pattern))
            {
                e.CancelCommand();
                return;
            }

            // A string can match the pattern yet fail to parse, for example twenty nines exceed
            // long; the text is then left unchanged.
            var isValidNumber = isInteger ? long.TryParse(newText, out _) : decimal.TryParse(newText, out _);
            if (isValidNumber)
            {
                var maxLength = textBox.MaxLength;
                if (maxLength > 0 && newText.Length > maxLength)
                {
                    newText = newText.Substring(0, maxLength);
                }

                textBox.Text = newText;
                textBox.SelectionStart = Math.Min(selectionStart + pastedText.Length, newText.Length);
            }

            // Reached after a successful manual update or a failed parse; in both cases the
            // built-in paste is cancelled.
            e.CancelCommand();
        }
    }
}
