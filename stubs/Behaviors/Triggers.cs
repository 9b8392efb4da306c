/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf: EventTrigger runs its actions whenever the element
 * raises the event named by EventName, and InvokeCommandAction executes its Command with its
 * CommandParameter when the command can execute.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(TriggerActionCollection), typeof(TriggerBase));

        protected TriggerBase()
        {
            // Stored as a property value, so the actions inherit this trigger's context.
            SetValue(ActionsProperty, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected override void OnAttached() => Actions.Attach(AssociatedElement!);

        protected override void OnDetaching() => Actions.Detach();

        /// <summary>
        /// Every action runs; the library skips disabled ones.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                action.Invoke(parameter);
            }
        }
    }

    public abstract class TriggerAction : AttachedObject
    {
        protected internal abstract void Invoke(object parameter);
    }

    public sealed class EventTrigger : TriggerBase
    {
        private Delegate? _handler;
        private EventInfo? _eventInfo;

        /// <summary>
        /// A plain property defaulting to empty, where the library's is a dependency property
        /// defaulting to Loaded, so here it must be set and cannot be bound.
        /// </summary>
        public string EventName { get; set; } = string.Empty;

        protected override void OnAttached()
        {
            base.OnAttached();
            _eventInfo = AssociatedElement!.GetType().GetEvent(EventName)!;
            // Bound through the MethodInfo, which lets OnEvent take any event's arguments as EventArgs.
            _handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType!, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!);
            _eventInfo.AddEventHandler(AssociatedElement, _handler);
        }

        protected override void OnDetaching()
        {
            _eventInfo!.RemoveEventHandler(AssociatedElement, _handler);
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
    }

    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand? Command
        {
            get => (ICommand?)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object? CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The event arguments in parameter are ignored; the library can pass them when
        /// PassEventArgsToCommand is set.
        /// </summary>
        protected internal override void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
