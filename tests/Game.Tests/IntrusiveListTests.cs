using System.Linq;
using MW2.Extensions;
using Xunit;

namespace Game.Tests
{
	// Units and groups live in intrusive lists: an item belongs to one list at a time.
	public class IntrusiveListTests
	{
		private class Node : IntrusiveList<Node>.Item
		{
			public int id;
		}

		[Fact]
		public void AddingAnItemToAnotherListMovesIt()
		{
			var a = new IntrusiveList<Node>();
			var b = new IntrusiveList<Node>();
			var n1 = new Node { id = 1 };
			var n2 = new Node { id = 2 };
			a.AddLast(n1);
			a.AddLast(n2);
			b.AddFirst(n1);

			Assert.Equal(new[] { 2 }, a.Select(n => n.id));
			Assert.Equal(new[] { 1 }, b.Select(n => n.id));
		}
	}
}
