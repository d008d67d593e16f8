/*
 * Animates a horizontal bar toward a target fill fraction: SetPercent stores the target, and
 * FixedUpdate eases the shown value toward it. Each step shrinks the bar's width and its texture's
 * x-scale by the same factor and scales the attached particle effects with it. Both values start
 * at 0.01, so nothing changes until SetPercent passes a different value.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    private float displayedPercent = 0.01f;
    private float targetPercent = 0.01f;


    private Vector3 defaultScale;

    public ParticleSystem starParticles = null;
    private float particleFullEmission = 0;

    public ParticleSystem starParticles2 = null;
    public float progressBarEmitterWidth = 12f;

    void Awake()
    {
        // Cached before any scaling, so widths are always a fraction of the original.
        defaultScale = transform.localScale;
        if (starParticles != null)
        {
            particleFullEmission = starParticles.emissionRate;
        }

        renderer.material.shader = Shader.Find("Particles/Alpha Blended");
    }

    public void SetPercent(float value)
    {
        if (displayedPercent != value)
        {
            targetPercent = value;

            if (starParticles2 != null)
            {
                if (targetPercent < 0.05f)
                {
                    starParticles2.enableEmission = false;
                }
                else
                {
                    starParticles2.enableEmission = true;
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (displayedPercent != targetPercent)
        {
            // Closes 10% of the gap per fixed step; going from 0.01 toward 1, the first step gives
            // 0.109.
            displayedPercent = Mathf.Lerp(displayedPercent, targetPercent, 0.1f);

            SpriteRenderer sr = GetComponent<SpriteRenderer>();

            sr.materials[0].SetTextureScale("_MainTex", new Vector2(displayedPercent, 1f));
            transform.localScale = new Vector3(defaultScale.x * displayedPercent, defaultScale.y, defaultScale.z);

            if (starParticles != null)
            {
                starParticles.emissionRate = particleFullEmission * displayedPercent;
            }

            if (starParticles2 != null)
            {
                // Lifetime tracks the fill: at the default width of 12, a half-full bar gives 6.
                starParticles2.startLifetime = displayedPercent * progressBarEmitterWidth;
            }
        }
    }


    public void PrepareForBoardMovement()
    {
        if (starParticles != null)
        {
            starParticles.simulationSpace = ParticleSystemSimulationSpace.Local;
        }
    }
}
