using UnityEngine;
using Random = System.Random;

/* The Theme holds what a lane of one look is built from: its start, portal and middle modules,
 * the floor under each module, and the enemy and collectible prefabs
 */
[CreateAssetMenu(menuName = "Theme")]
public class Theme : ScriptableObject
{
    public Module startModule;
    public Module portalModule;
    public Module[] modules;
    public GameObject floor;
    public GameObject enemyPrefab;
    public GameObject collectiblePrefab;

    /// <summary>
    /// One generator per asset, so successive picks continue one sequence.
    /// </summary>
    Random rng = new Random();

    //One of the theme's middle modules at random
    public Module GetModule()
    {
        // Next(Length) gives 0 to Length - 1, so any module can come up; an empty array throws.
        return modules[rng.Next(modules.Length)];
    }
}
