namespace MW2.Gameplay.Modules.Environment {

    using MW2.Extensions;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Base of the map's bosses (the toad, the fly bomb). A boss keeps its whole state in a
    /// BossValueBase, which the environment module puts into the battle state.
    /// </summary>
    public abstract class BossBase {

        /// <summary>
        /// State of one boss. Each boss adds its own fields and copies them in CopyFrom.
        /// </summary>
        public abstract class BossValueBase : ValuesBase {

            public abstract BossValueBase CreateInstance();

            public virtual void CopyFrom(BossValueBase value) {
            }

            public BossValueBase Clone() {

                var clone = this.CreateInstance();
                clone.CopyFrom(this);
                return clone;

            }

        }

        public readonly Module module;
        protected readonly GameplayComponent root;

        public BossValueBase values;

        protected BossBase(Module module, GameplayComponent root) {

            this.module = module;
            this.root = root;

        }

        public virtual void AdvanceTick(float deltaTime) {
        }

        /// <summary>
        /// Called once the battle's scenery exists, so the boss can show itself.
        /// </summary>
        public virtual void InitVisualizer() {
        }

        public virtual void OnUnload() {
        }

    }

}
