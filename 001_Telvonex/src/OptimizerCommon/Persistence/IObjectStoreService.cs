/*
 * Loads and saves one object of type T; Save reports success.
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
