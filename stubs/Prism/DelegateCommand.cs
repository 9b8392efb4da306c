/*
 * Stand-in for Prism's DelegateCommand and DelegateCommand<T>: ICommand over an execute and a
 * can-execute delegate. ObservesProperty raises CanExecuteChanged whenever the observed property of
 * the object in the expression changes. It touches no WPF type, so the tests can load it.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public abstract bool CanExecute(object? parameter);

        public abstract void Execute(object? parameter);

        protected void ObservesPropertyCore<T>(Expression<Func<T>> propertyExpression)
        {
            // () => CanChange is a member access on the view model that the closure holds.
            var member = (MemberExpression)propertyExpression.Body;
            var owner = (INotifyPropertyChanged)Expression.Lambda(member.Expression!).Compile().DynamicInvoke()!;
            owner.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == member.Member.Name)
                {
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyCore(propertyExpression);
            return this;
        }

        public override bool CanExecute(object? parameter) => _canExecuteMethod();

        public override void Execute(object? parameter) => _executeMethod();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public DelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            ObservesPropertyCore(propertyExpression);
            return this;
        }

        public override bool CanExecute(object? parameter) => _canExecuteMethod((T)parameter!);

        public override void Execute(object? parameter) => _executeMethod((T)parameter!);
    }
}
