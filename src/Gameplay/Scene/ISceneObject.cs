using MW2.Gameplay.Actions;
using MW2.Gameplay.Board;
using MW2.Gameplay.Modules.Decals;
using MW2.Gameplay.Serializers;
using MW2.Gameplay.Units;
using MW2.UI.ControlsObjects;
using MW2.UI.Pathfinding;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MW2.Gameplay.Scene
{
	/// <summary>
	/// Minimal contract for anything on the board that can report a 2D position.
	/// </summary>
	public interface ISceneObject
	{
		Vector2 GetPosition();
	}
}
