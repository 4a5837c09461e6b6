using System;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void GridShows()
		{
			using (TestGrid g = new TestGrid(5, 3))
			{
				g.SetData(1, 1, "x");
				Assert.Equal("x", g.GetData(1, 1));
			}
		}
	}
}
