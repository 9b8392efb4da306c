/*
 * Carries an interaction context and, optionally, a callback that receives an IConfirmContext.
 */
namespace NorviniaPortal.Interactions;

public class InteractionRequestEventArgs : EventArgs
{
    public InteractionRequestEventArgs(IContext context, Action<IConfirmContext> callback)
    {
        Context = context;
        Callback = callback;
    }

    /// <summary>
    /// With this constructor, Callback stays null.
    /// </summary>
    public InteractionRequestEventArgs(IContext context)
    {
        Context = context;
    }

    public IContext Context { get; private set; }
    public Action<IConfirmContext>? Callback { get; private set; }
}
