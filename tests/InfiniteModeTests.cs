/*
 * Drives the maze mode from the Loader scene. LoadMaze sets the scene to load, opens the Loader
 * and steps until the Loader object is gone and the Canvas is active, recording the Loader's
 * progress text on each step. Tiles lists LevelBuilder's child tiles, leaving out enemies. The
 * first test checks the built maze, its tile seams and LevelBuilder's tile table; the second
 * checks that the end tile rebuilds the maze and that Continue reloads the scene. Both read
 * private LevelBuilder fields by reflection, so those field names cannot be changed without
 * changing the tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using TileGeneratorSubSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class InfiniteModeTests
    {
        // From the Loader to the maze shown; the progress texts the Loader showed on the way
        static List<string> LoadMaze()
        {
            List<string> progress = new List<string>();
            LoadingData.sceneToLoad = "InfiniteMode";
            SceneManager.LoadScene("Loader");
            UnityHost.Step();
            Assert.True(UnityHost.RunUntil(() =>
            {
                GameObject loader = GameObject.Find("Loader");
                // Once the Loader is gone the null-conditional adds null, which the progress
                // checks ignore.
                progress.Add(loader?.GetComponent<Loader>().progress.text);
                return loader == null && Play.Find("Canvas").activeSelf;
            }, 10));
            return progress;
        }

        static Transform[] Tiles() => Object.FindObjectOfType<LevelBuilder>().transform.Cast<Transform>().Where(t => t.name != "Enemy(Clone)").ToArray();

        [Fact]
        public void MazeIsBuiltBesideTheLoaderThenTheLoaderUnloads()
        {
            Play.Fresh();
            List<string> progress = LoadMaze();

            Assert.Contains("5%", progress);
            Assert.Contains("27.8%", progress);
            Assert.Equal(new Vector3(40, 0, 40), Play.Player.transform.position);
            Assert.Equal("Character1(Clone)", Play.Player.name);
            Transform[] tiles = Tiles();
            // A 5 x 5 maze gives 25 tiles spaced 10 units apart: End at the origin, Start at (40,
            // 0, 40) where the player stands, and the other 23 named after their cell, position /
            // 10.
            Assert.Equal(25, tiles.Length);
            Assert.Equal(Vector3.zero, tiles.Single(t => t.name == "End(Clone)").position);
            Assert.Equal(new Vector3(40, 0, 40), tiles.Single(t => t.name == "Start(Clone)").position);
            Assert.Equal(23, tiles.Count(t => t.name == $"tile: {t.position.x / 10}, {t.position.z / 10}"));
            // every two neighbouring tiles agree on their shared side: floor meets floor, wall meets wall
            Dictionary<(float, float), string> pieces = tiles.SelectMany(t => t.Cast<Transform>())
                .Where(p => p.name == "Wall(Clone)" || p.name == "Floor(Clone)").ToDictionary(p => (p.position.x, p.position.z), p => p.name);
            foreach (var ((x, z), piece) in pieces)
            {
                // A piece with x = 10k + 4.5 lies on a tile's right border; the piece 1 unit
                // further, at 10k + 5.5, lies on the next tile's left border, and both must be
                // floor or both wall. The z check does the same for top borders.
                if ((x - 4.5f) % 10 == 0 && pieces.TryGetValue((x + 1, z), out string right))
                {
                    Assert.Equal(piece, right);
                }
                if ((z - 4.5f) % 10 == 0 && pieces.TryGetValue((x, z + 1), out string top))
                {
                    Assert.Equal(piece, top);
                }
            }
            Assert.Equal("InfiniteMode", SceneManager.GetActiveScene().name);
            Assert.False(SceneManager.GetSceneByName("Loader").IsValid());
            Assert.True(Play.Find("Timer").activeSelf);
            UnityHost.Step();
            // The nav mesh counts as built after one more step.
            Assert.True(UnityHost.NavMeshBuilt);   // once the start and end tiles stand
            Assert.Equal(3, Object.FindObjectsOfType<EnemyController>().Count(e => e.state is EnemyCruiseState));

            // every entry of LevelBuilder's tile table opens the sides of its index, Top + 2 Right + 4 Bottom + 8 Left
            // (the maze above rarely holds the indices 3, 4 and 8)
            var table = (Dictionary<int, LevelBuilder.TileInfo>)typeof(LevelBuilder).GetField("tiles", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Object.FindObjectOfType<LevelBuilder>());
            // The layout is read as [x, y] with y = 9 at the top, and a non-negative cell at a
            // side's middle counts as open; for example index 10 must open Right (2) and Left (8)
            // only.
            TileGenerator generator = new TileGenerator(10, 10, 3);
            foreach (var (index, tile) in table)
            {
                generator.CreateTile(tile.Type, tile.Rotation, false);
                int[,] t = generator.layout;
                Assert.Equal(index, (t[5, 9] >= 0 ? 1 : 0) + (t[9, 5] >= 0 ? 2 : 0) + (t[5, 0] >= 0 ? 4 : 0) + (t[0, 5] >= 0 ? 8 : 0));
            }
        }

        [Fact]
        public void EndTileResetsTheMazeAndContinueLoadsANewOne()
        {
            Play.Fresh();
            LoadMaze();
            // A tile from the first maze is kept so its destruction can be checked after the
            // rebuild.
            Transform oldTile = Tiles()[0];
            var noPlatforms = (List<System.Tuple<int, int>>)typeof(LevelBuilder).GetField("noPlatforms", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Object.FindObjectOfType<LevelBuilder>());
            // A copy of the list is taken because the field's list object stays the same and only
            // its entries change.
            var firstMaze = noPlatforms.ToList();
            // The player is put on the End tile at the origin and walks toward negative z for half
            // a second.
            Play.Player.transform.position = new Vector3(0, 0, 4.5f);
            Play.Command("hold Vertical=-1 0.5");

            Assert.True(Play.Find("InGameMenu/ContinueMenu").activeSelf);
            // Reaching the end opens the continue menu, puts the player back at the start raised
            // to y = 1 and stops time, and the old tiles are destroyed; 25 new tiles and 3
            // cruising enemies follow within a second.
            Assert.Equal(new Vector3(40, 1, 40), Play.Player.transform.position);
            Assert.Equal(0, Time.timeScale);
            Assert.True(oldTile == null);
            Assert.True(UnityHost.RunUntil(() => Tiles().Length == 25, 1));
            Assert.True(UnityHost.RunUntil(() => Object.FindObjectsOfType<EnemyController>().Count(e => e.state is EnemyCruiseState) == 3, 1));
            // The entries are compared by reference, so any entry left over from the first maze's
            // list fails the test.
            Assert.DoesNotContain(noPlatforms, spot => firstMaze.Any(first => ReferenceEquals(first, spot)));   // cells without platforms: the new maze's only

            LevelBuilder builder = Object.FindObjectOfType<LevelBuilder>();
            // The log is cleared so the Loader check below refers only to this Continue.
            Play.Log.Clear();
            Play.Command("click InGameMenu Continue");
            LoadMaze();
            // The old builder being destroyed shows Continue reloaded the scene instead of
            // rebuilding the maze in place.
            Assert.True(builder == null);
            Assert.Empty(Play.StaleHandlers());
            Assert.Contains("Scene loaded: Loader", Play.Log);
            Assert.Equal(25, Tiles().Length);
            Assert.Equal(new Vector3(40, 0, 40), Play.Player.transform.position);
            Assert.Equal(1, Time.timeScale);
        }
    }
}
