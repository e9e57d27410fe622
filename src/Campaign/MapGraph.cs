/*
 * Serializable campaign map data: a grid of cells, each with a sprite and a position, holding
 * items that carry a map reference and connection entries with ids. GetAllItems walks every cell
 * in array order and copies each item into one new list.
 */
using System;
using System.Collections.Generic;

namespace MW2.Campaign
{
	[Serializable]
	public class MapGraph
	{
		public int lastId;

		public Grid grid;

		public List<Grid.Cell.Item> GetAllItems()
		{
			var list = new List<Grid.Cell.Item>();

			// A null grid, cells array or items array throws; an empty grid yields an empty list.
			foreach (var cell in this.grid.cells)
			{
				foreach (var x in cell.items)
				{
					list.Add(x);
				}
			}

			return list;
		}

		[Serializable]
		public class Grid
		{
			public Cell[] cells;

			public int xCount;

			public int yCount;

			[Serializable]
			public class Cell
			{
				public UnityEngine.Sprite texture;

				public Item[] items;

				public UnityEngine.Vector2 cellPosition;

				[Serializable]
				public class Item
				{
					public bool needToCompleteAllConnections;

					public int id;

					public UnityEngine.Vector2 position;

					public Connection[] connections;

					public MW2.Database.MapBaseInfo map;

					[Serializable]
					public class Connection
					{
						public int id;

						public bool drawPath;
					}
				}
			}
		}
	}
}
