/*
 * Describes one gift: CargoTO carries an int type plus one reference field per gift kind, each a
 * GiftBase subclass holding that kind's numbers. The fields are independent and default to null,
 * so a reader checks the one it needs rather than assuming any is set.
 */
using UnityEngine;

namespace MW2.ServerApi.Gifts
{
    /// <summary>
    /// Empty base that only groups the gift payload classes under one type.
    /// </summary>
    public abstract class GiftBase
    {
    }

	public class Chest : GiftBase
	{
		public int id;
    }
    public class Gold : GiftBase
	{
		public int value;
    }
    public class Gems : GiftBase
	{
		public int value;
    }
    public class Card : GiftBase
	{
		public int heroId;
		public int skillId;
		public int count;
    }
    public class Soul : GiftBase
	{
		public int heroId;
		public int count;
    }
    public class Rating : GiftBase
	{
		public int delta;
    }
    public class Avatar : GiftBase
	{
		public int id;
    }
    public class Border : GiftBase
	{
		public int id;
    }
    public class Trophy : GiftBase
	{
		public int icon;
    }

    public class CargoTO : ModelTO
	{
        /// <summary>
        /// Тип подарка
        /// </summary>
		public int type;

        /// <summary>
        /// Локализованный текст номинала
        /// </summary>
		public string text;

        /// <summary>
        /// Ключ для комбинированного текст номинала
        /// </summary>
		public string l10n;

        /// <summary>
        /// Подарки
        /// </summary>
		public Chest chest;
		public Gold gold;
		public Gems gems;
		public Card card;
		public Soul soul;
        public Avatar avatar;
        public Border border;
        public Trophy trophy;
		public Rating rating;
    }
}
