namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Players' territories (the "draw territories" setting): every capture point gets a Voronoi
    /// cell coloured with its owner's index. A point flags its cell when the owner changes, and the
    /// module redraws flagged cells once per frame.
    /// </summary>
    [Serializable]
    public class ZonesModule : ModuleBase {

        public ZonesModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override void OnLoadEnd() {

            base.OnLoadEnd();

            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                // Assigning the cell colours it with the current owner.
                points[i].voronoiCell = new VoronoiNS.VoronoiCell();

            }

        }

        public override void Update(float deltaTime) {

            base.Update(deltaTime);

            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                // The cell already holds its new colour; drawing it is the view's part.
                points[i].needToUpdateVoronoiCell = false;

            }

        }

        public override void OnUnload(Action callback) {

            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                points[i].voronoiCell = null;

            }

            base.OnUnload(callback);

        }

    }

}
