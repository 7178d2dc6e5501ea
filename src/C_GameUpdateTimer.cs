using UnityEngine;

/// <summary>
/// A repeating interval timer driven by integer time steps.
/// </summary>
public class C_GameUpdateTimer
{
    //===== 設定時間 =====
    private int m_MaxTime;

    //===== 目前時間 =====
    private int m_NowTime;

    /// <summary>
    /// 初始化Timer
    /// </summary>
    /// <param name="maxTime">設定經過時間</param>
    public void InitTimer(int maxTime)
    {
        // Calling InitTimer again restarts the count from zero.
        m_MaxTime = maxTime;
        m_NowTime = 0;
    }

    /// <summary>
    /// 更新Timer
    /// 每次 Update()都呼叫
    /// </summary>
    /// <param name="deltaTime">Time.deltaTime</param>
    /// <returns>是否到時間了</returns>
    public bool UpdateTimer(int deltaTime)
    {
        m_NowTime += deltaTime;

        // With maxTime 0 or less, every call reaches this point as due.
        if (m_NowTime < m_MaxTime)
        {
            return false; //時間尚未到
        }
        else
        {
            // The overshoot carries into the next interval. For example, with max 100 and steps of
            // 60, the second call returns true and leaves 20. Only one interval is removed per
            // call, so a step larger than 2×max returns true again on the next call.
            m_NowTime -= m_MaxTime; //扣掉原設定時間,剩餘秒數初始化
            return true; //時間到
        }
    }

    /// <summary>
    /// 取得Timer的目前時間
    /// </summary>
    public int GetNowTimer()
    {
        return m_NowTime;
    }
}
