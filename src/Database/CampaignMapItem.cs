/*
 * One campaign map node with neighbour id arrays and a resource holding its MapBaseInfo.
 */
namespace MW2.Database
{
	using MW2.Managers;

	[System.Serializable]
	public class CampaignMapItem
	{
		public int mapId;

		public UnityEngine.UI.Windows.ResourceAuto mapResource = new ();

		public int[] next;

		public int[] prev;

		public AIComplexity aiMaxComplexity;

		public int nextMapId = -1;

		public MapBaseInfo map { get { return this.mapResource.GetDirectRef<MapBaseInfo>(); } }

		/// <summary>
		/// A nextMapId other than -1 wins; otherwise the first next entry is used, or -1 when next
		/// is empty.
		/// </summary>
		public int GetNextMapId()
		{
			if (this.nextMapId != -1) return this.nextMapId;
			if (this.next.Length <= 0) return -1;
			return this.next[0];
		}
	}
}
