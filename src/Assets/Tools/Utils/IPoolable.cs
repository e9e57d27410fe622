namespace Assets.Tools.Utils {

    /// <summary>
    /// An object that ClassPool resets through Release when it is despawned.
    /// </summary>
    public interface IPoolable {

        void Release();

    }

}
