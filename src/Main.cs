using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Tetris-style game loop on a 10x20 grid of Transforms, with an optional placement search that
/// scores every column and rotation for the current piece.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// Weights for the placement search: negative ones are penalties, positive ones rewards, all
    /// summed in calculScoreIa.
    /// </summary>
    public static double scoreHauteur = -1;
    public static double scoreTrou = -7.5f;
    public static double scoreBlocSurTrou = -3.5f;

    public static double scoreLigne = 8; // coeficient donnant une bonne vallue à l'IA

    public static double scoreAreteBloc = 3; // coeficient donnant une bonne vallue à l'IA
    public static double scoreAreteMur = 3; // coeficient donnant une bonne vallue à l'IA
    public static double scoreAreteSol = 3; // coeficient donnant une bonne vallue à l'IA

    public Text scoreAffichage;
    public Text pieceSuivanteAffichage;
    public Text gameOverAffichage;
    public GameObject PrefabI;
    public GameObject PrefabJ;
    public GameObject PrefabL;
    public GameObject PrefabO;
    public GameObject PrefabS;
    public GameObject PrefabT;
    public GameObject PrefabZ;
    public GameObject backgroundGameOver;
    public GameObject backToMenu;
    public AudioClip bruitageLigne;
    public AudioClip bruitagePiece;
    public AudioClip bruitagegameOver;
    static public Quaternion rotation = Quaternion.identity;
    int score;
    /// <summary>
    /// Indexed [x, y] with x in 0..9 and y in 0..19, where y 0 is the bottom row; a cell holds the
    /// child block Transform that occupies it, or null.
    /// </summary>
    static public Transform[,] grille; // réprésente l'espace de jeu
    static public System.Collections.ArrayList listePiece;
    static public GameObject pieceCourante; // la pièce initiale est la courante et la Suivante est la première pièce saisie dans la file d'attente
    static public GameObject pieceSuivante;

    /// <summary>
    /// Gravity accumulator in seconds; a step down happens once it reaches vitesse, or
    /// vitesseDownArrow * vitesse when fast dropping.
    /// </summary>
    float time; // pour le délai de temps avant c qu le client joue
    float timeH; // pour le délai de temps avant c que le client puisse de nouveau se déplacer horizontalement

    static Queue filePiece;

    /// <summary>
    /// Seconds per one-cell fall, not a speed: lower values fall faster, going from 0.5 down to
    /// 0.15 in Update.
    /// </summary>
    float vitesse; // vitesse initiale où la pièce tombe
    float vitesseDownArrow; // vitesse quand on appui sur flêche du bas
    float vitesseHorizontal; // vitesse quand on appui sur flêche droite ou gauche

    public bool iaAJoue; // si l'IA a choisi ça place pour palcer la pièce courante

    public bool AiEnabled; // true si l'IA joue

    void Start()
    {
        time = 0.0f;
        timeH = 0.0f;

        listePiece = new System.Collections.ArrayList(); // contient les sept prefable de pièce

        filePiece = new Queue(); // file d'attente pour la pièce courante

        listePiece.Add(PrefabI);
        listePiece.Add(PrefabJ);
        listePiece.Add(PrefabL);
        listePiece.Add(PrefabO);
        listePiece.Add(PrefabS);
        listePiece.Add(PrefabT);
        listePiece.Add(PrefabZ);

        score = 0;
        grille = new Transform[10, 20];

        // ajout des premieres valeurs dans la file d'attente
        int val = UnityEngine.Random.Range(0, 7);
        filePiece.Enqueue(listePiece[val]);
        val = UnityEngine.Random.Range(0, 7);
        filePiece.Enqueue(listePiece[val]);

        // instantie la première et la deuxième à partir de la file d'attente
        pieceCourante = Instantiate((GameObject)filePiece.Dequeue(), new Vector2(3.1999998f, 10.88f), Quaternion.identity);
        // The preview piece sits outside the 10-column field and is only moved onto the grid when
        // it becomes current.
        pieceSuivante = Instantiate((GameObject)filePiece.Dequeue(), new Vector2(8.96f, 4.48f), Quaternion.identity);

        vitesse = 0.5f;
        vitesseDownArrow = 0.1f;
        vitesseHorizontal = 0.1f;

        rotation = Quaternion.identity;

        // Reset because gameOver sets timeScale to 0, which would otherwise leave a reloaded scene
        // frozen.
        Time.timeScale = 1;

        // Without the menu singleton (scene started directly) the Inspector value of AiEnabled is
        // kept.
        if (SceneConstant.Instance != null)
        {
            AiEnabled = SceneConstant.Instance.modeAI;
        }
    }

    void Update()
    {
        print(Time.timeSinceLevelLoad);
        // Checked from the longest time down so that only the fastest matching step applies: after
        // 30 s 0.4, 60 s 0.3, 90 s 0.2, 120 s 0.15.
        if (Time.timeSinceLevelLoad > 120)
        {
            vitesse = 0.15f;
        }
        else if (Time.timeSinceLevelLoad > 90)
        {
            vitesse = 0.2f;
        }
        else if (Time.timeSinceLevelLoad > 60)
        {
            vitesse = 0.3f;
        }
        else if (Time.timeSinceLevelLoad > 30)
        {
            vitesse = 0.4f;
        }

        // The search runs once per piece and leaves the piece at the chosen column and rotation at
        // the top; gravity then drops it.
        if (AiEnabled && !iaAJoue) // appel a l'IA au début de chaque tour
        {
            checkAllPossibliy(Main.pieceCourante);
            iaAJoue = true;
        }

        time += Time.deltaTime;
        timeH += Time.deltaTime;

        // The AI always uses the fast rate, 0.1 * vitesse, so at 0.5 it falls one cell every 0.05
        // s.
        if ((AiEnabled && time >= vitesseDownArrow * vitesse) || time >= vitesse || Input.GetKey(KeyCode.DownArrow) && time >= vitesseDownArrow * vitesse) // l'ia joue plus rapidement
        {
            if (time >= vitesse)
            {
                // Keeps only a small leftover instead of zeroing, e.g. time 0.53 gives (0.53 %
                // 0.1) * 0.5 = 0.015.
                time = (time % 0.1f) * vitesse;  // bien laisser vitesse *0.1 sinon ya bug avc l'ia
            }
            else
            {
                time = (time % 0.1f) * vitesse;
            }

            // Move first, then test and undo if invalid; the grid is only rewritten after a
            // successful move.
            pieceCourante.transform.position += new Vector3(0, -0.64f);
            if (positionValide())
            {
                grilleUpdate();
            }
            else
            {
                // Undo the step that hit something, so the piece rests on its last valid cell
                // before rows are checked.
                pieceCourante.transform.position += new Vector3(0, 0.64F);
                grilleUpdate(); // une pièce bloquée dès son apparition n'est pas encore dans la grille
                this.gameObject.GetComponent<AudioSource>().PlayOneShot(bruitagePiece);

                // Rows must be cleared before the next piece is tested at the spawn point,
                // otherwise a clear that frees the spawn would still end the game.
                ligneComplete();

                pieceCourante = pieceSuivante;
                pieceCourante.transform.position = new Vector2(3.1999998f, 10.88f);

                // A new piece that overlaps at spawn ends the game; the remaining steps still run,
                // but timeScale is 0 afterwards.
                if (!positionValide())
                {
                    gameOver();
                }
                // ajouter les  valeurs dans la file d'attente
                int val = UnityEngine.Random.Range(0, 7);
                filePiece.Enqueue(listePiece[val]);

                // instantie la deuxième à partir de la file d'attente
                pieceSuivante = Instantiate((GameObject)filePiece.Dequeue(), new Vector2(8.96f, 4.48f), Quaternion.identity);

                // Lets the search run again for the newly current piece on the next frame.
                iaAJoue = false;
            }
        }

        // && binds tighter than ||, so a fresh press always moves, and a held key repeats only
        // every vitesseHorizontal seconds.
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKey(KeyCode.RightArrow) && timeH >= vitesseHorizontal)
        {
            timeH = 0;
            pieceCourante.transform.position += new Vector3(0.64f, 0);
            if (positionValide())
            {
                grilleUpdate();
            }
            else
            {
                pieceCourante.transform.position += new Vector3(-0.64f, 0);
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKey(KeyCode.LeftArrow) && timeH >= vitesseHorizontal)
        {
            timeH = 0;
            pieceCourante.transform.position += new Vector3(-0.64f, 0);
            if (positionValide())
            {
                grilleUpdate();
            }
            else
            {
                pieceCourante.transform.position += new Vector3(0.64f, 0);
            }
        }

        // Rotation is applied then undone if invalid; there is no shifting away from walls to make
        // it fit.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            pieceCourante.transform.Rotate(0, 0, 90);
            if (positionValide())
            {
                grilleUpdate();
            }
            else
            {
                pieceCourante.transform.Rotate(0, 0, -90);
            }
        }
    }

    /// <summary>
    /// Turns a world position into grid cell numbers with a 0.64 unit cell, e.g. (3.2, 10.88)
    /// becomes (5, 17).
    /// </summary>
    static public Vector2 round(Vector2 v)
    {
        return new Vector2(Mathf.Round(v.x / 0.64f), Mathf.Round(v.y / 0.64f));
    }

    /// <summary>
    /// There is no upper bound on y; a cell with y of 20 or more passes here and then goes out of
    /// range when grille is indexed.
    /// </summary>
    static public bool estDansLaGrille(Vector2 pos)
    {
        return ((int)pos.x >= 0 && (int)pos.x < 10 && (int)pos.y >= 0);
    }

    /// <summary>
    /// Blocks of the current piece itself do not count as obstacles, because grilleUpdate has
    /// already written them into the grid.
    /// </summary>
    bool positionValide()
    {

        foreach (Transform child in pieceCourante.transform)
        {

            Vector2 pos = round(child.position);

            if (!estDansLaGrille(pos)) // si la pièce est en dehors des limite du jeu
                return false;

            if (grille[(int)pos.x, (int)pos.y] != null && (grille[(int)pos.x, (int)pos.y].parent != pieceCourante.transform)) // si la pièce occupe une case déjà occupée
                return false;
        }
        return true;
    }

    /// <summary>
    /// Clearing the piece's old cells must happen before writing the new ones, or the cells it left
    /// behind would stay filled.
    /// </summary>
    void grilleUpdate()
    {
        // suprimme les pièces pour pouvoir check sans prendre en compte la pièce elle même
        for (int y = 0; y < 20; y++)
        {
            for (int x = 0; x < 10; x++)
            {
                if (grille[x, y] != null && (grille[x, y].parent == pieceCourante.transform))
                {
                    grille[x, y] = null;
                }
            }
        }

        foreach (Transform child in pieceCourante.transform)
        {
            Vector2 pos = round(child.position);
            grille[(int)pos.x, (int)pos.y] = child;
        }
    }

    void ligneComplete()
    {

        int nbBlocLigne = 0;
        int nbLigneSuprimme = 0;

        // Scans from the bottom up; after a clear the rows above move down by one, so y is
        // decremented to check the same row index again.
        for (int y = 0; y < 20; y++)
        {
            for (int x = 0; x < 10; x++)
            {
                if (grille[x, y] != null)
                    nbBlocLigne++;
            }

            if (nbBlocLigne == 10)
            {
                nbLigneSuprimme++;
                supprimerLigne(y);
                y--;
                this.gameObject.GetComponent<AudioSource>().PlayOneShot(bruitageLigne);
            }
            nbBlocLigne = 0;
        }

        // Bonus for several rows cleared by one landing: 1 row 10, 2 rows 30, 3 rows 60, 4 rows
        // 100.
        if (nbLigneSuprimme == 1)
        { score += 10; }
        else if (nbLigneSuprimme == 2)
        { score += 30; }
        else if (nbLigneSuprimme == 3)
        { score += 60; }
        else if (nbLigneSuprimme == 4)
        { score += 100; }

        scoreAffichage.text = "score \n" + score;
    }

    void supprimerLigne(int y)
    {
        // suprimme tous les blocs de la ligne
        for (int x = 0; x < 10; x++)
        {
            // Only called for rows where all 10 cells are filled, so no cell here is null.
            Destroy(grille[x, y].gameObject);
            grille[x, y] = null;
        }

        // appele du descendage des ligne au dessus
        descendreLignes(y);
    }

    /// <summary>
    /// Going upward row by row moves each block down exactly one cell, both in the grid and on
    /// screen.
    /// </summary>
    void descendreLignes(int y)
    {
        // descend tous les blocks au dessus de la ligne supprimée
        for (int i = y + 1; i < 20; i++)
        {
            for (int x = 0; x < 10; x++)
            {
                if (grille[x, i] != null)
                {
                    grille[x, i - 1] = grille[x, i];
                    grille[x, i] = null;
                    grille[x, i - 1].position += new Vector3(0, -0.64f, 0);
                }
            }
        }
    }

    void gameOver()
    {

        scoreAffichage.text = string.Empty;
        pieceSuivanteAffichage.text = string.Empty;
        gameOverAffichage.text = "Game Over \nScore : " + score;
        // Moving the background -3 on z brings it in front of the field in 2D sorting order.
        backgroundGameOver.transform.position += new Vector3(0f, 0f, -3f);

        if (SceneConstant.Instance != null)
        {
            backToMenu.SetActive(true);
            // A listener is added on each call, so a second game over would register a second
            // callback on the same button.
            backToMenu.GetComponent<Button>().onClick.AddListener(() => { SceneConstant.Instance.BackToMenu(); });
        }
        this.gameObject.GetComponent<AudioSource>().clip = bruitagegameOver;
        this.gameObject.GetComponent<AudioSource>().PlayOneShot(bruitagegameOver);
        // Freezes everything driven by deltaTime, so gravity stops; Update still runs every frame.
        Time.timeScale = 0;
    }

    /////////////// IA ///////////////
    public void checkAllPossibliy(GameObject pieceCourante)
    {
        // Any placement scoring below -1000 is never kept, so the fallback is column 0 with no
        // rotation.
        double bestScore = -1000;
        int iFinal = 0;
        int rotationFinal = 0;

        for (int rotation = 0; rotation < 4; rotation++)
        {
            for (int i = 0; i < 10; i++) // chaque position de la grille
            {
                // Each trial x is i * 0.64, which is column i for the piece pivot at row 17.
                pieceCourante.transform.position = new Vector3(i * 0.64f, 10.88f, 0);

                if (positionValide())
                {
                    while (positionValide())
                    {
                        // The grid is rewritten at each step so the piece's own cells do not block
                        // its descent.
                        grilleUpdate();
                        pieceCourante.transform.position += new Vector3(0, -0.64f); // descendre la pièce
                    }
                    // Step back up to the last valid cell before scoring.
                    pieceCourante.transform.position += new Vector3(0, 0.64f);
                    double score = calculScoreIa();
                    if (score >= bestScore)
                    {
                        bestScore = score;
                        iFinal = i;
                        rotationFinal = rotation;
                    }
                }
            }
            // Rotations accumulate from the piece's current angle, and the final rotation is set
            // from identity, so both use the same 90 degree steps.
            pieceCourante.transform.Rotate(0, 0, 90);
        }

        // The piece goes back to the top at the chosen column; its trial cells stay in grille
        // until the next grilleUpdate replaces them.
        pieceCourante.transform.position = new Vector3(iFinal * 0.64f, 10.88f, 0);
        pieceCourante.transform.rotation = Quaternion.identity;
        pieceCourante.transform.Rotate(0, 0, rotationFinal * 90);
    }

    // retourne le score d'un placement retenu comme correc
    public double calculScoreIa()
    {
        // calcule le nombre de ligne clear
        int[] nbTrou = this.nbTrou();
        // Computed while the trial piece is in the grid, so full rows and holes include the landed
        // piece.
        double score = (scoreLigne * this.nbLigneClear()) + (scoreTrou * nbTrou[0]) + (scoreBlocSurTrou * nbTrou[1]);

        // calcule la hauteur de la pièce colorée
        double scoreHauteurPiece = 0;

        double scoreNbAreteBloc = 0; // nb d'arete qui touche d'autre bloc présent
        double scoreNbAreteMur = 0; // nb d'arete qui touche un mur
        double scoreNbAreteSol = 0; // nb d'arete qui touche le sol

        foreach (Transform child in pieceCourante.transform)
        {
            // ajoute le bloc dans la grille pour simuler la futur grille
            Vector2 pos = round(child.position);
            // Writes each block into the grid again so that nbArete, which reads the neighbours,
            // sees the whole piece.
            grille[(int)pos.x, (int)pos.y] = child;

            // calcule la hauteur de la piece qui est colorée
            scoreHauteurPiece += Main.scoreHauteur * pos.y;

            // calcule la malus propre a chaque arete du bloc
            int[] scoreNbArete = nbArete(child);
            scoreNbAreteBloc += scoreNbArete[0] * Main.scoreAreteBloc;
            scoreNbAreteMur += scoreNbArete[1] * Main.scoreAreteMur;
            scoreNbAreteSol += scoreNbArete[2] * Main.scoreAreteSol;
        }

        score += scoreHauteurPiece + scoreNbAreteBloc + scoreNbAreteMur + scoreNbAreteSol;

        return score;
    }

    // nb de ligne close
    public int nbLigneClear()
    {
        int nbBlocLigne = 0;
        int nbLigneSuprimme = 0;

        for (int y = 0; y < 20; y++)
        {
            for (int x = 0; x < 10; x++)
            {
                if (grille[x, y] != null)
                    nbBlocLigne++;
            }

            if (nbBlocLigne == 10)
            {
                nbLigneSuprimme++;
            }
            nbBlocLigne = 0;
        }

        return nbLigneSuprimme;
    }

    // renvoie le nb de trou et le nb de bloc posé sur les troue
    public int[] nbTrou()
    {
        int[] valeur = new int[2];

        // check les case NULL si il ya des blocs partout autour de celle si
        // x=0,y=0 trou[0]=1
        // x=9,y=19 trou[0]=5

        int blocVoisins = 0;

        // A cell counts as a hole when it is empty, has a block above it, and each of its other
        // sides is either a block or the edge of the grid.
        for (int y = 0; y < 20; y++)
        {
            for (int x = 0; x < 10; x++)
            {
                if (grille[x, y] == null) // bloc == null
                {
                    if (x > 0) // pas contre le bord droit
                    {
                        if (grille[x - 1, y] != null) // il y a un bloc autour du null
                        {
                            blocVoisins++;
                        }
                    }
                    else
                    {
                        blocVoisins++;
                    }

                    if (x < 9)  // pas contre le bord gauche
                    {
                        if (grille[x + 1, y] != null) // il y a un bloc autour du null
                        {
                            blocVoisins++;
                        }
                    }
                    else
                    {
                        blocVoisins++;
                    }

                    if (y > 0) //pas contre le bord du haut
                    {
                        if (grille[x, y - 1] != null) // il y a un bloc autour du null
                        {
                            blocVoisins++;
                        }
                    }
                    else
                    {
                        blocVoisins++;
                    }

                    if (y < 19 && grille[x, y + 1] != null) // il y a un bloc au dessus du null
                    {
                        blocVoisins++;
                    }
                }

                // Sides are only counted for an empty cell, so a filled cell stays at 0.
                if (blocVoisins == 4) // trou
                {
                    ++valeur[0];

                    // check si il ya des bloc posé sur ce trou
                    for (int i = y + 1; i < 20; i++)
                    {
                        if (grille[x, i] != null)
                        {
                            ++valeur[1];
                        }
                    }
                }
                blocVoisins = 0;
            }
        }
        return valeur;
    }

    /*
     * retourne un tableau d'int nbArete avec
     * [0] = nb d'arete touchant un bloc present
     * [1] = nb d'arete touchant un mur
     * [2] = nb d'arete touchant le sol
     */
    public int[] nbArete(Transform child)
    {
        int[] nbArete = new int[3];

        // ajoute le bloc dans la grille pour simuler la futur grille
        Vector2 pos = round(child.position);
        grille[(int)pos.x, (int)pos.y] = child;


        if ((int)pos.x > 0)
        { // pas contre le mur droit
            if (grille[(int)pos.x - 1, (int)pos.y] != null && grille[(int)pos.x - 1, (int)pos.y].parent != pieceCourante.transform)
            { // il y a un bloc autour de la piece
                nbArete[0] = nbArete[0] + 1;
            }
        }
        else
        { // contre le mur droit
            nbArete[1] = nbArete[1] + 1;
        }

        if ((int)pos.x < 9)
        { // pas contre le mur gauche
            if (grille[(int)pos.x + 1, (int)pos.y] != null && grille[(int)pos.x + 1, (int)pos.y].parent != pieceCourante.transform)
            { // il y a un bloc autour de la piece
                nbArete[0] = nbArete[0] + 1;
            }
        }
        else
        { // contre le mur gauche
            nbArete[1] = nbArete[1] + 1;
        }

        if ((int)pos.y > 0)
        { // pas contre le mur du haut
            if (grille[(int)pos.x, (int)pos.y - 1] != null && grille[(int)pos.x, (int)pos.y - 1].parent != pieceCourante.transform)
            { // il y a un bloc autour de la piece
                nbArete[0] = nbArete[0] + 1;
            }
        }
        else
        { // contre le sol
            nbArete[2] = nbArete[2] + 1;
        }

        // The cell above is only counted when it is a block of another piece.
        if ((int)pos.y < 19 && grille[(int)pos.x, (int)pos.y + 1] != null && grille[(int)pos.x, (int)pos.y + 1].parent != pieceCourante.transform)
        { // pas contre le mur du bas (pour les sol on le test au dessus, car les case supérieur sont evidamment des trou)
          // il y a un bloc autour de la piece
            nbArete[0] = nbArete[0] + 1;
        }

        return nbArete;
    }
}
