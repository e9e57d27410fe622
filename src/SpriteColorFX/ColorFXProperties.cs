using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace SpriteColorFX
{
	public enum LightMode
	{
		UnLit = 0, //no lightmodel
		BumpLit = 1, //bumpmapped 
	}

	public enum DissolveShaderType
	{
		Normal = 0, //normal dissolve
		BorderColor = 1, //dissolve material outline /w border color
		BorderTexture = 2, //dissolve material outline /w border gradient
	}

	public enum DissolveTextureType
	{
		Burn = 0,
		Explosion = 1,
		Grow = 2,
		Horizontal = 3,
		Organic = 4,
		Pixel = 5,
		Plasma = 6,
		Sphere = 7,
		Vertical = 8,
		Radial = 9,
		Radial5 = 10,
		RaysCenter = 11,
		RaysCorner = 12,
		Spiral = 13,
		SpiralFast1 = 14,
		SpiralFast2 = 15,
		SpiralFract = 16,
		Squares = 17,
		Waves = 18,
		WavesVertical = 19,
		Custom = 99,
	}

	public enum SpriteColorRampPalettes
	{
		Fire1 = 0,
		Fire2 = 1,
		Water1 = 2,
		Gem1 = 3,
		Air1 = 4,
		Crystal1 = 5,
		Wood1 = 6,
		Wood2 = 7,
		Stone1 = 8,
		Stone2 = 9,
		Metal1 = 10,
		Metal2 = 11,
	}
}
