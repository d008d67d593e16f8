/*
 * A button with a text label that gives press feedback. On down it grows by 0.1 on x and y, swaps
 * to downSprite or tints its sprite gray, and turns the text white. Release and cancel undo all of
 * that, and only release plays the click sound and raises OnPress. SetText shrinks the label to
 * fit the button sprite.
 */
using UnityEngine;

public class UITextButton : UIButton
{
    public TextMesh buttonText;

    private Color oldColor;

    protected override void Awake()
    {
        base.Awake();

        if (buttonText == null)
        {
            // Finds only a direct child named Text; without one, buttonText stays null and every
            // text step is skipped.
            Transform textTransform = transform.FindChild("Text");
            if (textTransform != null)
            {
                buttonText = textTransform.gameObject.GetComponent<TextMesh>();
            }
        }
    }

    public void SetText(string text)
    {
        if (buttonText != null)
        {
            buttonText.text = text;

            SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                Bounds textBounds = buttonText.renderer.bounds;
                Bounds spriteBounds = spriteRenderer.renderer.bounds;

                float w_scale = spriteBounds.size.x / (textBounds.size.x * 1.2f); //leave a margin so it wont overlap edge
                float h_scale = spriteBounds.size.y  / (textBounds.size.y * 1.2f);
            
                // Uses the tighter fit and only ever shrinks, multiplying the current scale, so
                // repeated calls compound. Example: a sprite 2 wide and 1 tall with text 2.5 wide
                // and 0.5 tall gives 0.667 and 1.667, so the label is scaled by 0.667.
                float scale = w_scale;
                if (h_scale < scale)
                    scale = h_scale;

                if (scale < 1)
                    buttonText.transform.localScale = buttonText.transform.localScale * scale;
            }
            
            
        }
    }

    public override void OnPressed()
    {
        // The undo runs only after an OnDown, so the scale never drops below its starting value;
        // the sound and OnPress fire either way.
        if (down)
        {
            down = false;
            // The 0.1 step undoes the growth added in OnDown.
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f,
                                                        gameObject.transform.localScale.y - 0.1f,
                                                        1);

            SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                if (upSprite != null)
                    spriteRenderer.sprite = upSprite;
                else
                    spriteRenderer.color = Color.white;
            }

            if (buttonText != null)
                buttonText.color = oldColor;
        }

        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.button_sfx);

        if (null != OnPress)
            OnPress();
    }

    public override void OnDown()
    {
        // The guard keeps repeated down calls from growing the button twice, and the text color
        // saved here is what release and cancel restore.
        if (!down)
        {
            down = true;
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x + 0.1f,
                                                        gameObject.transform.localScale.y + 0.1f,
                                                        1);

            SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                if (downSprite != null)
                    spriteRenderer.sprite = downSprite;
                else
                    spriteRenderer.color = Color.gray;
            }

            if (buttonText != null)
            {
                oldColor = buttonText.color;
                buttonText.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Reverts the down state like OnPressed, but plays no sound and raises no event.
    /// </summary>
    public override void OnCancel()
    {
        if (down)
        {
            down = false;
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f,
                                                        gameObject.transform.localScale.y - 0.1f,
                                                        1);

            SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                if (upSprite != null)
                    spriteRenderer.sprite = upSprite;
                else
                    spriteRenderer.color = Color.white;
            }

            if (buttonText != null)
                buttonText.color = oldColor;
        }
    }
}
