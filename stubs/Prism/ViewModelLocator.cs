/*
 * Stand-in for Prism's ViewModelLocator: AutoWireViewModel="True" on a view sets its DataContext
 * to <ViewModels namespace>.<ViewName>ViewModel from the view's assembly, resolved from the
 * application's container.
 */
using System.Windows;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, AutoWireViewModelChanged));

        internal static Func<Type, object>? ViewModelFactory { get; set; }

        public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || d is not FrameworkElement view)
            {
                return;
            }
            var viewType = view.GetType();
            // This always appends ViewModel and throws when the type is missing; Prism appends
            // only Model after a name ending in View, and skips wiring when no type matches.
            var viewModelName = $"{viewType.Namespace!.Replace(".Views", ".ViewModels")}.{viewType.Name}ViewModel";
            view.DataContext = ViewModelFactory!(viewType.Assembly.GetType(viewModelName, true)!);
        }
    }
}
