using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Managers
{
	/// <summary>
	/// Puts avatar and avatar border images on components. Avatars (Avatar, Image) are the
	/// platform's built-in avatars, numbered from 1. Borders come as Border (profile), Medium (battle
	/// HUD) and Frame (gift) images, from the resources at Avatars/&lt;Type&gt;/&lt;id&gt;. Made
	/// sprites are kept for reuse.
	/// </summary>
	public class AvatarsManager : BaseManager<AvatarsManager>
	{
		public enum Type : byte
		{
			Avatar = 0,
			Border = 1,
			Image  = 2,
			Medium = 3,
			Frame  = 4,
		}

		private readonly Dictionary<long, Sprite> sprites = new Dictionary<long, Sprite>();

		public AvatarsManager() : base()
		{
		}

		/// <summary>
		/// Leaves the component as it is when there is no such image.
		/// </summary>
		public static void SetImage(IImageComponent target, Type type, int id)
		{
			var key = ((long)type << 32) | (uint)id;
			Sprite sprite;
			if (instance.sprites.TryGetValue(key, out sprite) == false)
			{
				var texture = LoadTexture(type, id);
				if (texture == null) return;
				sprite = Sprite.Create(texture, new UnityEngine.Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
				instance.sprites.Add(key, sprite);
			}
			target.SetImage(sprite);
		}

		private static Texture2D LoadTexture(Type type, int id)
		{
			if (type == Type.Avatar || type == Type.Image)
			{
				return SocialUtils.GetActive().GetAvatar(id, null);
			}
			return WindowSystemResources.Load<Texture2D>(string.Format("Avatars/{0}/{1}", type, id));
		}
	}
}
