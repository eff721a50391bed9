using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Second variant where every piece is placed at once by the search in Update, with no timed
/// falling.
/// </summary>
public class MainV2 : MonoBehaviour
{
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
    public AudioClip bruitageLigne;
    public AudioClip bruitagePiece;
    public AudioClip bruitagegameOver;
    static public Quaternion rotation = Quaternion.identity;
    int score;
    static public Transform[,] grille; // réprésente l'espace de jeu
    static public System.Collections.ArrayList listePiece;
    static public GameObject pieceCourante; // la pièce initiale est la courante et la Suivante est la première pièce saisie dans la file d'attente
    static public GameObject pieceSuivante;

    float time; // pour le délai de temps avant c qu le client joue
    float timeH; // pour le délai de temps avant c que le client puisse de nouveau se déplacer horizontalement

    static Queue filePiece;

    /// <summary>
    /// Assigned but never read here, since there is no gravity step in this variant.
    /// </summary>
    float vitesse; // vitesse initiale où la pièce tombe

    public bool iaAJoue; // si l'IA a choisi ça place pour palcer la pièce courante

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
        pieceSuivante = Instantiate((GameObject)filePiece.Dequeue(), new Vector2(8.96f, 4.48f), Quaternion.identity);

        // Time.timeScale is not reset here, unlike Main.
        vitesse = 0.5f;
    }

    void Update()
    {
        // appelee l'ia
        if (!iaAJoue)
        {
            geneticIA(MainV2.pieceCourante);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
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

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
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
    /// There is no upper bound on y; indexing the grid with y of 20 or more goes out of range.
    /// </summary>
    static public bool estDansLaGrille(Vector2 pos)
    {
        return ((int)pos.x >= 0 && (int)pos.x < 10 && (int)pos.y >= 0);
    }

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
    /// Clear the piece's old cells before writing its new ones so no stale cells are left behind.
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

        // Scans from the bottom up; y is decremented after a clear to check the row that has just
        // moved down.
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
            Destroy(grille[x, y].gameObject);
            grille[x, y] = null;
        }

        // appele du descendage des ligne au dessus
        descendreLignes(y);
    }

    /// <summary>
    /// Going upward moves each block down exactly one cell, both in the grid and on screen.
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
        backgroundGameOver.transform.position += new Vector3(0f, 0f, -3f);
        this.gameObject.GetComponent<AudioSource>().clip = bruitagegameOver;
        this.gameObject.GetComponent<AudioSource>().PlayOneShot(bruitagegameOver);
        Time.timeScale = 0;
    }

    /////////////// IA ///////////////
    public void geneticIA(GameObject pieceCourante)
    {
        // Placements scoring below -1000 are never chosen, so the fallback is column 0 with no
        // rotation.
        double bestScore = -1000;
        int iFinal = 0;
        int rotationFinal = 0;

        for (int rotation = 0; rotation < 4; rotation++)
        {
            for (int i = 0; i < 10; i++) // chaque position de la grille
            {
                pieceCourante.transform.position = new Vector3(i * 0.64f, 10.88f, 0);

                if (positionValide())
                {
                    while (positionValide())
                    {
                        grilleUpdate();
                        pieceCourante.transform.position += new Vector3(0, -0.64f); // descendre la pièce
                    }
                    pieceCourante.transform.position += new Vector3(0, 0.64f);
                    double score = calculScoreIa();
                    // With >=, a later equal score replaces an earlier one.
                    if (score >= bestScore)
                    {
                        bestScore = score;
                        iFinal = i;
                        rotationFinal = rotation;
                    }
                }
            }
            pieceCourante.transform.Rotate(0, 0, 90);
        }
        pieceCourante.transform.position = new Vector3(iFinal * 0.64f, 10.88f, 0);
        pieceCourante.transform.rotation = Quaternion.identity;
        pieceCourante.transform.Rotate(0, 0, rotationFinal * 90);

        // Drops the chosen placement straight to rest instead of waiting for gravity.
        while (positionValide())
        {
            grilleUpdate();
            pieceCourante.transform.position += new Vector3(0, -0.64f); // descendre la pièce
        }

        pieceCourante.transform.position += new Vector3(0, 0.64f); // on remet la piece pour quelle ne soit en dehors du cadre
        grilleUpdate();

        // Rows must be cleared before the spawn test so that a freed spawn is not taken as game
        // over.
        ligneComplete();
        pieceCourante = MainV2.pieceCourante = pieceSuivante;

        pieceCourante.transform.position = new Vector2(3.1999998f, 10.88f);

        if (!positionValide())
        {
            gameOver();
            // Stops the search running again on later frames after the game is over.
            iaAJoue = true;
        }

        // ajouter les  valeurs dans la file d'attente
        int val = UnityEngine.Random.Range(0, 7);
        filePiece.Enqueue(listePiece[val]);

        // instantie la deuxième à partir de la file d'attente
        pieceSuivante = Instantiate((GameObject)filePiece.Dequeue(), new Vector2(8.96f, 4.48f), Quaternion.identity);
    }

    // retourne le score d'un placement retenu comme correc
    public double calculScoreIa()
    {
        // calcule le nombre de ligne clear
        int[] nbTrou = this.nbTrou();
        // Computed with the trial piece already in the grid.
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
            grille[(int)pos.x, (int)pos.y] = child;

            // calcule la hauteur de la piece qui est colorée
            scoreHauteurPiece += MainV2.scoreHauteur * pos.y;

            // calcule la malus propre a chaque arete du bloc
            int[] scoreNbArete = nbArete(child);
            scoreNbAreteBloc += scoreNbArete[0] * MainV2.scoreAreteBloc;
            scoreNbAreteMur += scoreNbArete[1] * MainV2.scoreAreteMur;
            scoreNbAreteSol += scoreNbArete[2] * MainV2.scoreAreteSol;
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

        // An empty cell counts as a hole when a block is above it and each other side is a block or
        // the edge of the grid.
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

        if ((int)pos.y < 19 && grille[(int)pos.x, (int)pos.y + 1] != null && grille[(int)pos.x, (int)pos.y + 1].parent != pieceCourante.transform)
        { // pas contre le mur du bas (pour les sol on le test au dessus, car les case supérieur sont evidamment des trou)
          // il y a un bloc autour de la piece
            nbArete[0] = nbArete[0] + 1;
        }

        return nbArete;
    }
}
