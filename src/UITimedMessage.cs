/*
 * A message window that closes itself once duration has passed after its opening transition, and
 * sizes its sprites to fit the text.
 */
using UnityEngine;

public class UITimedMessage : UIWindow
{
    public TextMesh messageText;
    public float duration;

    protected override void Start()
    {
        base.Start();

        // Scheduled in Start, so a duration the caller sets right after creation is already in
        // place.
        Invoke("StartClosing", duration + transitionInTime);

    }

    public void SetText(string text)
    {
        messageText.text = text;
        SpriteRenderer [] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        Bounds textBounds = messageText.GetComponentInChildren<TextMesh>().renderer.bounds;
        Bounds spriteBounds = spriteRenderers[0].renderer.bounds; //scale to the background, not the frame

        // Each ratio is floored at 0.6, and the larger one times 1.6 multiplies every sprite's
        // scale. Text at 0.3 and 0.2 of twice the background gives 0.6 for both, so the factor is
        // 0.96.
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
                spriteRenderers[i].transform.localScale = new Vector3(spriteRenderers[i].transform.localScale.x * w_scale * 1.6f,
                                                                      spriteRenderers[i].transform.localScale.y * w_scale * 1.6f,
                                                                      1);
            }
            else
            {
                spriteRenderers[i].transform.localScale = new Vector3(spriteRenderers[i].transform.localScale.x * h_scale * 1.6f,
                                                                      spriteRenderers[i].transform.localScale.y * h_scale * 1.6f,
                                                                      1);
            }
        }


    }

}
