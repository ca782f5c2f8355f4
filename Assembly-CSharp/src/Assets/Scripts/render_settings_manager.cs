/*
 * Copies the inspector's skybox and fog values into the global RenderSettings every frame, so
 * edits apply live and override values set elsewhere.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class render_settings_manager : MonoBehaviour
    {
        public Material skybox;
        public Color fog_color;
        public bool fog_enabled;
        public float fog_density;

        // Update is called once per frame
        void Update()
        {
            RenderSettings.skybox = skybox;
            RenderSettings.fogColor = fog_color;
            RenderSettings.fog = fog_enabled;
            RenderSettings.fogDensity = fog_density;
        }
    }
}
