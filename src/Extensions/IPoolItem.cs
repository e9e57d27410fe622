/*
 * Contract for a pooled object with an in-pool flag, index and OnNewPool hook.
 */
namespace MW2.Extensions {

    public interface IPoolItem {

        bool inPool {get; set;}
        int poolIndex {get; set;}

        void OnNewPool();

    }

}
