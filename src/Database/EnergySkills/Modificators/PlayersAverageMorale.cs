/*
 * Evens out morale across the affected living players, either by morale points or by star count.
 * Players held at Full morale are left out entirely: they neither count toward the average nor get
 * changed. Each player's morale freeze is lifted just for the write and then put back.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Gameplay;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PlayersAverageMorale : SkillUnitsModificatorInfoBase
    {
        public enum AverageType
        {
            Stars,
            Points
        }
        public class Modificator : PlayersModificatorBase
        {
            public PlayersAverageMorale info { get; private set; }
            public Modificator(PlayersAverageMorale infoBase)
                : base(infoBase)
            {
                info = infoBase;
            }
            protected override bool Use()
            {
                if (!base.Use())
                {
                    return false;
                }
                // For example, with three living players and one at Full, only the other two are
                // averaged. An empty list still counts as a successful use.
                List<Player> list = players.Where(x => !x.dead && (x.moraleStatus & Player.MoraleStatus.Full) == 0).ToList();
                if (list.Count == 0)
                {
                    return true;
                }
                if (info.averageType == AverageType.Points)
                {
                    // Points mode uses the plain mean, e.g. 30, 60 and 90 set everyone to 60.
                    float averagePoints = list.Sum(x => x.GetMoralePoints());
                    averagePoints /= list.Count;
                    for (int i = 0; i < list.Count; i++)
                    {
                        Player player = list[i];
                        bool isMoraleFrozen = player.isMoraleFrozen;
                        // Frozen players still get the average and remain frozen afterwards.
                        player.isMoraleFrozen = false;
                        player.SetMoralePoints(averagePoints);
                        player.isMoraleFrozen = isMoraleFrozen;
                    }
                }
                else if (info.averageType == AverageType.Stars)
                {
                    // Stars mode may give a fractional mean, e.g. 1, 2 and 4 give 7/3. Each player
                    // turns that into points through its own GetMoralePointsFromLevel.
                    float averageStars = list.Sum(x => x.GetMoraleStarsCount());
                    averageStars /= list.Count;
                    for (int j = 0; j < list.Count; j++)
                    {
                        Player player2 = list[j];
                        float moralePointsFromLevel = player2.GetMoralePointsFromLevel(averageStars);
                        bool isMoraleFrozen = player2.isMoraleFrozen;
                        player2.isMoraleFrozen = false;
                        player2.SetMoralePoints(moralePointsFromLevel);
                        player2.isMoraleFrozen = isMoraleFrozen;
                    }
                }
                return true;
            }
            public override ModificatorBase Clone()
            {
                if (!(base.Clone() is Modificator modificator))
                {
                    return null;
                }

                modificator.info = info;
                return modificator;
            }
        }
        public AverageType averageType;
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
    }
}
