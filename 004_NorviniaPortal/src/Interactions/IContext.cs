/*
 * The context that an interaction request carries.
 */
namespace NorviniaPortal.Interactions;

public interface IContext
{
}
