/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf: a behaviour attached to one element of type T, and the
 * attribute that names the element type a behaviour is meant for.
 */
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : AttachedObject
    {
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject => (T)AssociatedElement!;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TypeConstraintAttribute : Attribute
    {
        public TypeConstraintAttribute(Type constraint) => Constraint = constraint;

        public Type Constraint { get; }
    }
}
