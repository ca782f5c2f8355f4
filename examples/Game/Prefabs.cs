// The host's placeholder prefabs (assets in no scene) and the Addressables keys the scripts load.
// Geometry: a unit is a cell; floors have their top at y = 0 in their own space unless said otherwise.
using Cinemachine;
using Powerups;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    public static class Prefabs
    {
        // the characters of the character menu, by index (PlayerPrefs "currentCharacter")
        public static GameObject[] characters;
        public static GameObject enemy, coin;
        public static GameObject[] powerups, hazards;

        /* (Register) Builds the prefabs and registers their Addressables keys */
        public static void Register()
        {
            characters = new GameObject[7];
            for (int i = 0; i < characters.Length; i++)
            {
                characters[i] = Player("Character" + (i + 1));
            }
            enemy = Enemy();
            coin = Pickup("Coin", "Collectible");
            coin.AddComponent<Rotate>().speed = 90;
            powerups = new GameObject[]
            {
                Powerup("Kill Enemy", PowerupKind.KillEnemy), Powerup("Double Jump", PowerupKind.DoubleJump),
                Powerup("Wall Jump", PowerupKind.WallJump), Powerup("Health", PowerupKind.Health),
                Powerup("Full Health", PowerupKind.FullHealth), Powerup("Max Health", PowerupKind.MaxHealth)
            };
            hazards = new GameObject[]
            {
                Hazard<SlowHazard>("Slow Hazard"), Hazard<NoJumpHazard>("NoJump Hazard"),
                Hazard<SlipperyHazard>("Slippery Hazard"), Hazard<FallHazard>("Fall Hazard")
            };
            UnityHost.AddAddressable("Enemy", enemy);
            UnityHost.AddAddressable("Coin", coin);
            UnityHost.AddAddressable("Powerup", powerups);
            UnityHost.AddAddressable("Hazard", hazards);
            foreach (string effect in new[] { "LevelClearPFX", "DeathPFX", "HurtPFX", "CoinPickupPFX", "PowerUpPickupPFX", "CheckpointPFX" })
            {
                UnityHost.AddAddressable(effect, Particle(effect));
            }
        }

        /* (Player) A character: controller (pivot 0.1 above its soles), movement, health, collector, powerups, hazards,
           checkpoints, the powerup effects, the shadow and the virtual camera that follows and looks at it */
        public static GameObject Player(string name)
        {
            GameObject player = UnityHost.Prefab(name);
            player.tag = "Player";
            CharacterController controller = player.AddComponent<CharacterController>();
            controller.center = new Vector3(0, 0.9f, 0);
            controller.height = 2f;
            controller.radius = 0.4f;
            player.AddComponent<player_1_move_input>();
            player.AddComponent<HealthSystem>();
            player.AddComponent<Collector>();
            player.AddComponent<PowerupStateMachine>();
            player.AddComponent<DetectHazard>();
            player.AddComponent<CheckpointSystem>();
            player.AddComponent<IgnoreFootEvents>();
            foreach (string effect in new[] { "kill", "doubleJump", "wallJump" })
            {
                GameObject particle = UnityHost.Prefab(effect, player.transform);
                particle.AddComponent<ParticleSystem>();
                particle.SetActive(false);
            }
            UnityHost.Prefab("Shadow", player.transform).AddComponent<shadow_placer>();
            CinemachineVirtualCamera view = UnityHost.Prefab("View", player.transform).AddComponent<CinemachineVirtualCamera>();
            view.LookAt = player.transform;
            view.Follow = player.transform;
            view.AddCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0, 3, -6);
            return player;
        }

        /* (Enemy) An enemy: nav agent, animator, solid body, and the smoke it appears and vanishes in */
        public static GameObject Enemy()
        {
            GameObject enemy = UnityHost.Prefab("Enemy");
            enemy.tag = "Enemy";
            enemy.AddComponent<Animator>();
            enemy.AddComponent<NavMeshAgent>();
            Scenes.Box(enemy, new Vector3(0, 0.8f, 0), new Vector3(0.8f, 1.6f, 0.8f));
            enemy.AddComponent<EnemyController>();
            GameObject smoke = UnityHost.Prefab("FX_Smoke_Black_Small_01", enemy.transform);
            smoke.AddComponent<ParticleSystem>();
            smoke.SetActive(false);
            return enemy;
        }

        /* (Pickup) A small trigger with the given tag, floating at its pivot */
        public static GameObject Pickup(string name, string tag)
        {
            GameObject pickup = UnityHost.Prefab(name);
            pickup.tag = tag;
            Scenes.Box(pickup, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f), true);
            return pickup;
        }

        public static GameObject Powerup(string name, PowerupKind kind)
        {
            GameObject powerup = Pickup(name, "Powerup");
            powerup.AddComponent<PowerupPickup>().kind = kind;
            return powerup;
        }

        /* (Hazard) A floor cell tagged Hazard carrying the hazard's script; its top 0.1 below its pivot, flush with the floors */
        public static GameObject Hazard<T>(string name) where T : Component
        {
            GameObject hazard = UnityHost.Prefab(name);
            hazard.tag = "Hazard";
            Scenes.Box(hazard, new Vector3(0, -0.6f, 0), Vector3.one);
            hazard.AddComponent<T>();
            return hazard;
        }

        /* (Particle) A blank particle effect */
        public static GameObject Particle(string name)
        {
            GameObject particle = UnityHost.Prefab(name);
            particle.AddComponent<ParticleSystem>();
            return particle;
        }
    }
}
