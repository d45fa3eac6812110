// Stand-in for Unity Standard Assets' image effects (part of the renderer, not rebuilt): components that can only be switched on and off.
namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : UnityEngine.MonoBehaviour { }

    public class Tonemapping : UnityEngine.MonoBehaviour { }

    public class ScreenOverlay : UnityEngine.MonoBehaviour { }
}
