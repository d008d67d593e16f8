/*
 * A self-closing message like the timed message that also runs its child Animators and particle
 * systems. They run only between the end of its opening transition and the start of closing.
 */
using UnityEngine;

public class UIWinMessage : UIWindow
{
    public TextMesh messageText;
    public float duration;

    private ParticleSystem [] win_particles;

    protected override void Start()
    {
        base.Start();

        // All three delays count from Start: effects stop at once, start after transitionInTime,
        // and stop again at the same moment closing begins.
        Invoke("StartClosing", duration + transitionInTime);
        StopParticles();
        Invoke("ActivateParticles", transitionInTime);
        Invoke("StopParticles", duration + transitionInTime);

    }

    public void SetText(string text)
    {
        messageText.text = text;
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        Bounds textBounds = messageText.GetComponentInChildren<TextMesh>().renderer.bounds;
        Bounds spriteBounds = spriteRenderers[0].renderer.bounds; //scale to the background, not the frame

        // Same sizing as the timed message but with 1.5 instead of 1.6, so short text, whose
        // ratios become 0.6, gets a factor of 0.9.
        float w_scale = textBounds.size.x / (spriteBounds.size.x * 2);
        float h_scale = textBounds.size.y / (spriteBounds.size.y * 2);

        if (w_scale < 0.6f)
            w_scale = 0.6f;

        if (h_scale < 0.6f)
            h_scale = 0.6f;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (h_scale < w_scale)
            {
                spriteRenderers[i].transform.localScale = new Vector3(spriteRenderers[i].transform.localScale.x * w_scale * 1.5f,
                                                                      spriteRenderers[i].transform.localScale.y * w_scale * 1.5f,
                                                                      1);
            }
            else
            {
                spriteRenderers[i].transform.localScale = new Vector3(spriteRenderers[i].transform.localScale.x * h_scale * 1.5f,
                                                                      spriteRenderers[i].transform.localScale.y * h_scale * 1.5f,
                                                                      1);
            }
        }
    }

    public void ActivateParticles()
    {
        Animator [] animators = GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = true;
        }
        // The cache is filled only once, on whichever call comes first.
        if(win_particles == null)
            win_particles = GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < win_particles.Length; i++)
        {
            win_particles[i].gameObject.SetActive(true);
            win_particles[i].enableEmission = true;
            win_particles[i].Play();
        }
    }

    public void StopParticles()
    {
        Animator[] animators = GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
        }

        // The first call comes from Start while the particle objects are still active.
        // GetComponentsInChildren skips inactive objects by default, so caching before
        // SetActive(false) is what lets ActivateParticles find them again.
        if (win_particles == null)
            win_particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < win_particles.Length; i++)
        {
            win_particles[i].gameObject.SetActive(false);
            win_particles[i].enableEmission = false;
            win_particles[i].Stop();
        }
    }
}
