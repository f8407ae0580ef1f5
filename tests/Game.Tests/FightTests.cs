using System;
using SOLVATOR;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// issue 13: battles and their results, from the town's campaign map
	[Collection("game")]
	public class FightTests
	{
		readonly GameFixture m_game;
		readonly ITestOutputHelper m_out;
		public FightTests(GameFixture game, ITestOutputHelper output) { m_game = game; m_out = output; }

		[Fact]
		public void explore()
		{
			GameFixture g = m_game;
			g.enterTown();
			System.IO.File.WriteAllText("/tmp/j13/town.txt", g.show());
		}
	}
}
