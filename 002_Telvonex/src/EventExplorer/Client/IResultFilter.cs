/*
 * Generic contract: IsMatch reports whether one result passes the filter.
 */
namespace Telvonex.EventExplorer.Client
{
    internal interface IResultFilter<T>
    {
        bool IsMatch(T result);
    }
}
