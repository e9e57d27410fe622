/*
 * Abstract base for gameplay mods. Subclasses supply their mod type and a per-player test, and
 * keep the owning gameplay control. They may override the empty start, finalize, tick and update
 * hooks. The battle property always reads Battle.current.
 */
using System;

namespace MW2.Gameplay.Modules.Mods
{
    [Serializable]
    public abstract class ModBase : IMod
    {
        public abstract ModType modType { get; }

        public IGameplayControl gameplayControl { get; private set; }

        public Battle battle
        {
            get { return Battle.current; }
        }

        public abstract bool TestPlayer(Player player);

        public ModBase(IGameplayControl gameplayControl, Battle battle)
        {
            this.gameplayControl = gameplayControl;
        }

        public virtual void Start()
        {
        }

        public virtual void Finilize()
        {
        }

        public virtual void AdvanceTick(float deltaTime)
        {
        }

        public virtual void Update(float deltaTime)
        {
        }
    }
}
