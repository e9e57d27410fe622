/*
 * Holds an arena's board, an integer conditions value and a finish timestamp.
 */
namespace MW2.ServerApi
{
	public class ArenaTO: ModelTO
	{
		public BoardTO board;
		public int conditions;
		public long finishTs;
	}
}
