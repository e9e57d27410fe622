/*
 * Handle for a cave group that stores only its index and groupId; value and owner are read and
 * written through Battle.current.currentState.points.GetCave(index).values on every access, so
 * Battle.current must be set.
 */
using MW2.Extensions;

namespace MW2.Gameplay.Modules.Gameplay
{
	public class CaveGroup
	{

		public readonly int index;
		public readonly int groupId;

		public CaveGroup(int index, int groupId)
		{

			this.index = index;
			this.groupId = groupId;

		}

		public Values values => Battle.current.currentState.points.GetCave(this.index).values;
		public float value {
			get => this.values.value;
			set => this.values.value = value;
		}
		public Player owner {
			get => this.values.owner;
			set => this.values.owner = value;
		}

		public class Values : ValuesBase
		{

			public float value;
			public Player owner;

			public Values()
			{
				
			}

			public void CopyFrom(Values values)
			{
				
				this.value = values.value;
				this.owner = values.owner;

			}

		}

	}

}
