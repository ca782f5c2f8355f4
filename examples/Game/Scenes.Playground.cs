// The host's playground: an area of the challenge levels (x 40..80, z -10..30) with what the player's mechanics meet.
using Assets.Scripts;
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        /* (Playground) A floor (top at y 0, z up to 26) with a wall to wall-jump against, a row of powerups (z 4) and of
           coins (z 0), an idle enemy, a lethal block, an instadeath wall, the four hazards flush at the floor's far edge
           (z 26.5), a debug body (Controller) with the zone that deletes it, and the scenery scripts */
        static void Playground()
        {
            Box(Make("Floor"), new Vector3(60, -0.5f, 8), new Vector3(40, 1, 36));
            Box(Make("Wall"), new Vector3(50, 3, 20), new Vector3(6, 6, 1));
            for (int i = 0; i < Prefabs.powerups.Length; i++)
            {
                Object.Instantiate(Prefabs.powerups[i], new Vector3(44 + 2 * i, 0.9f, 4), Quaternion.identity);
            }
            for (int i = 0; i < 5; i++)
            {
                Object.Instantiate(Prefabs.coin, new Vector3(44 + 2 * i, 0.9f, 0), Quaternion.identity);
            }
            for (int i = 0; i < Prefabs.hazards.Length; i++)
            {
                Object.Instantiate(Prefabs.hazards[i], new Vector3(58 + 4 * i, 0.1f, 26.5f), Quaternion.identity);
            }
            // the enemy 1.2 m tall, low enough for one jump to land on it
            Object.Instantiate(Prefabs.enemy, new Vector3(64, 0, 10), Quaternion.identity).transform.localScale = new Vector3(1, 0.75f, 1);
            Box(Make("Lethal", null, "Lethal"), new Vector3(70, 0.5f, 4), Vector3.one);
            Box(Make("Instadeath"), new Vector3(76, 1.5f, 4), new Vector3(1, 3, 4)).gameObject.AddComponent<Instadeath>();

            GameObject body = Make("Debug Body");
            body.transform.position = new Vector3(72, 0.5f, 16);
            Box(body, Vector3.zero, Vector3.one);
            body.AddComponent<Rigidbody>();
            body.AddComponent<Controller>().speed = 0.05f;
            Box(Make("Delete Zone"), new Vector3(78, 1, 16), new Vector3(2, 2, 4), true).gameObject.AddComponent<DeleteItems>();

            GameObject scenery = Make("Scenery");
            scenery.transform.position = new Vector3(60, 0, 28);
            Material sky = new Material("Skybox");
            Color fog = new Color(0.3f, 0.3f, 0.4f);
            Assets.Scripts.render_settings_manager level = scenery.AddComponent<Assets.Scripts.render_settings_manager>();
            (level.skybox, level.fog_color, level.fog_enabled, level.fog_density) = (sky, fog, true, 0.02f);
            render_settings_manager theme = scenery.AddComponent<render_settings_manager>();
            (theme.skybox_t1, theme.fog_color_t1, theme.fog_enabled_t1, theme.fog_density_t1) = (sky, fog, true, 0.02f);
            scenery.AddComponent<TestListener>();
            scenery.AddComponent<TestTile>();
        }
    }
}
