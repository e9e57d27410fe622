/*
 * Pins morale at the maximum for the affected players while the skill is active and puts it back
 * afterwards. Use saves each player's morale and forces the max level and Full status.
 * OnDeactivate restores the saved value unless another modificator of this kind still holds that
 * player. Overlapping casts pass on the earliest saved value, so the final restore returns the
 * morale from before the first cast.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Gameplay;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PlayersAllMorale : SkillPlayersModificatorInfoBase
    {
        public class Modificator : PlayersModificatorBase
        {
            /// <summary>
            /// Morale points for each player, taken before this modificator maxed them.
            /// </summary>
            private Dictionary<Player, float> savedMoraleValues = new Dictionary<Player, float>();
            public Modificator(SkillModificatorInfoBase infoBase)
                : base(infoBase)
            {
            }
            public override ModificatorBase Clone()
            {
                if (!(base.Clone() is Modificator clone))
                {
                    return null;
                }
                // Copied so the clone's restore values do not depend on this instance.
                clone.savedMoraleValues = savedMoraleValues.ToDictionary(x => x.Key, x => x.Value);
                return clone;
            }
            protected override bool Use()
            {
                if (!base.Use())
                {
                    return false;
                }
                int count = players.Count;
                for (int i = 0; i < count; i++)
                {
                    Player player = players[i];
                    // If another modificator of this kind on the player already saved a value,
                    // that value is taken over, because the player's current morale is already the
                    // forced maximum.
                    Modificator modificator = player.GetFirstOrDefaultModificator<Modificator>((Modificator x) => x != this);
                    float value = 0f;
                    if (modificator != null && modificator.savedMoraleValues.TryGetValue(player, out value))
                    {
                        savedMoraleValues[player] = value;
                    }
                    else
                    {
                        savedMoraleValues[player] = player.moralePoints;
                    }
                    // Minimum, level and Full flag are all set here. OnDeactivate clears the flag,
                    // and it resets the minimum and points only when it has a saved value.
                    player.minMoraleValue = Battle.current.parameters.morale.maxValue;
                    player.SetMoraleLevel(player.maxMoraleLevel);
                    player.moraleStatus = Player.MoraleStatus.Full;
                }
                return true;
            }
            public override bool OnDeactivate()
            {
                int count = players.Count;
                for (int i = 0; i < count; i++)
                {
                    Player player = players[i];
                    Modificator modificator = player.GetFirstOrDefaultModificator<Modificator>((Modificator x) => x != this);
                    // Another modificator of this kind still covers the player, so the maxed state
                    // is left for that one to undo.
                    if (modificator != null)
                    {
                        continue;
                    }

                    player.moraleStatus &= ~Player.MoraleStatus.Full;
                    float value = 0f;
                    if (savedMoraleValues.TryGetValue(player, out value))
                    {
                        player.minMoraleValue = Battle.current.parameters.morale.minValue;
                        player.SetMoralePoints(value);
                    }
                }

                return base.OnDeactivate();
            }
        }

        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
    }
}
