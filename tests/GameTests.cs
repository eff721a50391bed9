using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job through the scenes and prefabs of example/ and the stand-in's frame, as the player
/// runs them; one class, so that the engine's static state is used by one test at a time.
/// </summary>
public class GameTests
{
    static T Find<T>() where T : Component
    {
        return Engine.ActiveObjects().Select(o => o.GetComponent<T>()).First(c => c != null);
    }

    /// <summary>
    /// The same keys are held in every frame, so Input.GetKeyDown sees them as new only in the
    /// first one.
    /// </summary>
    static void Frames(int count, params KeyCode[] held)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame(Scenes.Frame, held);
        }
    }

    static void Click(string name)
    {
        Engine.ActiveObjects().First(o => o.name == name).GetComponent<Button>().onClick.Invoke();
        Frames(1);
    }

    /// <summary>
    /// From the menu into the game scene, with an I as the current piece on an empty field.
    /// </summary>
    static Main Game(string button)
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Frames(1);
        Click(button);
        Main main = Find<Main>();
        Main.pieceCourante = Replace(Main.pieceCourante, main.PrefabI);
        Main.grille = new Transform[10, 20];
        main.iaAJoue = false;
        Engine.sounds.Clear();
        return main;
    }

    static GameObject Replace(GameObject current, GameObject prefab)
    {
        // Destroy only unlists the object, so its position can still be read on the next line.
        Object.Destroy(current);
        return Object.Instantiate(prefab, current.transform.position, Quaternion.identity);
    }

    static void Block(Transform[,] grille, int x, int y)
    {
        GameObject block = new GameObject("Block");
        // 0.64 units a cell, as in Scenes.Prefab; the block is a root with no piece above it.
        block.transform.position = new Vector3(x * 0.64f, y * 0.64f);
        grille[x, y] = block.transform;
    }

    /// <summary>
    /// Fills rows 0 to rows - 1 but for the columns left free.
    /// </summary>
    static void Fill(Transform[,] grille, int rows, params int[] free)
    {
        // For example, rows 2 with free 9 sets columns 0 to 8 of rows 0 and 1.
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < 10; x++)
            {
                if (!free.Contains(x))
                {
                    Block(grille, x, y);
                }
            }
        }
    }

    static string Cells(GameObject piece)
    {
        // Sorting the texts makes the result independent of the order of the blocks.
        return string.Join(" ", piece.transform.Cast<Transform>().Select(b => Main.round(b.position)).Select(p => p.x + "," + p.y).OrderBy(s => s));
    }

    [Theory]
    [InlineData("Play", false)]
    [InlineData("AI", true)]
    public void MenuButtonsLoadTheGameInTheirMode(string button, bool ai)
    {
        Main main = Game(button);
        Assert.Equal("Tetris v0.1", Engine.sceneName);
        Assert.Equal(ai, main.AiEnabled);
    }

    [Fact]
    public void HumanPieceFallsMovesAndTurns()
    {
        Game("Play");
        Assert.Equal(new Vector2(14, 7), Main.round(Main.pieceSuivante.transform.position));
        Frames(1, KeyCode.RightArrow);
        Assert.Equal("5,17 6,17 7,17 8,17", Cells(Main.pieceCourante));
        Frames(1, KeyCode.UpArrow);
        Assert.Equal("6,16 6,17 6,18 6,19", Cells(Main.pieceCourante));
        Frames(1, KeyCode.LeftArrow);
        // The LeftArrow frame and 27 more take the piece one column left and one row down; the 9
        // DownArrow frames then take it four rows lower.
        Frames(27);
        Assert.Equal("5,15 5,16 5,17 5,18", Cells(Main.pieceCourante));
        Frames(9, KeyCode.DownArrow);
        Assert.Equal("5,11 5,12 5,13 5,14", Cells(Main.pieceCourante));
    }

    [Fact]
    public void MovesAndTurnsIntoAWallOrABlockAreUndone()
    {
        Game("Play");
        Block(Main.grille, 5, 19);
        Block(Main.grille, 8, 17);
        // The blocks at 5,19 and 8,17 stand in the way of the turn and the move right, so the
        // piece is expected unchanged after both.
        Frames(1, KeyCode.UpArrow);
        Frames(1, KeyCode.RightArrow);
        Assert.Equal("4,17 5,17 6,17 7,17", Cells(Main.pieceCourante));
        Frames(25, KeyCode.LeftArrow);
        Assert.Equal("0,17 1,17 2,17 3,17", Cells(Main.pieceCourante));
    }

    [Theory]
    [InlineData(1, 10)]
    [InlineData(2, 30)]
    [InlineData(3, 60)]
    [InlineData(4, 100)]
    public void FullRowsAreClearedAndScoredByHowManyInOneLanding(int rows, int score)
    {
        Main main = Game("Play");
        Fill(Main.grille, rows, 9);
        Block(Main.grille, 0, rows);
        Transform marker = Main.grille[0, rows];
        Frames(1, KeyCode.UpArrow);
        Frames(20, KeyCode.RightArrow);
        Frames(40, KeyCode.DownArrow);
        Assert.Equal("score \n" + score, main.scoreAffichage.text);
        // The marker starts on row rows and falls one row per row cleared, staying the same
        // Transform, which ends in grille[0, 0].
        Assert.Same(marker, Main.grille[0, 0]);
        Assert.Equal(0, Main.round(marker.position).y);
        Assert.Equal(rows, Engine.sounds.Count(s => s == "bruitageLigne"));
    }

    [Fact]
    public void APieceThatCannotEnterEndsTheGameAndBackToMenuReturns()
    {
        Main main = Game("Play");
        Fill(Main.grille, 17, 9);
        Frames(30);
        Assert.Equal("Game Over \nScore : 0", main.gameOverAffichage.text);
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("bruitagegameOver", Engine.sounds);
        // BackToMenu is built inactive, so Click finds it only once the game over has shown it;
        // the click runs outside a frame, unaffected by timeScale 0.
        Click("BackToMenu");
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Single(Engine.ActiveObjects(), o => o.GetComponent<SceneConstant>() != null);
    }

    [Theory]
    [InlineData(0, 30)]
    [InlineData(31, 24)]
    [InlineData(61, 18)]
    [InlineData(91, 12)]
    [InlineData(121, 9)]
    public void FallSpeedStepsUpWithTime(float seconds, int frames)
    {
        Game("Play");
        Engine.RunFrame(seconds + Scenes.Frame);
        float y = Main.pieceCourante.transform.position.y;
        int count = 0;
        // The long frame above moves timeSinceLevelLoad past the step; this loop only waits for a
        // drop, so the count below starts right after one.
        for (; Main.pieceCourante.transform.position.y == y; count++)
        {
            Frames(1);
        }
        y = Main.pieceCourante.transform.position.y;
        for (count = 0; Main.pieceCourante.transform.position.y == y; count++)
        {
            Frames(1);
        }
        // Frames of 1/60 s between two drops: 30 is half a second at the start, and 9 is 0.15 s
        // after 121 s.
        Assert.Equal(frames, count);
    }

    /// <summary>
    /// The J fills column 1 though its hook then covers a cell that stays open on its right, which
    /// is no hole.
    /// </summary>
    [Theory]
    [InlineData("O", 0, 1)]
    [InlineData("J", 1)]
    public void ComputerPlayerInMainCompletesARowRatherThanNot(string piece, params int[] free)
    {
        Main main = Game("AI");
        Main.pieceCourante = Replace(Main.pieceCourante, (GameObject)typeof(Main).GetField("Prefab" + piece).GetValue(main));
        Fill(Main.grille, 1, free);
        Frames(60);
        // A score of 10 means the row was completed; the assertion after it expects blocks from
        // above in each free column of row 0.
        Assert.Equal("score \n10", main.scoreAffichage.text);
        Assert.All(free, x => Assert.NotNull(Main.grille[x, 0]));
    }

    [Fact]
    public void ComputerPlayerInMainCoversNoOneCellGap()
    {
        Game("AI");
        Fill(Main.grille, 1, 1, 6);
        Frames(60);
        Assert.Null(Main.grille[1, 1]);
        Assert.Null(Main.grille[6, 1]);
        Assert.Equal("2,1 3,1 4,1 5,1", Cells(Main.grille[2, 1].parent.gameObject));
    }

    [Fact]
    public void MainV2PlacesAPieceEachFrameClearsRowsAndEndsInGameOver()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainV2");
        Frames(1);
        MainV2 main = Find<MainV2>();
        // One frame puts a whole piece into the grid, reaching row 0; the next frame adds four
        // more blocks.
        Assert.Equal(4, MainV2.grille.Cast<Transform>().Count(t => t != null));
        Assert.Contains(MainV2.grille.Cast<Transform>(), t => t != null && MainV2.round(t.position).y == 0);
        Frames(1);
        Assert.Equal(8, MainV2.grille.Cast<Transform>().Count(t => t != null));

        Place(main.PrefabO, 0, 1);
        Assert.Equal("score \n10", main.scoreAffichage.text);

        // The score goes on from 10, as Place resets the grid and the piece but not the script.
        Place(main.PrefabJ, 1);
        Assert.Equal("score \n20", main.scoreAffichage.text);

        Place(main.PrefabI, 1, 6);
        Assert.Null(MainV2.grille[1, 1]);
        Assert.Null(MainV2.grille[6, 1]);

        for (int i = 0; i < 20000 && main.gameOverAffichage.text == ""; i++)
        {
            Frames(1);
        }
        Assert.StartsWith("Game Over \nScore : ", main.gameOverAffichage.text);
        Assert.True(main.iaAJoue);

        // One frame places the given piece on a field whose row 0 is full but the free columns.
        static void Place(GameObject prefab, params int[] free)
        {
            MainV2.grille = new Transform[10, 20];
            MainV2.pieceCourante = Replace(MainV2.pieceCourante, prefab);
            Fill(MainV2.grille, 1, free);
            Frames(1);
        }
    }
}
