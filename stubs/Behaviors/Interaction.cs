/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf: the attached Interaction.Behaviors and
 * Interaction.Triggers collections. Each is created on first read, stored on the element (which
 * gives it the element's DataContext) and attached to it.
 */
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under other names than Behaviors and Triggers, so that XAML reaches the
        // collections through the Get methods, which create them.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => GetCollection<BehaviorCollection, Behavior>(obj, BehaviorsProperty);

        public static TriggerCollection GetTriggers(DependencyObject obj) => GetCollection<TriggerCollection, TriggerBase>(obj, TriggersProperty);

        private static TCollection GetCollection<TCollection, TItem>(DependencyObject obj, DependencyProperty property)
            where TCollection : AttachableCollection<TItem>, new() where TItem : AttachedObject
        {
            if (obj.GetValue(property) is not TCollection collection)
            {
                collection = new TCollection();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }
}
