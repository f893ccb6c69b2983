/*
 * Generic rule that decides whether a target of type T is valid.
 */
namespace Prinetix.Swaperoo
{
    public interface IRuleProvider<T>
    {
        bool IsTargetValid(T target);
    }
}
