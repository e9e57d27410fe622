/*
 * Abstract base for joystick input strategies tied to one module and one owning player. Subclasses
 * must handle joystick events and expose a current position. Every other hook (ticks, skill use,
 * point ownership and origin changes, unload, restart) defaults to doing nothing.
 */
using UnityEngine;
using MW2.Database.EnergySkills;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.Gameplay.Modules.Input
{
    public abstract class JoystickInputStrategyBase
    {
        protected readonly Module module;
        protected readonly Player owner;
        
        /// <summary>
        /// Both references are fixed here and shared read-only with subclasses.
        /// </summary>
        protected JoystickInputStrategyBase(Module module, Player owner)
        {
            this.module = module;
            this.owner = owner;
        }
        
        public abstract void HandleJoystickInput(JoystickEventData eventData);

        public virtual void AdvanceTick(float deltaTime) {}
        
        public virtual void Update(float deltaTime) {}
        
        public virtual void OnSkillUsed() {}
        
        public virtual void OnOwnerChanged(PointInfo point, Player oldOwner, Player newOwner) {}
        
        public virtual void RefreshActivePointsZone() {}
        
        public virtual void OnOriginPointsChanged(SceneObjectInfo info) {}
        
        public virtual void OnGameUnloaded() {}
        
        public abstract Vector2 CurrentPosition { get; }
        
        public virtual void SetSkillElement(SkillElement element) {}
        
        public virtual void OnPointSkillDeactivated() {}
        
        public virtual void SetOrigin(PointInfo pointInfo) {}
        
        public virtual void OnRestart() {}
    }
}
