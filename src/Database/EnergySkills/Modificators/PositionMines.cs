/*
 * Scatters mines around the clicked position and ends the skill once none are left. Use drops
 * minesCount Mine objects at random points inside the skill filter's range ellipse. Each tick
 * advances every mine, drops the ones that have exploded, and deactivates the skill element when
 * the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PositionMines : SkillPlaceHolderModificatorInfoBase
    {
        public class Modificator : ModificatorBase
        {
            public readonly PositionMines info;
            /// <summary>
            /// Armed mines; each refers back to this modificator for its settings and owner.
            /// </summary>
            private List<Mine> mines = new List<Mine>();
            public Modificator(PositionMines info)
                : base(info)
            {
                this.info = info;
            }
            public override ModificatorBase Clone()
            {
                if (!(base.Clone() is Modificator clone))
                {
                    return null;
                }
                // Each mine is cloned against the new modificator so it reads the clone's settings
                // and owner.
                clone.mines = mines.Select(x => x.Clone(clone)).ToList();
                return clone;
            }
            protected override bool Use()
            {
                if (!base.Use())
                {
                    return false;
                }
                DropMines();
                return true;
            }
            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                bool anyExploded = false;
                for (int i = 0; i < mines.Count; i++)
                {
                    Mine mine = mines[i];
                    mine.AdvanceTick(deltaTime);
                    anyExploded |= mine.isExploded;
                }
                if (anyExploded)
                {
                    // Removal waits until after the loop so indexes stay valid while the mines are
                    // ticked.
                    mines.RemoveAll(x => true == x.isExploded);
                }
                if (mines.Count == 0)
                {
                    // This also runs on any tick that finds no mines, such as after a missing
                    // range filter or a minesCount of 0.
                    skillElement.Deactivate();
                }
            }
            private void DropMines()
            {
                SkillRangeFilterBase skillRangeFilterBase = element.filter as SkillRangeFilterBase;
                if (!(skillRangeFilterBase == null))
                {
                    Vector2 center = skillElement.mousePosition;
                    float aspectRatio = Battle.current.parameters.world.aspectRatio;
                    for (int i = 0; i < info.minesCount; i++)
                    {
                        DropMine(center, skillRangeFilterBase.inRange, aspectRatio);
                    }
                }
            }
            private void DropMine(Vector2 center, float range, float aspect)
            {
                RandomModule random = Battle.current.random;
                float offsetX = random.GetFloat(-1f, 1f);
                float offsetY = random.GetFloat(-1f, 1f);
                // A random point in the square is folded into the unit circle by mirroring each
                // coordinate: (0.9, 0.8) has squared length 1.45 and becomes (0.1, 0.2). Outside
                // the circle |x|+|y| exceeds 1, so the folded point has |x|+|y| below 1 and lies
                // inside.
                if (offsetX * offsetX + offsetY * offsetY > 1f)
                {
                    offsetX = Mathf.Sign(offsetX) * (1f - Mathf.Abs(offsetX));
                    offsetY = Mathf.Sign(offsetY) * (1f - Mathf.Abs(offsetY));
                }
                offsetX *= range;
                // Scaling by range and range × aspect puts the mine inside the filter's ellipse:
                // range 100 at an aspect ratio of 0.5 turns (0.1, 0.2) into an offset of (10, 10).
                offsetY *= range * aspect;
                Vector2 vector = new Vector2(offsetX, offsetY);
                vector += center;
                Mine mine = new Mine(this, vector);
                // Setup runs right after construction so the routes and the effect exist before
                // the mine's first tick.
                mine.Setup();
                mines.Add(mine);
            }
        }
        /// <summary>
        /// Settings read by each Mine: the timeout after which it explodes on its own, the
        /// detection and explosion ranges, and the target check interval, all timed in deltaTime
        /// units.
        /// </summary>
        public float timeout = 20f;
        public int minesCount = 10;
        public float detectionRange = 30f;
        public float explosionRange = 80f;
        public float chackTargetPeriod = 0.2f;
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
    }
}
