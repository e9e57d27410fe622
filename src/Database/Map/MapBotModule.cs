/*
 * Picks a bot debut for a map. Each Complexity entry pairs an AI complexity, a player color and a
 * mode mask with a debut asset. GetDebutBy chooses at random among the entries that match the
 * request.
 */
using MW2.Database.AI;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using System.Linq;
using UnityEngine.UI.Windows;

namespace MW2.Database.Map
{
	public class MapBotModule : MapModuleBase
	{
		public Complexity[] variants;

		public ResourceAuto triggerInfoResource;

		public TriggerInfo triggerInfo
		{
			get { return this.triggerInfoResource.GetDirectRef<TriggerInfo>(); }
		}

		/// <summary>
		/// Returns null when variants is null or empty, or when no entry matches. Otherwise it
		/// returns the debut of one matching entry, chosen uniformly, since Random.Range with int
		/// arguments never returns its upper bound.
		/// </summary>
		public MapBotModuleDebutInfo GetDebutBy(AIComplexity complexity, RaceInfo.PlayerColor color, ModType modType)
		{
			if (this.variants == null)
			{
				return null;
			}

			if (this.variants.Length == 0)
			{
				return null;
			}

			var variants =
				this.variants.Where(x => x.IsValid(complexity, color, modType) == true).ToArray();
			if (variants.Length == 0)
			{
				return null;
			}

			var variant = variants[UnityEngine.Random.Range(0, variants.Length)];
			return variant.debut;
		}

		[System.Serializable]
		public class Complexity
		{
			public AIComplexity complexity;
			public RaceInfo.PlayerColor color;

			[BitMask(typeof(ModType))]
			public ModType modType = ModType.Conquest;

			public ResourceAuto debutResource;

			public MapBotModuleDebutInfo debut
			{
				get { return this.debutResource.GetDirectRef<MapBotModuleDebutInfo>(); }
			}

			/// <summary>
			/// Complexity and color must be equal. Modes match when the two masks share at least
			/// one flag, so one entry whose mask holds several modes serves a request for any of
			/// them.
			/// </summary>
			public bool IsValid(AIComplexity complexity, RaceInfo.PlayerColor color, ModType modType)
			{
				return this.complexity == complexity && this.color == color && (this.modType & modType) != 0;
			}
		}
	}
}
