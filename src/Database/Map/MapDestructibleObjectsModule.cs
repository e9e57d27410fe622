/*
 * Holds a map's destructible objects as serializable records of position, hit points, radius,
 * destroy time, type, closed route pairs and index groups. The list is edited in place: Add
 * appends to it, and MapBaseInfo's editor helpers move or remove entries by matching their
 * position.
 */
using MW2.Gameplay.Modules.DestructibleObjects;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.Database.Map
{
	public class MapDestructibleObjectsModule : MapModuleBase
	{
		public List<DestructibleObjectInfo> list = new List<DestructibleObjectInfo>();

		public void Add(DestructibleObjectInfo destructibleObjectInfo)
		{
			this.list.Add(destructibleObjectInfo);
		}

		[System.Serializable]
		public class DestructibleObjectInfo
		{
			public Vector2 position;
			public Int32 hp;
			public Single radius;
			public Boolean ignoreTowersDamage;
			public Single destroyDuration;
			public MW2.Gameplay.Modules.DestructibleObjects.DestructibleObjectInfo.Type objectType;
			public WayPair[] closedRoutes;
			public PointsGroup[] destructIfCatched;

			[System.Serializable]
			public class PointsGroup
			{
				public Int32[] indices;
			}
		}

		[System.Serializable]
		public struct WayPair
		{
			public int fromId;
			public int toId;
		}
	}
}
