/*
 * Offers an attached IsMouseWheelDisabled property for combo boxes. When set true, the mouse wheel
 * over a closed combo box no longer changes the selection; the event is marked handled and a new
 * MouseWheel event is raised on the combo box's parent, so an enclosing scroll area can still
 * scroll. When the drop-down is open, the wheel scrolls the list as usual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace NorviniaPortal.Interactions;

[TypeConstraint(typeof(ComboBox))]
public class ComboBoxMouseWheelBehavior : Microsoft.Xaml.Behaviors.Behavior<ComboBox>
{
    /// <summary>
    /// Registered as an attached property with default false; the change callback subscribes or
    /// unsubscribes the wheel handler.
    /// </summary>
    public static readonly DependencyProperty IsMouseWheelDisabledDependencyProperty =
        DependencyProperty.RegisterAttached(
            "IsMouseWheelDisabled",
            typeof(bool),
            typeof(ComboBoxMouseWheelBehavior),
            new PropertyMetadata(false, IsMouseWheelDisabledPropertyChanged));

    [AttachedPropertyBrowsableForType(typeof(ComboBox))]
    public static bool GetIsMouseWheelDisabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsMouseWheelDisabledDependencyProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(ComboBox))]
    public static void SetIsMouseWheelDisabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsMouseWheelDisabledDependencyProperty, value);
    }

    private static void IsMouseWheelDisabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var comboBox = sender as ComboBox;
        // Set on anything other than a ComboBox, the property is stored but has no effect.
        if (comboBox == null)
        {
            return;
        }

        // Always unsubscribing first means setting true repeatedly leaves exactly one handler, and
        // setting false leaves none.
        comboBox.PreviewMouseWheel -= ComboBoxPreviewMouseWheel;

        if ((bool)e.NewValue)
        {
            comboBox.PreviewMouseWheel += ComboBoxPreviewMouseWheel;
        }
    }

    private static void ComboBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var comboBox = sender as ComboBox;
        if (comboBox == null)
        {
            return;
        }

        // Only a closed drop-down is redirected; an open one keeps the default wheel behavior of
        // scrolling its items.
        if (!comboBox.IsDropDownOpen)
        {
            e.Handled = true;
            // Uses the logical parent of the combo box as the target that receives the redirected
            // wheel event; without one, as in a template, the wheel event is swallowed.
            var parent = comboBox.Parent as UIElement;
            // A fresh argument object is needed because the original is already marked handled;
            // copying device, timestamp and delta keeps the scroll amount the same.
            var mouseWheelEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender,
            };
            parent?.RaiseEvent(mouseWheelEvent);
        }
    }
}
