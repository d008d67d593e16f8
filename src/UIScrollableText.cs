/*
 * A scrolling text panel: a second camera renders only a region around the panel's back sprite,
 * and the text container moves vertically behind it. Each frame, while the window is on top,
 * several inputs are handled. Touch drags move the text. A press and drag on the scroll bubble, or
 * a click on the bar, moves the bubble and the text with it. Otherwise the bubble is repositioned
 * to match the text. Both mappings are linear between a top-aligned and a bottom-aligned text
 * position.
 */
using UnityEngine;

public class UIScrollableText : UIInteractiveWindow
{
    public float width;
    public float height;

    public Camera scrollCamera;
    public GameObject textContainer;
    public GameObject scrollBubble;
    public GameObject scrollBar;
    public GameObject backSprite;
    
    private Vector3 lastTouchPos;
    private bool bubble_grabbed;
    private bool click_on_bar;
    /// <summary>
    /// Travel range of the bubble's centre, which is the bar height minus the bubble height;
    /// recomputed in SetCameraViewPort.
    /// </summary>
    public float bar_height;

    protected override void Start()
    {
        base.Start();
        SetCameraViewPort();
    }

    public void SetText(string text)
    {
        textContainer.GetComponentInChildren<TextMesh>().text = text;
    }

    /// <summary>
    /// Drag handling runs before the bubble sync, so the bubble reflects this frame's text
    /// position.
    /// </summary>
    protected override void Update()
    {
        if (!onTop)
            return;

        UpdateDrag();
        UpdateScrollBubble();
        base.Update();
        SetCameraViewPort();
    }

    /// <summary>
    /// Runs only when the screen size changed. Example: with orthographicSize 5 on a 1920x1080
    /// screen, camH is 10 and camW is about 17.78. Against the landscape sizes that gives 1.072 and
    /// 0.804, and the smaller, 0.804, is used for both axes.
    /// </summary>
    public override void ScaleToScreen()
    {
        if (oldScreenWidth != Screen.width || oldScreenHeight != Screen.height)
        {

            float goalW, goalH;
            if (Screen.width > Screen.height)
            {
                goalW = 16.588800f;
                goalH = 12.4416f;
            }
            else
            {
                goalW = 11.0592f;
                goalH = 14.7456f;
            }
            float camH = (Camera.main.orthographicSize * 2);
            float camW = (camH / Screen.height) * Screen.width;

            float scaleWidth = camW / goalW;
            float scaleHeight = camH / goalH;
            float scale = (scaleWidth < scaleHeight ? scaleWidth : scaleHeight);

            transform.localScale = new Vector3(scale, scale, 1f);
            x_scale = transform.localScale.x;
            y_scale = transform.localScale.y;

            // On the first fit, when the base class's scale flag is set, the panel starts at one
            // tenth of its size and tweens to full size over transitionInTime.
            if (oldScreenWidth == -1 && oldScreenHeight == -1 && this.scale)
            {
                transform.localScale = new Vector3(x_scale / 10f, y_scale / 10f, 1f);
                iTween.ScaleTo(gameObject, new Vector3(x_scale, y_scale, 1), transitionInTime);
            }

            oldScreenWidth = Screen.width;
            oldScreenHeight = Screen.height;
        }
    }

    protected virtual float GetTextHeight()
    {
        return textContainer.GetComponentInChildren<TextMesh>().renderer.bounds.size.y;
    }
    /// <summary>
    /// Presses and drags first go through UpdateBar, and only events it doesn't claim scroll the
    /// text. A press just records the world anchor, so the next drag moves the text by the
    /// pointer's vertical change.
    /// </summary>
    private void UpdateDrag()
    {
        UIInputEvent down_event = UIInputManager.Instance.GetDownEvent();
        if (down_event != null)
        {
            if (!UpdateBar(down_event))
                lastTouchPos = Camera.main.ScreenToWorldPoint(down_event.position);
        }
        else
        {
            UIInputEvent drag_event = UIInputManager.Instance.GetDragEvent();
            if (drag_event != null)
            {
                if (!UpdateBar(drag_event))
                {
                    Vector3 delta = Camera.main.ScreenToWorldPoint(drag_event.position) - lastTouchPos;
                    lastTouchPos = Camera.main.ScreenToWorldPoint(drag_event.position);

                    textContainer.transform.position = new Vector3(textContainer.transform.position.x,
                                                                   textContainer.transform.position.y + delta.y,
                                                                   textContainer.transform.position.z);

                    // calculeaza text bot y maxim si text top y minim
                    float text_min_y = ( textContainer.transform.position.y - GetTextHeight() );
                    // The two clamps keep the text's top between the panel top and the point where
                    // the text's bottom meets the panel bottom. Example: a panel at y 0 with
                    // height 10 and text height 25 keeps the top between 5 and 20. With text
                    // height 4, the first clamp caps the top at -1 and the second raises it to 5,
                    // so short text stays pinned to the top.
                    float text_max_y = textContainer.transform.position.y;
                    if (text_min_y > (transform.position.y - height / 2))
                    {
                        textContainer.transform.position = new Vector3(textContainer.transform.position.x,
                                                            transform.position.y - height / 2 + GetTextHeight(),
                                                            textContainer.transform.position.z);
                    }
                    text_max_y = textContainer.transform.position.y;
                    if (text_max_y < (transform.position.y + height / 2))
                    {
                        textContainer.transform.position = new Vector3(textContainer.transform.position.x,
                                                            transform.position.y + height / 2,
                                                            textContainer.transform.position.z);
                    }
                    UIInputManager.Instance.ConsumeEvent(drag_event);
                }
            }
            else
            {
                // No press or drag this frame means the pointer is up, so the bubble is released.
                bubble_grabbed = false;
            }
        }

        UIInputEvent click_event = UIInputManager.Instance.GetClickEvent();
        if (click_event != null)
        {
            UpdateBar(click_event);
        }
    }

    /// <summary>
    /// The corners sit at plus and minus 0.71 of the back sprite's size around the world origin,
    /// projected through the main camera. Scaling the scroll camera's size by the rect height keeps
    /// world units per pixel equal to the main camera's. height is the full span between those
    /// corners in world units.
    /// </summary>
    public void SetCameraViewPort()
    {
        Vector3 bl = Camera.main.WorldToViewportPoint(new Vector3( -1 * backSprite.renderer.bounds.size.x, -1 * backSprite.renderer.bounds.size.y, 0) * 0.71f);
        Vector3 tr = Camera.main.WorldToViewportPoint(new Vector3(backSprite.renderer.bounds.size.x, backSprite.renderer.bounds.size.y, 0) * 0.71f);

        scrollCamera.rect = new Rect(bl.x, bl.y, tr.x - bl.x, tr.y - bl.y);
        scrollCamera.orthographicSize = Camera.main.orthographicSize * scrollCamera.rect.height ;
        height = backSprite.renderer.bounds.size.y * 0.71f * 2;

        bar_height = scrollBar.renderer.bounds.size.y - scrollBubble.renderer.bounds.size.y;
    }

    /// <summary>
    /// Maps the text position to the bubble: top-aligned text gives res 0 and the top of the
    /// travel, while bottom-aligned text gives res 1 and the bottom. This is skipped while the
    /// bubble is held or on the frame a bar click placed it; click_on_bar then clears, so that skip
    /// lasts one frame.
    /// </summary>
    public void UpdateScrollBubble()
    {
        if (!bubble_grabbed && !click_on_bar)
        {
            float max = transform.position.y - height / 2 + GetTextHeight();
            float min = transform.position.y + height / 2;
            float res = (textContainer.transform.position.y - min) / (max - min);
            float new_y = transform.position.y + bar_height / 2 - bar_height * res;
            scrollBubble.transform.position = new Vector3(scrollBubble.transform.position.x,
                                                          new_y,
                                                          scrollBubble.transform.position.z);
        }
        click_on_bar = false;
    }

    private bool UpdateBar(UIInputEvent e)
    {
        // a click on the bar jumps there, a press on the bubble grabs it
        Vector3 world_pos = Camera.main.ScreenToWorldPoint(e.position);

        // A ray with zero direction and zero length returns the 2D collider under the point, if
        // any.
        var my_raycast = Physics2D.Raycast(new Vector2(world_pos.x, world_pos.y), Vector2.zero, 0f);
        if (my_raycast.collider != null && my_raycast.collider.gameObject != null )
        {
            if (my_raycast.collider.gameObject == scrollBar && e.type == UIInputEvent.POINTER_CLICK_EVENT)
            {
                JumpToBubble(e);
                click_on_bar = true;
                UIInputManager.Instance.ConsumeEvent(e);
                return true;
            }
            if (my_raycast.collider.gameObject == scrollBubble && e.type == UIInputEvent.POINTER_DOWN_EVENT)
            {
                bubble_grabbed = true;
                UIInputManager.Instance.ConsumeEvent(e);
                return true;
            }
        }

        // if mouse still down and bubble grabbed previously, keep grabbed
        if (e.type == UIInputEvent.POINTER_DRAG_EVENT && bubble_grabbed)
        {
            JumpToBubble(e);
            bubble_grabbed = true;
            UIInputManager.Instance.ConsumeEvent(e);
            return true;
        }

        // Any other event releases the bubble and is left to the text-drag logic.
        bubble_grabbed = false;
        return false;
    }

    /// <summary>
    /// Clamps the pointer's world y to the bubble's travel, then moves the text by the inverse of
    /// UpdateScrollBubble's mapping. Example: with the panel at y 0, bar_height 4 and the pointer
    /// at y 1, res is 0.75, so the text goes a quarter of the way from top-aligned to
    /// bottom-aligned.
    /// </summary>
    private void JumpToBubble(UIInputEvent e)
    {
        float max = transform.position.y + bar_height / 2;
        float min = transform.position.y - bar_height / 2;
        Vector3 world_pos = Camera.main.ScreenToWorldPoint(e.position);
        float new_bubble_y = world_pos.y;

        if (new_bubble_y < min)
            new_bubble_y = min;
        if (new_bubble_y > max)
            new_bubble_y = max;
        scrollBubble.transform.position = new Vector3(scrollBubble.transform.position.x,
                                                      new_bubble_y,
                                                      scrollBubble.transform.position.z);

        // move text correspondingly
        float res = (new_bubble_y - min) / (max - min);

        max = transform.position.y - height / 2 + GetTextHeight();
        min = transform.position.y + height / 2;
        new_bubble_y = min + (max - min) * (1f - res);
        textContainer.transform.position = new Vector3(textContainer.transform.position.x,
                                                       new_bubble_y,
                                                       textContainer.transform.position.z);

    }
}
