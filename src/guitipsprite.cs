/*
 * Shows a text tooltip in a sliced sprite, with an optional arrow pointing at a given position.
 * ShowTip activates the sprite and sets the text. It then resizes the sprite to the text bounds
 * plus padding, and places it through RecalculatePos. That method picks an anchor from m_arrowPos,
 * sets the arrow's and the text's local offsets, and pushes the sprite back inside the UI screen
 * width. The text must be sized before positioning, because RecalculatePos reads m_nowSize for the
 * text offset. The tip then pops in with a scale tween, and SetHide deactivates it and kills that
 * tween.
 */
using UnityEngine;
using DG.Tweening;
using Robot;

public class GUITipSprite : MonoBehaviour
{
    public tk2dSlicedSprite m_tipSprite;
    public TextMesh m_text;
    public tk2dSprite m_arrow;
    public SmartTextMesh m_smartTextMesh;
    public float m_xSpace;
    public float m_ySpace;

    public float m_arrowTopShift;
    public float m_arrowBottomShift;
    public float m_arrowLeftShift;
    public float m_arrowRightShift;

    public float m_left;
    public float m_right;
    public float m_top;
    public float m_bottom;

    public ENUM_TipSpriteArrow m_arrowPos;

    /// <summary>
    /// Padded sprite size from UpdateSpriteSize, reused by RecalculatePos to centre the text; it
    /// stays zero until text has been set once.
    /// </summary>
    Vector2 m_nowSize;
    Vector2 m_arrowSize;

    void Start ()
    {
        m_nowSize = new Vector2();
        m_arrowSize = new Vector2();
    }

    void Update ()
    {
    }

    /// <summary>
    /// With a SmartTextMesh assigned, m_text is not written here, but UpdateSpriteSize still
    /// measures m_text's renderer, so the layout is forced before that read.
    /// </summary>
    void SetText(string newString)
    {
        if (m_smartTextMesh == null)
        {
            m_text.text = newString;
        }
        else
        {
            m_smartTextMesh.UnwrappedText = newString;
            m_smartTextMesh.NeedsLayout = true;
            m_smartTextMesh.ForceUpdate();
        }
    }

    void UpdatePosition(Vector3 pos)
    {             
        // Keeps the sprite's own depth so only x and y follow the target.
        pos.z = m_tipSprite.transform.position.z;
        m_tipSprite.transform.position = pos;

        RecalculatePos(pos);
    }

    /// <summary>
    /// pos is the point the arrow should touch; the sprite is offset from it by half the arrow size
    /// plus the side's shift, and the arrow and text get matching local offsets.
    /// </summary>
    public void RecalculatePos(Vector3 pos)
    {
        // These bounds are read before this call changes the anchor or position, so the clamping
        // below tests the sprite as it stood when the method began.
        Bounds spriteSize = m_tipSprite.GetComponent<Renderer>().bounds;

        float r_maxWidth = SpriteHelper.GetScreenWidthForUI();
        float r_maxHeight = SpriteHelper.GetScreenHeightForUI();

        float r_shiftX;

        Vector3 r_arrowPos = new Vector3(pos.x, pos.y, pos.z);
        
        Vector3 r_localPos = m_arrow.transform.localPosition;
        Vector3 r_localRot = new Vector3(0, 0, 0);

        Vector3 r_textLocalPos = m_text.transform.localPosition;

        m_arrowSize.x = m_arrow.GetBounds().size.x;
        m_arrowSize.y = m_arrow.GetBounds().size.y;

        switch (m_arrowPos)
        {
            case ENUM_TipSpriteArrow.Top:
                m_tipSprite.anchor = tk2dBaseSprite.Anchor.UpperCenter;

                // Example: arrow 20 high, m_arrowTopShift 5, so the sprite sits at pos.y - 10 - 5
                // = pos.y - 15, below the target with its upper edge anchored.
                r_arrowPos.y += -m_arrowSize.y / 2 - m_arrowTopShift;
                r_localPos.x = 0;
                r_localPos.y = m_arrowTopShift;

                r_textLocalPos.x = 0;
                r_textLocalPos.y = -m_nowSize.y / 2;
                
                m_arrow.FlipY = true;
                break;
            case ENUM_TipSpriteArrow.Bottom:
                m_tipSprite.anchor = tk2dBaseSprite.Anchor.LowerCenter;

                r_arrowPos.y += m_arrowSize.y / 2 - m_arrowBottomShift;
                r_localPos.x = 0;
                r_localPos.y = m_arrowBottomShift;

                r_textLocalPos.x = 0;
                r_textLocalPos.y = m_nowSize.y / 2;
                
                m_arrow.FlipY = false;
                break;
            case ENUM_TipSpriteArrow.Left:
                m_tipSprite.anchor = tk2dBaseSprite.Anchor.MiddleLeft;

                r_arrowPos.x += m_arrowSize.x / 2 - m_arrowLeftShift;
                r_localPos.x = m_arrowLeftShift;
                // Left and Right both take the absolute m_arrowBottomShift as the arrow's vertical
                // offset.
                r_localPos.y = Mathf.Abs(m_arrowBottomShift);

                // The arrow is turned sideways to point left; Right uses 90 for the opposite
                // direction.
                r_localRot.z = 270;

                r_textLocalPos.x = m_nowSize.x / 2;
                r_textLocalPos.y = 0;

                m_arrow.FlipY = false;
                break;
            case ENUM_TipSpriteArrow.Right:
                m_tipSprite.anchor = tk2dBaseSprite.Anchor.MiddleRight;

                r_arrowPos.x += -m_arrowSize.x / 2 - m_arrowRightShift;
                r_localPos.x = m_arrowRightShift;
                r_localPos.y = Mathf.Abs(m_arrowBottomShift);

                r_localRot.z = 90;

                r_textLocalPos.x = -m_nowSize.x / 2;
                r_textLocalPos.y = 0;

                m_arrow.FlipY = false;
                break;
        }

        // Moves the sprite back on screen and the arrow the other way locally, so the tip still
        // hits pos. Example: max.x 1030, width 1024, gives a shift of 6 + 10 = 16. Left side:
        // min.x -8 moves the sprite +8 and the arrow -8.
        if (spriteSize.max.x > r_maxWidth || spriteSize.min.x < 0)
        {
            if (spriteSize.max.x > r_maxWidth)
            {
                r_shiftX = spriteSize.max.x - r_maxWidth;
                r_shiftX += 10;
                r_arrowPos.x -= r_shiftX;
                r_localPos.x += r_shiftX;
            }
            else
            {
                r_arrowPos.x -= spriteSize.min.x;
                r_localPos.x += spriteSize.min.x;
            }
        }

        // Vertical overflow is only logged, not corrected.
        if (spriteSize.max.y > r_maxHeight || spriteSize.min.y < 0)
        {
            if (spriteSize.max.y > r_maxHeight)
            {
                Debug.Log("max y");
            }
            else
            {
                Debug.Log("min y");
            }
        }

        m_tipSprite.transform.position = r_arrowPos;
        m_arrow.transform.localPosition = r_localPos;
        m_arrow.transform.localEulerAngles = r_localRot;
        m_text.transform.localPosition = r_textLocalPos;
    }
    
    void UpdateSpriteSize()
    {
        Bounds mTextSize = m_text.GetComponent<Renderer>().bounds;

        // Example: left and right 10 each, text 100 wide, m_xSpace 4, gives a width of 124; Abs
        // guards against a negative text height.
        m_nowSize.x = m_left + m_right + mTextSize.size.x + m_xSpace;
        m_nowSize.y = m_top + m_bottom + Mathf.Abs(mTextSize.size.y) + m_ySpace;

        m_tipSprite.dimensions = m_nowSize;
    }

    void UpdateText(string newString)
    {
        SetText(newString);
        UpdateSpriteSize();
    }

    /// <summary>
    /// Text goes before position because RecalculatePos relies on the size it produces; the tip
    /// then scales from half to full size over 0.1 s.
    /// </summary>
    public void ShowTip(string text, Vector3 pos)
    {
        m_tipSprite.gameObject.SetActive(true);
        UpdateText(text);
        UpdatePosition(pos);

        m_tipSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        m_tipSprite.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.1f);
    }

    public void SetShowArrow(bool show)
    {
        m_arrow.gameObject.SetActive(show);
    }

    /// <summary>
    /// activeInHierarchy also reports false when a parent object is inactive.
    /// </summary>
    public bool GetShow()
    {
        return m_tipSprite.gameObject.activeInHierarchy;
    }

    public void SetHide()
    {
        m_tipSprite.gameObject.SetActive(false);
        // DOKill(false) stops the pop-in tween without jumping it to its end.
        m_tipSprite.transform.DOKill(false);
    }
}
