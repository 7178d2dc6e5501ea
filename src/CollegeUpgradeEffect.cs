/*
 * Plays a short unlock effect on a college button. StartShowEffect sets the starting scale, a
 * full-white sprite color and a visible glow. Update then steps scale, sprite color and glow alpha
 * each frame toward their end values. Once m_EffectTime has passed, the end state is set directly:
 * end scale, sprite color 105,95,85, locked sprite shown and glow hidden.
 */
using UnityEngine;

/// <summary>
/// Current sprite color channels in 0 to 255 units, kept as floats so small per-frame steps add up.
/// </summary>
public class EffectColor
{
    public float nowR = 225;
    public float nowG = 225;
    public float nowB = 225;
}

public class CollegeUpgradeEffect : MonoBehaviour
{
    public float m_EffectTime = 1;
    public Vector3 m_beginScale = new Vector3(1.2f, 1.2f, 1.2f);
    public Vector3 m_EndScale = new Vector3(1, 1, 1);
    public EffectState m_NowState;
    private float m_NowTime;
    public tk2dSprite m_MainSprite;
    public tk2dSprite m_LockedSprite;
    public tk2dSprite m_BookLight;
    public EffectColor m_MainSpriteEffectColor = new EffectColor();
    private float m_LightNowA = 225;


    void Awake()
    {
        m_MainSprite = transform.Find("ButtonGraphic/AnimContent/MainSprite").GetComponent<tk2dSprite>();
        m_LockedSprite = transform.Find("ButtonGraphic/AnimContent/LockedSprite").GetComponent<tk2dSprite>();
        m_BookLight = transform.Find("ButtonGraphic/AnimContent/BookLight").GetComponent<tk2dSprite>();
    }

    void Update()
    {
        if (m_NowState == EffectState.Show)
        {
            UpgradeEffectShow();
        }
    }

    public void StartShowEffect()
    {
        m_NowTime = 0;
        m_NowState = EffectState.Show;
        m_BookLight.gameObject.SetActive(true);
        transform.localScale = m_beginScale;
        m_MainSpriteEffectColor.nowR = 255;
        m_MainSpriteEffectColor.nowG = 255;
        m_MainSpriteEffectColor.nowB = 255;
        m_LightNowA = 225;
        m_LockedSprite.gameObject.SetActive(false);
    }


    private void UpgradeEffectShow()
    {
        m_NowTime = m_NowTime + Time.deltaTime;
        if (m_NowTime >= m_EffectTime)
        {
            m_NowState = EffectState.Idle;
            transform.localScale = m_EndScale;
            m_LockedSprite.gameObject.SetActive(true);
            m_BookLight.gameObject.SetActive(false);
            m_MainSprite.color = WelriNia.ConvertRGBToColor(105, 95, 85);
            return;
        }
        // This is a linear step per frame: with the default scales and a 1 second effect, a 0.02 s
        // frame shrinks each axis by 0.2 * 0.02 = 0.004.
        Vector3 process = (m_EndScale - m_beginScale) / m_EffectTime * Time.deltaTime;
        transform.localScale = transform.localScale + process;

        m_MainSpriteEffectColor.nowR = CalculateColor(m_MainSpriteEffectColor.nowR, 105, 255);
        m_MainSpriteEffectColor.nowG = CalculateColor(m_MainSpriteEffectColor.nowG, 95, 255);
        m_MainSpriteEffectColor.nowB = CalculateColor(m_MainSpriteEffectColor.nowB, 85, 255);
        m_MainSprite.color = WelriNia.ConvertRGBToColor((int)m_MainSpriteEffectColor.nowR, (int)m_MainSpriteEffectColor.nowG,
            (int)m_MainSpriteEffectColor.nowB);
        

        // The glow step uses a 255 span even though the glow starts at 225.
        m_LightNowA = CalculateColor(m_LightNowA, 0, 255);
        m_BookLight.color = WelriNia.ConvertRGBToColor(225, 225, 225, (int)m_LightNowA);
    }

    /// <summary>
    /// Returns now moved by one frame's share of the end-minus-begin span. Red runs from 255 to
    /// 105, so a 0.02 s frame with a 1 s effect subtracts 3.
    /// </summary>
    private float CalculateColor(float now, float end, float begin)
    {
        float temp = (end - begin) / m_EffectTime * Time.deltaTime;
        now = now + temp;
        return now;
    }
}
