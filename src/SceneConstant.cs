/*
 * Keeps one instance alive across scene loads to carry the modeAI flag, and switches between the
 * menu and game scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneConstant : MonoBehaviour
{
    public static SceneConstant Instance;
    public bool modeAI;

    void Start()
    {
        // The newest copy wins: an older instance's object is destroyed.
        if(Instance != null)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        
    }

    public void Play()
    {
        modeAI = false;
        SceneManager.LoadScene("Tetris v0.1");
    }

    public void AI()
    {
        // Set before loading so the game scene reads it through Instance.
        modeAI = true;
        SceneManager.LoadScene("Tetris v0.1");
    }

    public void BackToMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
