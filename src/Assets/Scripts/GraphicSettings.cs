/*
 * Applies one of three graphics presets read from the GraphicsLevel PlayerPref, toggling
 * tonemapping and screen overlay and setting far clip distance, antialiasing and texture limit.
 * SetGraphics runs at Start and is public, so calling it again reapplies the stored level.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GraphicSettings : MonoBehaviour
{
    public Antialiasing antialiasing;
    public Tonemapping tone;
    public ScreenOverlay overlay;

    void Start()
    {
        SetGraphics();
    }

    public void SetGraphics()
    {
        // A missing key reads as 0, the lowest preset; other values change nothing.
        if (PlayerPrefs.GetInt("GraphicsLevel") == 0)
        {

        tone.enabled = false;
        overlay.enabled = false;
        Camera.main.farClipPlane = 300;
        QualitySettings.antiAliasing = 0;
            // A limit of 1 drops the top mip level, halving texture resolution.
            QualitySettings.masterTextureLimit = 1;
        }

        if (PlayerPrefs.GetInt("GraphicsLevel") == 1)
        {

            tone.enabled = false;
            overlay.enabled = false;
            Camera.main.farClipPlane = 400;
        QualitySettings.antiAliasing = 0;
            QualitySettings.masterTextureLimit = 0;
        }

        if (PlayerPrefs.GetInt("GraphicsLevel") == 2)
        {
            tone.enabled = true;
            overlay.enabled = false;
            Camera.main.farClipPlane = 400;
            QualitySettings.antiAliasing = 2;
            QualitySettings.masterTextureLimit = 0;
        }
    }
}
