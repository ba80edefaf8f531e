/*
 * Stores one T: Exists, Load, and a Save that returns a success flag.
 */
namespace Telvonex.OptimizerCommon.Persistence
{
    internal interface IObjectStoreService<T>
    {
        bool Exists { get; }

        T Load();
        bool Save(T dataObject);
    }
}
