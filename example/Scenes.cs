using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes and piece prefabs, built in code in place of the engine's scene files: the objects
/// that the scripts run on, with their Inspector fields filled.
/// </summary>
public static class Scenes
{
    public const float Frame = 1f / 60;

    public static void Register()
    {
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("Tetris v0.1", () => Game(false));
        Engine.RegisterScene("MainV2", () => Game(true));
    }

    static void Menu()
    {
        SceneConstant constant = new GameObject("SceneConstant").AddComponent<SceneConstant>();
        new GameObject("Play").AddComponent<Button>().onClick.AddListener(constant.Play);
        new GameObject("AI").AddComponent<Button>().onClick.AddListener(constant.AI);
    }

    /// <summary>
    /// Main, or MainV2 which has no backToMenu; the fields are filled by name, as the engine does.
    /// </summary>
    static void Game(bool v2)
    {
        GameObject game = new GameObject(v2 ? "MainV2" : "Main");
        game.AddComponent<AudioSource>();
        dynamic script = v2 ? game.AddComponent<MainV2>() : game.AddComponent<Main>();
        script.scoreAffichage = NewText("score \n0");
        script.pieceSuivanteAffichage = NewText("next");
        script.gameOverAffichage = NewText("");
        script.backgroundGameOver = new GameObject("BackgroundGameOver");
        script.bruitageLigne = new AudioClip { name = "bruitageLigne" };
        script.bruitagePiece = new AudioClip { name = "bruitagePiece" };
        script.bruitagegameOver = new AudioClip { name = "bruitagegameOver" };
        script.PrefabI = Prefab("I", -1, 0, 0, 0, 1, 0, 2, 0);
        script.PrefabJ = Prefab("J", -1, 1, -1, 0, 0, 0, 1, 0);
        script.PrefabL = Prefab("L", 1, 1, -1, 0, 0, 0, 1, 0);
        script.PrefabO = Prefab("O", 0, 0, 1, 0, 0, 1, 1, 1);
        script.PrefabS = Prefab("S", -1, 0, 0, 0, 0, 1, 1, 1);
        script.PrefabT = Prefab("T", -1, 0, 0, 0, 1, 0, 0, 1);
        script.PrefabZ = Prefab("Z", -1, 1, 0, 1, 0, 0, 1, 0);
        if (!v2)
        {
            GameObject backToMenu = new GameObject("BackToMenu");
            backToMenu.AddComponent<Button>();
            backToMenu.SetActive(false);
            script.backToMenu = backToMenu;
        }
    }

    static Text NewText(string text)
    {
        Text component = new GameObject("Text").AddComponent<Text>();
        component.text = text;
        return component;
    }

    /// <summary>
    /// A piece: four blocks at the given cells (x, y pairs) around the pivot, 0.64 units a cell.
    /// </summary>
    static GameObject Prefab(string name, params int[] cells)
    {
        GameObject piece = new GameObject(name);
        piece.AddComponent<Piece>();
        for (int i = 0; i < cells.Length; i += 2)
        {
            GameObject block = new GameObject("Block");
            block.transform.parent = piece.transform;
            block.transform.position = new Vector3(cells[i] * 0.64f, cells[i + 1] * 0.64f);
        }
        Engine.MakePrefab(piece);
        return piece;
    }
}
