using TileGeneratorSubSystem;
using UnityEngine;

/**
 * Used only to test ai building
 * */
public class TestTile : MonoBehaviour
{
    public string type;
    static float fitness = System.Single.MinValue;
    static int[,] bestTile;
    static int[,] tile;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    public void Generate()
    {
        // Seed -1 gives a time-seeded Random. No theme is set, so the built tile has no pieces and
        // only the layout is used.
        TileGenerator generator = new TileGenerator(10, 10, -1);
        generator.CreateTile("TileLine", 0, true);
        tile = generator.layout;
        Debug.Log(PrintTile(tile));
    }

    string PrintTile(int[,] tile)
    {
        string str = "";
        for(int i = 0; i < tile.GetLength(0); i++)
        {
            for(int j = 0; j < tile.GetLength(1); j++)
            {
                // Only non-negative cells get a leading space, so "-1" and " 0" are both two
                // characters and the columns line up. Each printed row is one x.
                if(tile[i, j] != -1)
                str += " ";
                str += tile[i, j];
            }
            str += "\n";
        }
        return str;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
