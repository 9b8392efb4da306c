/*
 * Lets XAML stop the mouse wheel from changing a closed ComboBox's selection through an attached
 * boolean property. Setting the property runs a callback that attaches or detaches one shared
 * static PreviewMouseWheel handler. That handler swallows wheel events while the drop-down is
 * closed. It then raises a fresh MouseWheel event on the ComboBox's logical parent so the
 * surrounding area still scrolls.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UIComponents.Style.Components
{
    [TypeConstraint(typeof(ComboBox))]
    public class ComboBoxMouseWheelBehavior : Behavior<ComboBox>
    {
        public static readonly DependencyProperty IsMouseWheelDisabledProperty =
            DependencyProperty.RegisterAttached("IsMouseWheelDisabled", typeof(bool), typeof(ComboBoxMouseWheelBehavior), new PropertyMetadata(false, new PropertyChangedCallback(IsMouseWheelDisabledPropertyChanged)));

        [AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static bool GetIsMouseWheelDisabled(DependencyObject obj) => (bool)obj.GetValue(IsMouseWheelDisabledProperty);

        [AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetIsMouseWheelDisabled(DependencyObject obj, bool value) => obj.SetValue(IsMouseWheelDisabledProperty, value);

        private static void IsMouseWheelDisabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not ComboBox comboBox)
                return;

            // Removing first keeps repeated true assignments from attaching the handler twice, and
            // removing a handler that is not attached does nothing.
            comboBox.PreviewMouseWheel -= ComboBoxPreviewMouseWheel;
            if ((bool)e.NewValue)
                comboBox.PreviewMouseWheel += ComboBoxPreviewMouseWheel;
        }

        private static void ComboBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not ComboBox comboBox)
                return;

            if (!comboBox.IsDropDownOpen)
            {
                e.Handled = true;
                // When Parent is null or not a FrameworkElement, the wheel event is swallowed and
                // not passed on.
                if (comboBox.Parent is FrameworkElement parent)
                    parent.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent, Source = sender });
            }
        }
    }
}
