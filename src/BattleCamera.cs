/*
 * Shakes the camera and ramps up screen effects for a fixed time after NuclearBoomb. That call
 * sets a 6-second timer and raises isShake. Each frame, Update jitters the local position around
 * the one captured in Start and, if both effect components exist, raises bloom, scratch and grain
 * by the elapsed time. When the timer runs out, it snaps back, sets bloom to 0.5 and the noise
 * maxima to 0, and clears isShake.
 */
using UnityStandardAssets.ImageEffects;
using UnityEngine;

public class BattleCamera : MonoBehaviour
{
    private bool isShake;
    private FastMobileBloom fastBloom;
    private NoiseAndScratches noise;

    private Transform camTransform;

    // How long the object should shake for.
    private float shake;

    // Amplitude of the shake. A larger value shakes the camera harder.
    private float shakeAmount = 2f;
    private float decreaseFactor = 1.0f;

    Vector3 originalPos;

    void Start()
    {
        camTransform = transform;
        originalPos = camTransform.localPosition;
        fastBloom = this.GetComponent<FastMobileBloom>();
        noise = this.GetComponent<NoiseAndScratches>();
    }

    void Update()
    {
        if (isShake)
        {
            if (shake > 0)
            {
                camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
                if (fastBloom != null && noise != null)
                {
                    fastBloom.intensity += Time.deltaTime * decreaseFactor;
                    noise.scratchIntensityMax += Time.deltaTime * decreaseFactor;
                    noise.grainIntensityMax += Time.deltaTime * decreaseFactor;
                }
                // With decreaseFactor 1, six seconds of shake raise bloom intensity by about 6
                // before the reset.
                shake -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shake = 0f;
                camTransform.localPosition = originalPos;
                CameraPostProcessEffect(false);
                if (fastBloom != null && noise != null)
                {
                    fastBloom.intensity = 0.5f;
                    noise.scratchIntensityMax = 0;
                    noise.grainIntensityMax = 0;
                }
            }
        }
    }

    public void NuclearBoomb()
    {
        shake = 6f;
        CameraPostProcessEffect(true);
    }

    void CameraPostProcessEffect(bool flag)
    {
        isShake = flag;
    }
}
