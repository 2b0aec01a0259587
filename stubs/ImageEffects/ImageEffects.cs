// Stand-in for Unity's Standard Assets image effects used by the battle camera: they keep their values and draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class FastMobileBloom : MonoBehaviour
    {
        public float intensity = 0.5f;
    }

    public class NoiseAndScratches : MonoBehaviour
    {
        public float grainIntensityMax = 0.2f;
        public float scratchIntensityMax = 0.25f;
    }
}
