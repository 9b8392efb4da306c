/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf: the collections behind Interaction.Behaviors,
 * Interaction.Triggers and a trigger's actions. Each item is attached to the collection's element
 * when either of them arrives, and detached when it leaves.
 */
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        private DependencyObject? _associatedObject;

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Attaching to another element just attaches the items again here; the library throws
        /// instead.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            _associatedObject = dependencyObject;
            foreach (var item in this)
            {
                item.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (var item in this)
            {
                item.Detach();
            }
            _associatedObject = null;
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject == null)
            {
                return;
            }
            // Clear raises Reset without OldItems, so cleared items stay attached here; the
            // library detaches them.
            foreach (T item in e.OldItems ?? Array.Empty<T>())
            {
                item.Detach();
            }
            foreach (T item in e.NewItems ?? Array.Empty<T>())
            {
                item.Attach(_associatedObject);
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }
}
