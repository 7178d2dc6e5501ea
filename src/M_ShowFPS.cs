/*
 * Measures frames per second by counting frames over intervals of real time, so the time scale
 * does not affect it, and keeps the latest rate in a private field. ShowFPS switches the counting
 * on or off.
 */
using UnityEngine;

/// <summary>
/// 帮助监测FPS的脚本
/// 用于代替第三方插件，不需额外导入插件
/// 需要显示FPS时挂到任意对象上
/// </summary>
public class M_ShowFPS : MonoBehaviour
{
    public float m_UpdateInterval = 0.5f; //FPS值更新间隔
    private float m_LastInterval;
    private float m_Frames;
    private float m_Fps;

    private bool m_ShowFps = true;

    // Use this for initialization
    void Start()
    {
        m_LastInterval = Time.realtimeSinceStartup;
        m_Frames = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_ShowFps)
        {
            return;
        }

        ++m_Frames;
        float _timeNow = Time.realtimeSinceStartup;
        if (_timeNow > m_LastInterval + m_UpdateInterval)
        {          
            // For example, 30 frames counted over 0.5 s gives 60.
            m_Fps = m_Frames / (_timeNow - m_LastInterval);
            m_Frames = 0;
            m_LastInterval = _timeNow;
        }
    }


    public void ShowFPS(bool bValue)
    {
        m_ShowFps = bValue;
    }
}
