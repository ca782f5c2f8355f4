/*
 * Static scene name, readable and writable from anywhere, surviving scene loads.
 */
using UnityEngine;

public static class LoadingData
{
    public static string sceneToLoad;
}
