/*
 * Declares a projectile target contract whose position can be read now or predicted for a time t
 * ahead, and the module contract with load, battle start, restart, tick, frame, pause and unload
 * hooks plus loading-progress members.
 */
namespace MW2.Gameplay.Modules {

    public interface IBulletCustomTarget {

        bool isAbleForAttack {get;}
        UnityEngine.Vector2 towerShift {get;}
        bool isNeedInPrediction {get;}
        UnityEngine.Vector2 velocity {get;}

        void OnProjectileAttack(UnityEngine.Vector2 position);
        UnityEngine.Vector2 GetPosition();
        UnityEngine.Vector2 GetRangePosition();
        bool IsWillBeAbleInTime(float t);
        /// <summary>
        /// Prediction members take t as a time from now; IsWillBeAbleInTime and
        /// GetPositionForTimeFromNow both answer for that same offset.
        /// </summary>
        UnityEngine.Vector2 GetPositionForTimeFromNow(float t);
        void SetCustomTimeToBullet(float time);
        bool GetCustomTimeToBullet(out float time);

    }

    public interface IModule {

        ModuleBase.ModuleGroup group {get;}

        /// <summary>
        /// OnLoadBegin and OnUnload receive a System.Action instead of returning a result, so an
        /// implementation reports completion by invoking it.
        /// </summary>
        void OnLoadBegin(System.Action callback);
        void OnLoadEnd();
        void OnBattleStarted();
        void OnUnload(System.Action callback);
        void AdvanceTick(float deltaTime);
        void OnPreRestart();
        void OnRestart();
        void Update(float deltaTime);
        void OnPreRender();
        void SetPause(bool paused);

        void LoadingRegisterCallback(System.Action onProgressChanged);
        void LoadingReset();
        /// <summary>
        /// The loading members take an iteration count, mark single iterations complete, and report
        /// progress as a float and a frame count.
        /// </summary>
        void LoadingRegisterIterations(int count);
        void LoadingCompleteIteration();
        float GetLoadingProgress();
        int GetLoadingFrames();

    }

}
