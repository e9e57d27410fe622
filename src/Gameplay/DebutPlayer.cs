using System.Collections.Generic;

namespace MW2.Gameplay
{
	/// <summary>
	/// Records a debut: the sequence of points used by the moves and upgrades played while
	/// writeDebut is set (every player then counts as the local one, so all sides can be played).
	/// </summary>
	public static class DebutPlayer
	{
		public static bool writeDebut;

		public static readonly List<int> debutePoints = new List<int>();

		public static void AddDebutePoints(List<int> pointIndexes)
		{
			if (writeDebut == false || pointIndexes == null) return;
			debutePoints.AddRange(pointIndexes);
		}

		public static void AddDebutePoint(int pointIndex)
		{
			if (writeDebut == false) return;
			debutePoints.Add(pointIndex);
		}
	}
}
