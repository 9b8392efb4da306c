/*
 * Blocks keyboard input on a combo box by marking every PreviewKeyDown as handled, except Escape
 * and Key.System, so keys cannot change the selection or type text. The handler is attached and
 * detached with the behavior's lifetime.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace NorviniaPortal.Interactions;

[TypeConstraint(typeof(ComboBox))]
public class ComboBoxKeyDownBehavior : Microsoft.Xaml.Behaviors.Behavior<ComboBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewKeyDown += OnKeyDown;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.PreviewKeyDown -= OnKeyDown;
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
         // Key.System is what WPF reports for Alt combinations, so Alt shortcuts and Escape still
         // reach the control.
         if (e.Key is not (Key.Escape or Key.System))
         {
              e.Handled = true;
         }
    }
}
