/*
 * Restricts a text box to whole numbers with an optional leading sign through an attached
 * IsNumericWithMinus property. It works like the plain numeric behavior, except the key filter
 * depends on the caret: at index 0, plus and minus keys are also accepted, and anywhere else only
 * digits and editing keys are. Pasted text goes through InteractionsUtils with integers only and a
 * leading minus allowed.
 */
using Microsoft.Xaml.Behaviors;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorviniaPortal.Interactions;

public class TextBoxNumericalWithMinusBehavior : Behavior<TextBox>
{
    /// <summary>
    /// The registered name IsNumericWithMinus is what XAML uses, matching the Get and Set accessor
    /// names.
    /// </summary>
    public static readonly DependencyProperty IsNumericWithMinusDependencyProperty =
        DependencyProperty.RegisterAttached("IsNumericWithMinus", typeof(bool), typeof(TextBoxNumericalWithMinusBehavior), new UIPropertyMetadata(false, IsNumericWithMinusPropertyChanged));

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static bool GetIsNumericWithMinus(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsNumericWithMinusDependencyProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static void SetIsNumericWithMinus(DependencyObject obj, bool value)
    {
        obj.SetValue(IsNumericWithMinusDependencyProperty, value);
    }

    private static void IsNumericWithMinusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        // Handlers are removed before they may be added, so toggling never attaches them twice.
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
        // Combinations accepted by InteractionsUtils.IsAllowedCtrlPlusKey are allowed before any
        // other check.
        if (InteractionsUtils.IsAllowedCtrlPlusKey(Keyboard.Modifiers, e.Key))
        {
            return;
        }

        if (sender is TextBox txtbox)
        {
            // Only Shift on its own matches; Shift with a top-row digit or the main keyboard's
            // minus key would type a symbol, so it is blocked. That plus key types a plus sign
            // only with Shift.
            if (Keyboard.Modifiers is ModifierKeys.Shift)
            {
                switch (e.Key)
                {
                    case var key when (key >= Key.D0) && (key <= Key.D9):
                    case Key.OemMinus:
                        e.Handled = true;
                        return;
                }
            }
            else if (e.Key is Key.OemPlus)
            {
                e.Handled = true;
                return;
            }

            // The first position allows a sign: with the caret at 0, pressing minus is let
            // through, while with the caret after "12" it is suppressed. Other keys outside the
            // lists are suppressed in both cases.
            e.Handled = txtbox.CaretIndex == 0
                        ? !IsNumericFirstInputKey(e.Key)
                        : !IsNumericInputKey(e.Key);
        }
    }

    private static void OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        if (sender is TextBox txtBox)
        {
            // The paste pattern accepts only a leading minus, so pasted "-5" is taken and "+5" is
            // rejected, even though a typed plus key at the start passes the key filter.
            InteractionsUtils.OnNumericDecimalPasting(txtBox, e, isInteger: true, allowNegative: true);
        }
    }

    /// <summary>
    /// Keys allowed past the first position: editing keys and digits, with no sign keys.
    /// </summary>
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
            case >= Key.D0 and <= Key.D9:
            case >= Key.NumPad0 and <= Key.NumPad9:
                return true;
            default:
                return false;
        }
    }

    private static bool IsNumericFirstInputKey(Key key)
    {
        switch (key)
        {
            case Key.Escape:
            case Key.Back:
            case Key.Tab:
            case Key.Left:
            case Key.Right:
            case Key.Home:
            case Key.End:
            case Key.Delete:
            // Sign keys from both the number pad and the main keyboard are accepted only at the
            // first position.
            case Key.Add:
            case Key.Subtract:
            case Key.OemPlus:
            case Key.OemMinus:
            case Key.System:
            case >= Key.D0 and <= Key.D9:
            case >= Key.NumPad0 and <= Key.NumPad9:
                return true;
            default:
                return false;
        }
    }
}
