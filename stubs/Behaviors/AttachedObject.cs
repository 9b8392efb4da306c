/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf, which NuGet does not serve here. Behaviours, triggers
 * and actions are Freezables attached to one element, so that bindings on them resolve against that
 * element's DataContext.
 */
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public abstract class AttachedObject : Freezable
    {
        protected DependencyObject? AssociatedElement { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedElement = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedElement = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
    }
}
