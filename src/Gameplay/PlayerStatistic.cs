/*
 * Holds one player's battle statistics as a float array indexed by the Key enum's byte value,
 * together with a winner flag, experience and connection info. An instance starts blank, or is
 * built from a history record or from collected statistics. Instances are combined with Merge,
 * which keeps the per-value maximum, or with Add, which keeps running totals and handles a few
 * values separately. Set, Add, Substract and Get read or change a single value by key.
 */
using System;
using System.Linq;
using MW2.Managers.Multiplayer;
using static MW2.Managers.SocialPlatforms.BinData;
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Gameplay
{
	[Serializable]
	public class PlayerStatistic
	{
		/// <summary>
		/// Each value is an index into values, from 0 for None to 33 for MaxAttackLevel, so the
		/// default array has 34 slots.
		/// </summary>
		public enum Key : byte
		{
			None,
			UnitsDeadByAttack,
			UnitsDeadByDefense,
			UnitsDeadByTower,
			UnitsDeadBySkills,
			UnitsKilledByPlayerAttack,
			UnitsKilledByPlayerDefense,
			UnitsKilledByPlayerTower,
			UnitsKilledByPlayerSkills,
			PointsConverted,
			PointsUpgraded,
			PointsConvertedToHouse,
			PointsConvertedToTower,
			PointsConvertedToSmithy,
			PointsConvertedToSpecial1,
			PointsCatched,
			PointsLost,
			AttackCount,
			AttackSuccessCount,
			AttackFailCount,
			DefenseCount,
			DefenseSuccessCount,
			DefenseFailCount,
			SkillSlot1,
			SkillSlot2,
			SkillSlot3,
			SkillSlot4,
			UnitsKilledByBoss,
			KingOfTheHillPoints,
			MaxUnitsOnTheField,
			PointsCount,
			MaxMoraleStars,
			LastPointsCountWhenEnemyPointCatched,
			MaxAttackLevel
		}

		public bool winner;

		public int experience;

		public MultiplayerManager.Matching.Result.PlayerConnectionInfo.PlayerInfo playerInfo = new MultiplayerManager.Matching.Result.PlayerConnectionInfo.PlayerInfo();

		public float[] values;

		public PlayerStatistic()
		{
			values = new float[Enum.GetValues(typeof(Key)).Length];
		}

		/// <summary>
		/// Keeps the record's values array itself rather than a copy, so later changes show up in
		/// both.
		/// </summary>
		public PlayerStatistic(HistoryListTO.HistoryItem.Player player)
		{
			winner = player.win;
			playerInfo = player.playerInfo;
			experience = player.experience;
			values = player.values;
		}

		/// <summary>
		/// winner stays false and playerInfo keeps its fresh default.
		/// </summary>
		public PlayerStatistic(ICollectedStatistics collectedStatistics)
		{
			experience = collectedStatistics.GetExperience();
			values = collectedStatistics.GetValues().ToArray();
		}

		/// <summary>
		/// Keeps the larger value of each pair, including experience; other.values must be at least
		/// as long as values.
		/// </summary>
		public void Merge(PlayerStatistic other)
		{
			experience = Mathf.Max(experience, other.experience);
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = Mathf.Max(values[i], other.values[i]);
			}
		}

		/// <summary>
		/// Sums indices 0 to 28 (None through KingOfTheHillPoints). It keeps the maximum of
		/// MaxUnitsOnTheField, MaxMoraleStars and MaxAttackLevel, and takes other's PointsCount and
		/// LastPointsCountWhenEnemyPointCatched as they are. Example: PointsCount 5 against 3 gives
		/// 3, while MaxMoraleStars 2 against 3 gives 3.
		/// </summary>
		public void Add(PlayerStatistic other)
		{
			experience = Mathf.Max(experience, other.experience);
			for (int i = 0; i < 29; i++)
			{
				values[i] += other.values[i];
			}
			values[29] = Mathf.Max(values[29], other.values[29]);
			values[30] = other.values[30];
			values[31] = Mathf.Max(values[31], other.values[31]);
			values[32] = other.values[32];
			values[33] = Mathf.Max(values[33], other.values[33]);
		}

		public int Count()
		{
			return values.Length;
		}

		/// <summary>
		/// winner and experience keep their values.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = 0f;
			}
			playerInfo = new MultiplayerManager.Matching.Result.PlayerConnectionInfo.PlayerInfo();
		}

		public void Set(Key key, float value = 1f)
		{
			values[(uint)key] = value;
		}

		public void Add(Key key, float value = 1f)
		{
			values[(uint)key] += value;
		}

		public void Substract(Key key, float value = 1f)
		{
			values[(uint)key] -= value;
		}

		public float Get(int keyIndex)
		{
			return values[keyIndex];
		}

		public float Get(Key key)
		{
			return Get(key, values);
		}

		/// <summary>
		/// Reads a key from any raw values array, including one not wrapped in a PlayerStatistic.
		/// </summary>
		public static float Get(Key key, float[] values)
		{
			return values[(uint)key];
		}

		/// <summary>
		/// Copies values element by element into this array, which keeps its own length;
		/// source.values must be at least that long.
		/// </summary>
		public void CopyFrom(PlayerStatistic source)
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = source.values[i];
			}
			playerInfo = source.playerInfo;
			experience = source.experience;
			winner = source.winner;
		}
	}
}
