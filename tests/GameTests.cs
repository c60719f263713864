/*
 * Tests of play on the game screen. Each test builds a board by writing landed transforms straight
 * into Grid.grid with Land, speaks phrases through Say and checks the falling piece, the grid, the
 * score text and the registered voice commands. Piece() picks the one enabled Tetromino, so a
 * check made after a landing reads the next piece. Some tests narrow TetrominoManager.Tetrominos
 * to one entry before READY so that the shape which spawns is known.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
    [Fact]
    public void ReadyStartsAtTheHeadDirectionWithTheNextPieceAndTheMusic()
    {
        // The look before READY becomes the centre angle, and the new piece starts at column 4.
        Say("look 20", "READY");
        Assert.Equal(20f, Find<TetrominoManager>().centerGyroAngle, 3);
        Assert.Equal(4f, Piece().transform.position.x);
        // The next piece waits as a disabled Tetromino left of x -4, which Piece() skips.
        Assert.Contains(Resources.FindObjectsOfTypeAll<Tetromino>(), t => !t.enabled && t.transform.position.x < -4f);
        Assert.Contains("sound TetrominoManager: playing", Scene.Draw());
        Assert.Contains("DROP DOWN", Commands());
    }

    [Fact]
    public void HeadTurnMovesThePieceAColumnPerAngleDeltaButNotIntoBlocks()
    {
        // The T piece reaches one column beside its pivot, whichever way it is turned.
        TetrominoManager manager = Find<TetrominoManager>();
        manager.Tetrominos = new[] { manager.Tetrominos[2] };
        for (int y = 0; y < Grid.h; y++)
        {
            // Column 8 is filled in every row, so no piece can move past column 7.
            Land(8, y);
        }
        // One and a half angle deltas right of centre put the pivot at x 6, two columns right of
        // 4.
        Say("READY", "look " + 1.5f * manager.ANGLE_DELTA_MAX);
        Assert.Equal(6f, Piece().transform.position.x);
        // A look far past the edge stops the piece with its rightmost block in column 7, beside
        // the wall.
        Say("look 90");
        Assert.Equal(7f, Blocks(Piece()).Max(b => b.x));
    }

    [Fact]
    public void FullRowsVanishTheRowsAboveMoveDownAndTheScoreRises()
    {
        TetrominoManager manager = Find<TetrominoManager>();
        manager.Tetrominos = new[] { manager.Tetrominos[1] };
        // Row 0 is filled from column 2 up, leaving only columns 0 and 1 open.
        for (int x = 2; x < Grid.w; x++)
        {
            Land(x, 0);
        }
        Say("READY");
        Tetromino first = Piece();
        float top = first.transform.position.y;
        // One fall interval moves the piece down exactly one row.
        Scene.Run(Tetromino.FALL_TIME);
        Assert.Equal(top - 1, first.transform.position.y);

        // Looking -90 pushes the piece fully left, so after the drop it fills columns 0 and 1 and
        // row 0 clears.
        string frame = Say("look -90", "DROP DOWN");
        // Two of the piece's blocks are left, and both have moved down to row 0.
        Assert.Equal(new[] { 0f, 0f }, Blocks(first).Select(b => b.y));
        // Column 5 was empty in row 1, so after the row moves down its cell in row 0 is empty.
        Assert.Null(Grid.grid[5, 0]);
        // One cleared row scores 100.
        Assert.Contains("ScoreText: 000000100", frame);
        Assert.Contains("sound ScoreManager: playing", frame);
        Assert.NotSame(first, Piece());
    }

    [Fact]
    public void TurnsClockwiseAndCounterClockwiseButNotIntoAWall()
    {
        Say("READY");
        Say("TURN RIGHT");
        float angle = Piece().transform.rotation.eulerAngles.z;
        Say("TURN LEFT", "TURN LEFT");
        // Each turn is a quarter turn, so the two left turns end 180 degrees from the angle after
        // the right turn; Mathf.Repeat keeps the value in the 0 to 360 range that eulerAngles
        // uses.
        Assert.Equal(Mathf.Repeat(angle + 180f, 360f), Piece().transform.rotation.eulerAngles.z, 2);

        // Every cell the piece does not hold is filled, so any rotation would overlap a block.
        for (int x = 0; x < Grid.w; x++)
        {
            for (int y = 0; y < Grid.h; y++)
            {
                if (!Blocks(Piece()).Contains(new Vector3(x, y)))
                {
                    Land(x, y);
                }
            }
        }
        Quaternion before = Piece().transform.rotation;
        // PivotRight is called directly; a turn that would overlap leaves the rotation unchanged.
        Piece().PivotRight();
        Assert.Equal(before, Piece().transform.rotation);
    }

    [Fact]
    public void DropDownLandsOnTheFloor()
    {
        Say("READY");
        Tetromino piece = Piece();
        Say("DROP DOWN");
        Assert.Equal(0f, Blocks(piece).Min(b => b.y));
        // A landed piece is disabled.
        Assert.False(piece.enabled);
    }

    [Fact]
    public void PauseStopsThePieceAndTheMusicUntilResume()
    {
        Say("READY");
        float y = Piece().transform.position.y;
        // Time passes while paused, and the piece must not fall.
        string frame = Say("PAUSE", "wait 3");
        Assert.Equal(y, Piece().transform.position.y);
        Assert.Contains("PauseText: RESUME", frame);
        Assert.Contains("sound TetrominoManager: paused", frame);
        frame = Say("RESUME");
        Assert.True(Piece().transform.position.y < y);
        Assert.Contains("PauseText: PAUSE", frame);
    }

    [Fact]
    public void CenterTakesTheHeadDirectionAndMovesThePieceToTheMiddle()
    {
        Say("READY", "look 25", "CENTER");
        Assert.Equal(25f, Find<TetrominoManager>().centerGyroAngle, 3);
        Assert.Equal(4f, Piece().transform.position.x);
    }

    [Fact]
    public void StartOverCancelStaysPausedAndYesClearsTheGame()
    {
        // The prompt opens over a game that is already paused.
        Say("READY", "DROP DOWN", "START OVER");
        Assert.Contains("Start over?", Scene.Draw());
        Say("CANCEL");
        Assert.True(Find<TetrominoManager>().isPaused);
        Assert.Contains("RESUME", Commands());

        // A score of 100 shows that YES resets it to zero.
        Find<ScoreManager>().OnRowsCleared(1);
        string frame = Say("START OVER", "YES");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Tetromino"));
        Assert.Contains("ScoreText: 000000000", frame);
        Assert.Contains("startGameText: say READY", frame);
        // After YES, only the start screen's three commands are left, in this order.
        Assert.Equal(new[] { "READY", "SETTINGS", "VIEW SCORES" }, Commands());
    }

    [Fact]
    public void APieceWithNoRoomEndsTheGameOnTheLeaderboard()
    {
        // The last column stays empty so that no row is full, and the stack is three rows short of
        // the top so a new piece cannot fit.
        for (int x = 0; x < Grid.w - 1; x++)
        {
            for (int y = 0; y < Grid.h - 3; y++)
            {
                Land(x, y);
            }
        }
        Find<ScoreManager>().OnRowsCleared(2);
        string frame = Say("READY", "wait 10");
        Assert.Contains("Name1: PLAYER", frame);
        Assert.Contains("Score1: 000000200", frame);
        // The game ends with the 200 points on the leaderboard under the default name.
        Assert.False(Find<TetrominoManager>().isGameActive);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Tetromino"));
    }

    [Fact]
    public void GridRules()
    {
        Land(3, 2);
        // A cell is not free when it is landed, left of the grid or at y equal to Grid.h.
        Assert.False(Grid.IsFree(new Vector3(3, 2)));
        Assert.False(Grid.IsFree(new Vector3(-1, 0)));
        Assert.False(Grid.IsFree(new Vector3(0, Grid.h)));
        Assert.True(Grid.IsFree(new Vector3(3, 1)));

        for (int x = 0; x < Grid.w; x++)
        {
            Land(x, 0);
            Land(x, 1);
        }
        // The block in row 2 must drop two rows once rows 0 and 1 are deleted.
        Transform above = Grid.grid[3, 2];
        Assert.Equal(2, Grid.DeleteFullRows());
        // The same transform moves to row 0, its position follows, and its old cell is emptied.
        Assert.Same(above, Grid.grid[3, 0]);
        Assert.Equal(0f, above.position.y);
        Assert.Null(Grid.grid[3, 2]);
    }
}
