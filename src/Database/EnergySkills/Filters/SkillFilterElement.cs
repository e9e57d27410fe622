/*
 * Chooses the targets a skill element would affect and answers whether a position lies within a
 * filter's range. SkillFilterBase supplies empty defaults and the shared player-relation test.
 * SkillRangeFilterBase adds an owner relation filter and an inRange radius, where a negative value
 * turns the range check off. SkillPointsFilterBase tests map points by their use-skills flag, race
 * mask, level bounds, type mask, alliance and excluded skills, and sends GetObjects to GetPoints
 * with either the mouse position or a given position. The concrete point filters pick points
 * within an ellipse, the one nearest point, or one at random. The ellipse's second radius is
 * inRange scaled by the world aspect ratio.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MW2.Gameplay;
using MW2.Database;
using static MW2.Gameplay.Battle;
using MW2.Gameplay.Modules.Gameplay;
using PlayersModule = MW2.Gameplay.Modules.PlayersModule;
using MW2.Database.EnergySkills.Modificators;

namespace MW2.Database.EnergySkills.Filters
{
    [Serializable]
    public abstract class SkillFilterBase : MonoBehaviour, ISkillFilter
    {
        /// <summary>
        /// The default returns null, and the map-click condition treats null the same as no match.
        /// </summary>
        public virtual List<Skills.IModifiable> GetObjects(SkillElement element, float timeShift = 0)
        {
            return null;
        }

        public virtual List<Skills.IModifiable> GetObjects(SkillElement element, Vector2 position, float timeShift = 0)
        {
            return null;
        }

        /// <summary>
        /// An overload that fills lists supplied by the caller. The default leaves both lists
        /// untouched.
        /// </summary>
        public virtual void GetObjects(SkillElement element, Vector2 position, List<Skills.IModifiable> byPosition, List<Skills.IModifiable> allPosible, float timeShift = 0)
        {
        }

        public abstract bool InRange(Vector2 position, Vector2 center);

        public abstract float startRange { get; set; }

        /// <summary>
        /// Allies excludes the owner, while AlliesAndMe includes it. Enemies leaves out the neutral
        /// player, while EnemiesAndNeutral keeps any non-allied player, the neutral one included.
        /// An unlisted filter value matches nothing.
        /// </summary>
        public static bool InAlliance(Player owner, Player other, PlayersModule.PlayersFilter filter)
        {
			switch (filter)
			{
				case PlayersModule.PlayersFilter.All:
					return true;
				case PlayersModule.PlayersFilter.Me:
					return owner == other;
				case PlayersModule.PlayersFilter.Allies:
					return current.players.InAlliance(other, owner) && owner != other;
				case PlayersModule.PlayersFilter.AlliesAndMe:
					return current.players.InAlliance(other, owner);
				case PlayersModule.PlayersFilter.Enemies:
					return !current.players.InAlliance(other, owner) && current.players.neutral != other;
				case PlayersModule.PlayersFilter.EnemiesAndNeutral:
					return !current.players.InAlliance(other, owner);
				case PlayersModule.PlayersFilter.Neutral:
					return current.players.neutral == other;
				default:
					return false;
			}
        }
    }

	[Serializable]
	public class SkillPlayersFilter : SkillFilterBase
	{
		[Header("Players Filter")]
		[Header("Player Type")]
		public PlayersModule.PlayersFilter playerFilter;

		/// <summary>
		/// Player filters have no range. The setter discards any value it is given.
		/// </summary>
		public override float startRange { get { return 0; } set { } }

		/// <summary>
		/// Returns every player whose relation to the owner passes CompareMyRelations for
		/// playerFilter. It returns null when the element has no owner.
		/// </summary>
		public override List<Skills.IModifiable> GetObjects(SkillElement element, float timeShift = 0)
		{
			Player owner = element.owner;
			if (owner == null)
			{
				return null;
			}

			Player[] players = current.players.players;
			List<Skills.IModifiable> list = players
				.Where(x => current.players.CompareMyRelations(owner, x, playerFilter) == true)
				.Cast<Skills.IModifiable>().ToList();
			return list;
		}

		public override bool InRange(Vector2 position, Vector2 center)
		{
			return true;
		}
	}

	[Serializable]
	public abstract class SkillPointsFilterBase : SkillRangeFilterBase
	{
		[Header("Points Filter")]
		[BitMask(typeof(PointInfo.Type))]
		public PointInfo.Type typeFilter;

		/// <summary>
		/// When set, the nearest qualifying point is chosen instead of every point within range.
		/// </summary>
		[Tooltip("Range not check if this option enabled")]
		public bool oneNearest;

		public abstract List<Skills.IModifiable> GetPoints(SkillElement element, Vector2 position);

		/// <summary>
		/// Defaults to all four races. A levelFrom or levelTo of zero or less turns that bound off,
		/// so levelFrom 2 with levelTo -1 accepts level 2 and above.
		/// </summary>
		[BitMask(typeof(RaceInfo.Race))]
		public RaceInfo.Race raceFilter = RaceInfo.Race.Race1 | RaceInfo.Race.Race2 | RaceInfo.Race.Race3 | RaceInfo.Race.Race4;
		public int levelFrom = -1;
		public int levelTo = -1;

		public override List<Skills.IModifiable> GetObjects(SkillElement element, float timeShift = 0)
		{
			return GetPoints(element, element.mousePosition);
		}

		public override List<Skills.IModifiable> GetObjects(SkillElement element, Vector2 position, float timeShift = 0)
		{
			return GetPoints(element, position);
		}

		/// <summary>
		/// Tests the point's current owner against ownerFilter relative to the given player.
		/// </summary>
		public bool InAlliance(PointInfo point, Player owner)
		{
			return InAlliance(owner, point.GetOwner(), ownerFilter);
		}

		/// <summary>
		/// True if any local player passes TestPoint. With no local players it returns false.
		/// </summary>
		public bool TestPointToLocalPlayers(BuildingInfo buildingInfo, Player pointOwner)
		{
			Player[] localPlayers = current.players.localPlayers;
			for (int i = 0; i < localPlayers.Length; i++)
			{
				if (TestPoint(buildingInfo, pointOwner, localPlayers[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The building form checks race, level bounds, type mask and alliance only. It has no
		/// use-skills flag test and no excluded-skill test.
		/// </summary>
		public bool TestPoint(BuildingInfo buildingInfo, Player pointOwner, Player player)
		{
			if ((pointOwner.race.raceType & raceFilter) == 0)
			{
				return false;
			}
			// Both level bounds are inclusive: with levelFrom 3, level 3 passes and level 2 fails.
			if (levelFrom > 0 && buildingInfo.parameters.level < levelFrom)
			{
				return false;
			}
			if (levelTo > 0 && buildingInfo.parameters.level > levelTo)
			{
				return false;
			}
			return (typeFilter & buildingInfo.parameters.type) != 0 && InAlliance(pointOwner, player, ownerFilter);
		}

		/// <summary>
		/// Passing checkExclude as false skips the excluded-skill test. The test also does nothing
		/// when element is null.
		/// </summary>
		public bool TestPoint(PointInfo point, Player player, SkillElement element = null, bool checkExclude = true)
		{
			if (!point.HasAllowFlag(PointInfo.AllowType.UseSkills))
			{
				return false;
			}
			Player owner = point.GetOwner();
			if ((owner.race.raceType & raceFilter) == 0)
			{
				return false;
			}
			if (levelFrom > 0 && point.baseModule.level < levelFrom)
			{
				return false;
			}
			if (levelTo > 0 && point.baseModule.level > levelTo)
			{
				return false;
			}
			return (typeFilter & point.baseModule.type) != 0 && InAlliance(point, player) && (!checkExclude || !CheckExcludingSkills(point, element));
		}

		/// <summary>
		/// Returns true, meaning the point is blocked, when any modificator on the point comes from
		/// a skill with the same botSkill type, or with a type listed in this skill's
		/// excludeSkillsTypes. Skills whose botSkill is None are never blocked.
		/// </summary>
		public bool CheckExcludingSkills(PointInfo point, SkillElement element)
		{
			if (element == null)
			{
				return false;
			}
			var typeThis = element.skillItem.skillData.botSkill;
			if (typeThis == MW2.Gameplay.Modules.AI.AISkillAssistant.SkillType.None)
			{
				return false;
			}
			var excludeSkillsTypes = element.skillItem.skillData.excludeSkillsTypes;
			var modificators = point.modificators;
			if (modificators == null || modificators.Count == 0)
			{
				return false;
			}
			for (int i = 0; i < modificators.Count; i++)
			{
				var typeAnother = modificators[i].skillElement.skillItem.skillData.botSkill;
				if (typeThis == typeAnother)
				{
					return true;
				}
				for (int j = 0; j < excludeSkillsTypes.Length; j++)
				{
					if (typeAnother == excludeSkillsTypes[j])
					{
						return true;
					}
				}
			}
			return false;
		}

		public IEnumerable<PointInfo> FilterAlliance(IEnumerable<PointInfo> list, Player owner)
		{
			return list.Where(point => InAlliance(point, owner));
		}

		/// <summary>
		/// A negative inRange accepts every position. Otherwise the position must fall inside an
		/// ellipse around center with radii inRange and inRange times the aspect ratio.
		/// </summary>
		public override bool InRange(Vector2 position, Vector2 center)
		{
			const bool inCenter = true;
			if (inRange < 0)
			{
				return true;
			}
			return Math.IsInEllipse(position, center, inRange, inRange * Battle.current.parameters.world.aspectRatio) == inCenter;
		}
	}

	[Serializable]
	public class SkillPointsFilter : SkillPointsFilterBase
	{
		/// <summary>
		/// Rejects a point that already carries a modificator from a skill with the same skill
		/// index, or one whose TestFilter turns this element down. A null element passes.
		/// </summary>
		static bool TestModificators(PointInfo point, SkillElement element)
		{
			if (element == null)
			{
				return true;
			}
			List<ModificatorBase> modificators = point.modificators;
			if (modificators != null)
			{
				for (int i = 0; i < modificators.Count; i++)
				{
					ModificatorBase modificator = modificators[i];
					if (modificator.skillElement.skillItem.index == element.skillItem.index)
					{
						return false;
					}
					if (!modificator.TestFilter(element))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// In oneNearest mode it returns a single-item list, or null when nothing qualifies.
		/// Otherwise it filters all gameplay points and then, when inRange is 0 or more, keeps
		/// those inside the ellipse around position, so this path can return an empty list rather
		/// than null.
		/// </summary>
		public List<Skills.IModifiable> GetPoints(Player owner, Vector2 position, SkillElement element)
		{
			if (oneNearest)
			{
				PointInfo point = current.gameplay.GetNearestPointInfo(position,
					inRange,
					point1 => { TestModificators(point1, element); return TestPoint(point1, owner, element); });

				if (point != null)
				{
					var list = new List<Skills.IModifiable>();
					list.Add(point);
					return list;
				}
				return null;
			}

			var pointsList = current.gameplay.GetFilteredPoints().ToList();

			pointsList = pointsList.Where(p => { TestModificators(p, element); return TestPoint(p, owner, element); }).ToList();
			if (inRange >= 0)
			{
				float rangeX = inRange;
				float rangeY = rangeX * current.parameters.world.aspectRatio;

				pointsList = pointsList.Where(p =>
					Math.IsInEllipse(position, p.baseModule.GetPosition(), rangeX, rangeY)).ToList();
			}
			return pointsList.Cast<Skills.IModifiable>().ToList();
		}

		public override List<Skills.IModifiable> GetPoints(SkillElement element, Vector2 position)
		{
			return GetPoints(element.owner, position, element);
		}
	}

	public class SkillRandomPointsFilter : SkillPointsFilterBase
	{
		public override List<Skills.IModifiable> GetPoints(SkillElement element, Vector2 position)
		{
			// Picks uniformly from every point that passes TestPoint. The position argument and
			// the range are ignored.
			var points = current.gameplay.points.Where(x => TestPoint(x, element.owner, element)).ToList();
			if (points.Count == 0)
			{
				return null;
			}
			int index = current.random.GetInt(0, points.Count);
			var point = points[index];
			var list = new List<Skills.IModifiable>();
			list.Add(point);
			return list;
		}
	}

	/// <summary>
	/// Returns the same shared emptyList on every call, so callers must not add items to it, or
	/// later results would carry them.
	/// </summary>
	public class SkillRangeFilterBase : SkillFilterBase
	{
		public PlayersModule.PlayersFilter ownerFilter;

		[UnityEngine.Tooltip("Set -1 to disable inRange check.")]
		public float inRange = -1;
		readonly List<Skills.IModifiable> emptyList = new List<Skills.IModifiable>();

		/// <summary>
		/// startRange reads and writes inRange directly.
		/// </summary>
		public override float startRange { get { return inRange; } set { inRange = value; } }

		public override List<Skills.IModifiable> GetObjects(SkillElement skillElement, float timeShift = 0)
		{
			return emptyList;
		}

		public override List<Skills.IModifiable> GetObjects(SkillElement skillElement, Vector2 position, float timeShift = 0)
		{
			return emptyList;
		}

		public override bool InRange(Vector2 position, Vector2 center)
		{
			return false;
		}
	}

	/// <summary>
	/// Targets positions rather than objects: GetObjects keeps the base null result, and InRange
	/// accepts no position.
	/// </summary>
	[Serializable]
	public class SkillPositionFilter : SkillFilterBase
	{
		public override List<Skills.IModifiable> GetObjects(SkillElement element, float timeShift = 0)
		{
			return base.GetObjects(element, timeShift);
		}

		public override float startRange { get { return 0; } set { } }

		public override bool InRange(Vector2 position, Vector2 center)
		{
			return false;
		}
	}
}
