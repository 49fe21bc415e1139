/*
 * Generic contract to check for, load and save one stored object.
 */
namespace Telvonex.OptimizerCommon.Persistence
{
    interface IObjectStoreService<T>
    {
        bool Exists { get; }

        T Load();

        bool Save(T dataObject);
    }
}
