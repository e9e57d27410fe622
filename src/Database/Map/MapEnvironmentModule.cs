/*
 * Groups a map's environment configuration into serializable nested blocks: wind, toad, fly bomb,
 * outmap units, skill pairs, auto skills and graveyard. Referenced assets such as the fly bomb
 * visualiser, its explosion skill and each pair's skill data are kept as ResourceAuto fields and
 * resolved when the property is read. Unload extends the base module's Unload so that skill pair
 * data is released as well. Graveyard keeps separate settings for local and network games, and
 * each Mode holds attack percentages per player color.
 */
using MW2.Database.EnergySkills;
using MW2.Gameplay.Scene;
using MW2.Managers;
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Gameplay;

namespace MW2.Database.Map
{
	public class MapEnvironmentModule : MapModuleBase
	{
		public Wind wind;
		public Toad toad;
		public FlyBomb flyBomb;
		public OutmapUnits outmapUnits;
		public SkillPair[] skillPairs;
		public AutoSkills autoSkills;
		public Graveyard graveyard;

		/// <summary>
		/// The base Unload runs first. Then OnUnload is called on the skill data of every skill
		/// pair, in array order.
		/// </summary>
		public override void Unload()
		{
			base.Unload();

			for (var i = 0; i < this.skillPairs.Length; i++)
			{
				this.skillPairs[i].skillData.OnUnload();
			}
		}

		[System.Serializable]
		public class Wind
		{
			public bool isEnabled;

			public AudioManager.State sfxOnActivate;
			public float minIdleDuration = 5;
			public float maxIdleDuration = 10;

			public float minBlowDuration = 5;
			public float maxBlowDuration = 10;

			public float minWindForceCoeffecient = 40f;
			public float maxWindForceCoeffecient = 80f;
		}

		[System.Serializable]
		public class Toad
		{
			public bool isEnabled;

			public float explodeDelay = 0;
			public float attackDuration = 0.3f;
			public float postAttackDuration = 0.2f;
			public float idleSwitchPeriod = 5f;

			public int maxUnits = 30;

			public float explosionDuration = 0.5f;
		}

		[System.Serializable]
		public class FlyBomb
		{
			public bool isEnabled;

			public RallyPoints[] rallyPoints;

			public Single flyVelocity = 300;

			public Single minDropBombPeriod = 1;
			public Single maxDropBombPeriod = 5;
			public Int32 maxBombsByPass = -1;

			public ResourceAuto visualiserResource;
			public FlyBombVisualiser visualiser { get { return this.visualiserResource.GetDirectRef<FlyBombVisualiser>(); } }

			public Single minIdleDuration = 3;
			public Single maxIdleDuration = 7;

			public ResourceAuto explosionSkillResource;
			public SkillData explosionSkill { get { return this.explosionSkillResource.GetDirectRef<SkillData>(); } }
			public Single minDropBombHeight = 170;
			public Single maxDropBombHeight = 230;
			public Single scale = 30;
			public Single gravity = -500;

			public Int32 health = 15;

			public Vector2 amplitude = new Vector2(40f, 80f);

			public Vector2 frequency = new Vector2(0.5f, 0.5f);

			[System.Serializable]
			public class RallyPoints
			{
				public Vector2 start;
				public Vector2 end;
			}
		}

		[System.Serializable]
		public class SkillPair
		{
			public AutoSkills.SkillSpline.SkillType skillType;

			public ResourceAuto skillDataResource;
			public SkillData skillData { get { return this.skillDataResource.GetDirectRef<SkillData>(); } }

		}

		[System.Serializable]
		public class Graveyard
		{
			public Mode localGame = new Mode();
			public Mode networkGame = new Mode();

			[System.Serializable]
			public class Mode
			{
				public Int32 graveyardLimit = 200;
				public Int32 minPoints = 1;
				public Int32 maxPoints = 2;
				public Single awaitDuration = 2f;
				public Single blinkCount = 3f;

				public float redAttackPercent = 100f;
				public float greenAttackPercent = 100f;
				public float blueAttackPercent = 100f;
				public float orangeAttackPercent = 100f;
				public float neutralAttackPercent = 100f;

				/// <summary>
				/// Returns the attack percent for the given color. A color outside the five listed
				/// cases falls back to the neutral value. All five default to 100.
				/// </summary>
				public float GetPercent(RaceInfo.PlayerColor playerColor)
				{
					switch (playerColor)
					{
						case RaceInfo.PlayerColor.Red:
							return this.redAttackPercent;
						case RaceInfo.PlayerColor.Green:
							return this.greenAttackPercent;
						case RaceInfo.PlayerColor.Blue:
							return this.blueAttackPercent;
						case RaceInfo.PlayerColor.Neutral:
							return this.neutralAttackPercent;
						case RaceInfo.PlayerColor.Orange:
							return this.orangeAttackPercent;
					}

					return this.neutralAttackPercent;
				}
			}
		}
	}
}
