/*
 * Single-method contract exposing a scene object's position as a Vector2.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MW2.Gameplay.Scene
{
	public interface ISceneObject
	{
		Vector2 GetPosition();
	}
}
