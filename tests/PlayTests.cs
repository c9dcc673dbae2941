/*
 * Drives whole games through scripted input and checks the field grid in Manager: falling, moving,
 * turning, dropping, clearing rows, game over, pausing, relax mode and touch swipes. Cells and
 * Shape read the grid, while Put writes it directly with a matching cube, so tests can build a
 * stack before the piece lands.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PlayTests : Run
{
	/// <summary>The taken cells moved to the bottom left corner, to compare shapes wherever they are.</summary>
	static List<(int, int)> Shape ()
	{
		// For the spawned piece (4,17),(5,17),(6,17),(5,18) the minima are 4 and 17, giving
		// (0,0),(1,0),(2,0),(1,1) after sorting.
		List<(int column, int row)> cells = Cells();
		return cells.Select(c => (c.column - cells.Min(d => d.column), c.row - cells.Min(d => d.row))).OrderBy(c => c).ToList();
	}

	/// <summary>
	/// The clip name of the current piece's sound, used to tell a blocked move from a turn.
	/// </summary>
	static string Sound () => Piece().GetComponent<AudioSource>().clip.name;

	static GameObject Put (int column, int row)
	{
		// The grid index is column + row * fieldW, and the cube's y is row + 1, the same offset
		// the later position checks use.
		Manager.field[column + row * Manager.fieldW] = 1;
		return (GameObject)Object.Instantiate(Piece().cube, new Vector3(column, row + 1, 0), Quaternion.identity);
	}

	static void Until (Func<bool> condition)
	{
		// Gives up after 500 frames without failing, so the assertions after it catch a condition
		// that was never met.
		for (int i = 0; i < 500 && !condition(); i++) Engine.Step(1);
	}

	[Fact]
	public void APieceFallsMovesStopsAtTheWallTurnsBothWaysAndDropsForFive ()
	{
		StartGame();
		List<(int, int)> spawned = Cells();
		Assert.Equal(new[] { (4, 17), (5, 17), (6, 17), (5, 18) }, spawned);
		// After 1.1 s the piece has fallen one row.
		Engine.Wait(1.1f);
		Assert.Equal(spawned.Select(c => (c.Item1, c.Item2 - 1)), Cells());

		Play("hold 1 Horizontal=-1");
		// One frame of left moves one column, and thirty frames stop it at column 1, beside the
		// wall, with the blocked sound.
		Assert.Equal(3, Cells().Min(c => c.Item1));
		Play("hold 30 Horizontal=-1");
		Assert.Equal(1, Cells().Min(c => c.Item1));
		Assert.Equal("blocked", Sound());

		List<(int, int)> flat = Shape();
		Play("hold 1 Rotate\nframes 5");
		List<(int, int)> right = Shape();
		Assert.NotEqual(flat, right);
		Assert.Equal("rotate", Sound());
		// Turning back with LeftShift restores the flat shape, and a second back turn gives a
		// third shape.
		Play("hold 1 Rotate, LeftShift\nframes 5");
		Assert.Equal(flat, Shape());
		Play("hold 1 Rotate, LeftShift\nframes 5");
		Assert.NotEqual(right, Shape());
		Assert.NotEqual(flat, Shape());

		Block first = Piece();
		// A drop scores 5, places one piece, leaves its four cubes without a parent and spawns a
		// new Block.
		Play("hold 60 Drop\nwait 0.5");
		Assert.Equal(5, Manager.score);
		Assert.Equal(1, Manager.piecesPlaced);
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("Cube").Count(c => c.transform.parent == null));
		Assert.NotSame(first, Piece());
	}

	[Fact]
	public void AFullRowSlidesOutThroughALineDestroyerAndTheRowsAboveDrop ()
	{
		StartGame();
		// Row 1 is left open only at columns 4 to 6, under the flat side of the spawned piece,
		// with one more cell above it at (1,2).
		for (int column = 1; column <= 10; column++)
			if (column < 4 || column > 6) Put(column, 1);
		GameObject above = Put(1, 2);
		Play("hold 60 Drop");
		Until(() => Object.FindObjectOfType(typeof(LineDestroyer)) != null);
		Engine.Step(1);
		LineDestroyer line = (LineDestroyer)Object.FindObjectOfType(typeof(LineDestroyer));
		// The ten cubes of the full row go to the LineDestroyer, and the rows above move down one,
		// so (1,2) and the piece's top (5,2) end on row 1.
		Assert.Equal(10, line.blocks.Count(b => b.transform.position.y == 2));
		Assert.Equal(new[] { (1, 1), (5, 1) }, Cells());
		Assert.Equal(2, above.transform.position.y);
		// Taking away the 5 that a drop scored above leaves 100 for the row.
		Assert.Equal(105, Manager.score);
		Engine.Wait(2);
		// After two seconds the destroyer and its cubes are destroyed, which Unity's null check
		// reports as false.
		Assert.False(line);
		Assert.All(line.blocks, b => Assert.False(b));
	}

	[Fact]
	public void ABlockedSpawnEndsTheGameAndDropStartsANewOne ()
	{
		StartGame();
		// Filling columns 1 to 9 up to below the top row blocks the spawn.
		for (int row = 1; row < Manager.fieldH - 1; row++)
			for (int column = 1; column < 10; column++)
				Manager.field[column + row * Manager.fieldW] = 1;
		Play("hold 30 Drop");
		Assert.True(Drew("Game Over"));
		Assert.True(Drew("Score 5"));
		Assert.Null(Piece());
		// Drop on the game-over screen starts a new game from score 0.
		Play("frames 1\nhold 1 Drop\nframes 2");
		Assert.False(Drew("Game Over"));
		Assert.Equal(0, Manager.score);
		Assert.NotNull(Piece());
	}

	[Fact]
	public void APieceMovedOffItsSupportDuringTheBounceFallsOn ()
	{
		StartGame();
		// The cell under the piece's left end stops it; once its landing sound plays, a move right
		// takes it off that support, and it falls on without being placed.
		Put(4, 16);
		Block piece = Piece();
		Until(() => piece.mScript.GetComponent<AudioSource>().isPlaying);
		Play("hold 1 Horizontal=1\nwait 1");
		Assert.Equal(0, Manager.piecesPlaced);
		Assert.Same(piece, Piece());
		Assert.DoesNotContain((5, 17), Cells());
	}

	[Fact]
	public void ATurnIntoTheStackIsUndone ()
	{
		StartGame();
		List<(int, int)> before = Cells();
		// The cell under the centre of the piece blocks the turn, so the cells stay as before and
		// the blocked sound plays.
		Manager.field[5 + 16 * Manager.fieldW] = 1;
		Play("hold 1 Rotate\nframes 5");
		Assert.Equal(before.Append((5, 16)).OrderBy(c => c.Item2), Cells().OrderBy(c => c.Item2));
		Assert.Equal("blocked", Sound());
	}

	[Fact]
	public void CounterRotationSwapsTheTurnAndShiftSwapsItBack ()
	{
		StartGame();
		List<(int, int)> flat = Shape();
		Play("hold 1 Rotate\nframes 5");
		List<(int, int)> right = Shape();
		Play("hold 1 Rotate, LeftShift\nframes 5");
		// With counterRotation on, a plain turn no longer gives the first right shape, and a
		// LeftShift turn returns to flat.
		GUISettingss.counterRotation = true;
		Play("hold 1 Rotate\nframes 5");
		Assert.NotEqual(right, Shape());
		Play("hold 1 Rotate, LeftShift\nframes 5");
		Assert.Equal(flat, Shape());
	}

	[Fact]
	public void InRelaxModeAPieceScoresNothing ()
	{
		StartGame();
		// Relax mode places the piece but adds no score.
		GUISettingss.relaxMode = true;
		Play("hold 60 Drop\nwait 0.5");
		Assert.Equal(0, Manager.score);
		Assert.Equal(1, Manager.piecesPlaced);
	}

	[Fact]
	public void APausedPieceNeitherFallsNorMoves ()
	{
		StartGame();
		List<(int, int)> before = Cells();
		// While paused, neither input nor two seconds of time move the piece.
		Manager.paused = true;
		Play("hold 30 Horizontal=-1\nwait 2");
		Assert.Equal(before, Cells());
	}

	[Fact]
	public void WithSlideControlASwipeMovesOrDropsAndATapTurns ()
	{
		StartGame();
		GUISettingss.slideControl = true;
		// A swipe of 8 left or right moves one column, a tap turns, and a downward swipe keeps the
		// piece falling until the touch ends.
		Play("touch 500 300 Moved -8 0\ntouch 500 300 Ended\nframes 6");
		Assert.Equal(3, Cells().Min(c => c.Item1));
		Play("touch 500 300 Moved 8 0\ntouch 500 300 Ended");
		Assert.Equal(4, Cells().Min(c => c.Item1));
		List<(int, int)> flat = Shape();
		Play("touch 500 300 Began\ntouch 500 300 Ended\nframes 5");
		Assert.NotEqual(flat, Shape());
		Play("touch 500 300 Moved 0 -8");
		Assert.True(Manager.falling);
		Play("frames 60");
		Assert.Equal(1, Cells().Min(c => c.Item2));
		Play("touch 500 300 Ended");
		Assert.False(Manager.falling);
	}
}
