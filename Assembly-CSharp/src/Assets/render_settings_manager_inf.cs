/*
 * Applies one of three inspector-configured skybox and fog themes to the global RenderSettings
 * every frame. The theme is chosen by a static index that setTheme changes from anywhere.
 */
using UnityEngine;

public class render_settings_manager_inf : MonoBehaviour {
    public Material skybox_0;
    public Color fog_color_0;
    public bool fog_enabled_0;
    public float fog_density_0;

    public Material skybox_1;
    public Color fog_color_1;
    public bool fog_enabled_1;
    public float fog_density_1;

    public Material skybox_2;
    public Color fog_color_2;
    public bool fog_enabled_2;
    public float fog_density_2;

    /// <summary>
    /// Static, so all instances share one theme. It is 0 until setTheme is called.
    /// </summary>
    private static int cur_theme;

    private void Update() {
        switch (cur_theme) {
            case 0:
                RenderSettings.skybox = skybox_0;
                RenderSettings.fogColor = fog_color_0;
                RenderSettings.fog = fog_enabled_0;
                RenderSettings.fogDensity = fog_density_0;
                break;
            case 1:
                RenderSettings.skybox = skybox_1;
                RenderSettings.fogColor = fog_color_1;
                RenderSettings.fog = fog_enabled_1;
                RenderSettings.fogDensity = fog_density_1;
                break;
            case 2:
                RenderSettings.skybox = skybox_2;
                RenderSettings.fogColor = fog_color_2;
                RenderSettings.fog = fog_enabled_2;
                RenderSettings.fogDensity = fog_density_2;
                break;
            // Any value other than 1 or 2, including negatives, falls back to theme 0.
            default:
                RenderSettings.skybox = skybox_0;
                RenderSettings.fogColor = fog_color_0;
                RenderSettings.fog = fog_enabled_0;
                RenderSettings.fogDensity = fog_density_0;
                break;
        }
    }

    /// <summary>
    /// Takes effect on the next Update of any instance. No range check is made here.
    /// </summary>
    public static void setTheme(int theme) {
        cur_theme = theme;
    }

}
