/*
 * Holds the fair offers: item, card and soul lists, a single hero90 entry reusing ItemTO, the gold
 * step values and validSec. Every entry has a long id, the same type as BuyFairTO.id.
 */
using System;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    public class FairDataTO : ModelTO
	{
        public ItemTO[] items;
        public CardTO[] cards;
        public SoulTO[] souls;
		public ItemTO hero90;
		public int cardStepGold;
		public int soulStepGold;
        public int validSec;

        public class ItemTO : ModelTO
        {
            public long id;
            public int type; // ссылка на Gift.Type
            public int clientId;
            public string key;
            public int gold;
            public int chestId;
            public int price;
        }

        public class CardTO : ModelTO
        {
            public long id;
            public int heroId;
            public int skillId;
            /// <summary>
            /// Per-entry step, kept apart from the shared cardStepGold above.
            /// </summary>
            public int step;
        }

        public class SoulTO : ModelTO
        {
            public long id;
            public int heroId;
            public int step;
        }
    }
    }
