/*
 * Restricts a text box to non-negative whole numbers through an attached IsNumeric property. When
 * the property is true, a PreviewKeyDown handler suppresses every key outside a small list of
 * digits and editing keys, and a pasting handler sends clipboard text through InteractionsUtils
 * with integers only and no minus sign. Clearing the property removes both handlers.
 */
using Microsoft.Xaml.Behaviors;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorviniaPortal.Interactions;

public class TextBoxNumericalBehavior : Behavior<TextBox>
{
    /// <summary>
    /// Registered as an attached property with default false; its change callback adds or removes
    /// the handlers.
    /// </summary>
    public static readonly DependencyProperty IsNumericDependencyProperty =
        DependencyProperty.RegisterAttached("IsNumeric", typeof(bool), typeof(TextBoxNumericalBehavior), new UIPropertyMetadata(false, IsNumericPropertyChanged));

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static bool GetIsNumeric(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsNumericDependencyProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static void SetIsNumeric(DependencyObject obj, bool value)
    {
        obj.SetValue(IsNumericDependencyProperty, value);
    }

    private static void IsNumericPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        // Handlers are always removed before they may be added again, so repeated true values
        // never stack them.
        if (sender is not TextBox txtBox) return;

        txtBox.PreviewKeyDown -= OnKeyDown;
        DataObject.RemovePastingHandler(txtBox, OnPasting);

        if ((bool)e.NewValue)
        {
            txtBox.PreviewKeyDown += OnKeyDown;
            DataObject.AddPastingHandler(txtBox, OnPasting);
        }
    }

    private static void OnKeyDown(object sender, KeyEventArgs e)
    {
        // Combinations accepted by InteractionsUtils.IsAllowedCtrlPlusKey pass through before any
        // other check.
        if (InteractionsUtils.IsAllowedCtrlPlusKey(Keyboard.Modifiers, e.Key))
        {
            return;
        }

        if (sender is TextBox)
        {
            // Only Shift on its own matches here; Shift with a top-row digit is blocked because it
            // types a symbol rather than the digit.
            if (Keyboard.Modifiers is ModifierKeys.Shift)
            {
                switch (e.Key)
                {
                    case var key when (key >= Key.D0) && (key <= Key.D9):
                        e.Handled = true;

                        return;
                }
            }

            // Anything not in the allowed list, such as letters, minus, the decimal point or
            // Enter, is marked handled and never reaches the text box.
            e.Handled = !IsNumericInputKey(e.Key);
        }
    }

    private static void OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        if (sender is TextBox txtBox)
        {
            // Pastes must form a non-negative integer.
            InteractionsUtils.OnNumericDecimalPasting(txtBox, e, isInteger: true, allowNegative: false);
        }
    }

    private static bool IsNumericInputKey(Key key)
    {
        switch (key)
        {
            case Key.Escape:
            case Key.Back:
            case Key.Tab:
            case Key.Home:
            case Key.End:
            case Key.Left:
            case Key.Right:
            case Key.Delete:
            case Key.System:
            // Top-row digit keys, with the number-pad digits below.
            case >= Key.D0 and <= Key.D9:
            case >= Key.NumPad0 and <= Key.NumPad9:
                return true;
            default:
                return false;
        }
    }
}
