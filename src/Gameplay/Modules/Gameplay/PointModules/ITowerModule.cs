/*
 * Contract for a tower module: read-only geometry and firing parameters (tower position, X and Y
 * range, fire speed, bullet gravity, bullet view, explode handler) plus settable targeting state
 * (state, attack position, attacking unit, custom target), with owner and fire position returned
 * by methods.
 */
namespace MW2.Gameplay.Modules.Gameplay.PointModules {

    public interface ITowerModule {

        bool isBlind {get;}
        /// <summary>
        /// These four properties are settable, unlike the rest, so outside code can change what the
        /// tower is aiming at.
        /// </summary>
        TowerModule.State state {get; set;}
        UnityEngine.Vector2 attackPosition {get; set;}
        MW2.Gameplay.Modules.Units.Unit attackingUnit {get; set;}
        IBulletCustomTarget customTarget {get; set;}
        UnityEngine.Vector2 towerPosition {get;}
        float rangeX {get;}
        float rangeY {get;}
        float fireMetersPerSecond {get;}
        PointInfo currentPointInfo {get;}
        MW2.Gameplay.Scene.BulletView bulletViewSource {get;}
        TowersModule.IBulletExplodeHandler explodeHandler {get;}
        float bulletGravity {get;}
        int customId {get;}
        bool isDisabled {get;}

        Player GetOwner();
        UnityEngine.Vector2 GetFirePosition();

    }

}
