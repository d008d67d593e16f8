/*
 * Level-select button that shows a level number and a star sprite and gives press feedback. OnDown
 * enlarges the icon by 0.1, greys its sprite and turns its text white; OnPressed and OnCancel undo
 * this. The down flag makes each of these calls act only once per press.
 */
using UnityEngine;

public class LevelIcon : MonoBehaviour
{
    [System.NonSerialized]
    public bool isLocked = false;
    public int levelNum = 1;
    [System.NonSerialized]
    public int numStars = 2;
    public bool fairyLevel;
    public SpriteRenderer starSpriteRenderer;
    public TextMesh levelText;
    public bool down;
    Color oldColor;

    /// <summary>
    /// Needs children named "levelText" and "stars"; if one is missing, FindChild yields null and
    /// the GetComponent call throws.
    /// </summary>
    void Awake()
    {
        levelText = transform.FindChild("levelText").GetComponent<TextMesh>();
        starSpriteRenderer = transform.FindChild("stars").GetComponent<SpriteRenderer>();
    }
    
    public void SetLevelText(string text)
    {
        levelText.text = text;
    }
    
    public void SetStarSprite(Sprite sprite)
    {
        starSpriteRenderer.sprite = sprite;
    }
    
    /// <summary>
    /// Writes the level number only while lastLevelUnlocked is below MAX_LEVELS; otherwise the text
    /// is left as it was.
    /// </summary>
    public void UpdateVisuals()
    {
        if(UserData.MAX_LEVELS > UserData.Instance.lastLevelUnlocked)
        {
            SetLevelText("" + levelNum);
        }
    }

    public void OnPressed()
    {
        if ( down )
        {
            down = false;
            // Takes back the 0.1 enlargement from OnDown and restores the colors saved there.
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f, gameObject.transform.localScale.x - 0.1f, 1);
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if ( sprite != null)
            {
                sprite.color = Color.white;
            }
            if ( levelText != null )
            {
                levelText.color = oldColor;
            }
        }
    }

    public void OnDown()
    {
        if ( !down )
        {
            down = true;
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x + 0.1f, gameObject.transform.localScale.x + 0.1f, 1);
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if ( sprite != null)
            {
                sprite.color = Color.gray;
            }
            if ( levelText != null )
            {
                // Saved so OnPressed or OnCancel can put the text color back.
                oldColor = levelText.color;
                levelText.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Same restore as OnPressed, for a press that ends without activating the icon.
    /// </summary>
    public void OnCancel()
    {
        if ( down )
        {
            down = false;
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f, gameObject.transform.localScale.x - 0.1f, 1);
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if ( sprite != null)
            {
                sprite.color = Color.white;
            }
            if ( levelText != null )
            {
                levelText.color = oldColor;
            }
        }
    }
}
