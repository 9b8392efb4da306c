/*
 * The context that an interaction request hands back to its callback once confirmed.
 */
namespace NorviniaPortal.Interactions;

public interface IConfirmContext : IContext
{
}
