/*
 * Minimal effect owner that carries only a player. Its owner id is set to −1 at construction, and
 * its duration and creation tick keep their default values.
 */
namespace MW2.Gameplay.Modules.VisualEffects {

    public class VisualEffectOwnerDummy : IVisualEffectOwner {
        public VisualEffectOwnerDummy(Player owner) {
            this.effectOwnerId = -1;
            this.player = owner;
        }

        public float maxDuration { get; private set; }
        public long creationTick { get; private set; }
        public int effectOwnerId { get; set; }
        public Player player { get; private set; }
    }
}
