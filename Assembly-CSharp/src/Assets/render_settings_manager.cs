/*
 * Writes the inspector-set skybox and fog values into the global RenderSettings every frame,
 * overriding changes made elsewhere.
 */
using UnityEngine;

public class render_settings_manager : MonoBehaviour {
    public Material skybox_t1;
    public Color fog_color_t1;
    public bool fog_enabled_t1;
    public float fog_density_t1;

    private void Update() {
        RenderSettings.skybox = skybox_t1;
        RenderSettings.fogColor = fog_color_t1;
        RenderSettings.fog = fog_enabled_t1;
        RenderSettings.fogDensity = fog_density_t1;
    }

}
