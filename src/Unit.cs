/*
 * Base for map units: it holds the tile a unit stands on, its selection state and its sprite
 * animator. While the unit is selected, Update pulses the sprite's brightness and plays one short
 * scale bounce after OnSelect; DeSelect restores normal color and scale. CombatPause darkens the
 * sprite and uses Invoke timers to end the pause. In the pause's last second it flashes the sprite
 * and spawns a fog effect sized by m_SizeX and m_SizeY.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


public class Unit : MonoBehaviour
{
    public Tile LocatedTile
    {
        get { return m_LocatedTile; }
        set { m_LocatedTile = value; }
    }
    //建物是否被選取
	public bool IsOnSelect
	{
		get { return m_IsOnSelect; }
	}
	//建物模型
	public tk2dSpriteAnimator Animator
	{   //取得播放元件
		get {return m_Animator;}
	}

	//=====================================================================
	// Method
	//=====================================================================
	public void Init(Tile tile)
	{
		m_LocatedTile = tile;
		m_IsOnSelect = false;
		// -1 means no scale bounce is running; OnSelect sets the real start time.
		m_SelectingStartTime = -1.0f;
		m_SelectingColor = 1;
		m_SelectingSize = 1.0f;

		// The twelve intervals add up to 1.0 second, the time Flash runs before the pause ends.
		m_FlashIntervals = new List<float>();
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.2f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.15f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.15f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.1f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervalIndex = 0;
	}

	protected void Update()
	{
		if(m_IsOnSelect)
		{
			// Brightness swings between 0.5 and 1.5 with the sine of the current time.
			m_SelectingColor = Mathf.Sin(Time.time * 4.0f) * 0.5f + 1;
            GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(m_SelectingColor, m_SelectingColor, m_SelectingColor, 1);
			if(m_SelectingStartTime > 0.0f)
			{
				float deltaTime = Time.time - m_SelectingStartTime;
				// Scale rises from 1 to 1.25 and falls back. Once the sine turns negative, after
				// about 0.21 seconds (pi/15), the scale is reset and the bounce stops.
				m_SelectingSize = Mathf.Sin(deltaTime * 15.0f) * 0.25f + 1;
				if(m_SelectingSize >= 1)
				{
                    GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(m_SelectingSize, m_SelectingSize, 1);
				}
				else
				{
                    GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(1.0f, 1.0f, 1);
                    m_SelectingStartTime = -1.0f;
				}
			}
		}
	}

    public virtual void OnSelect()
    {
        m_IsOnSelect = true;
        m_SelectingStartTime = Time.time;
        Project2App.instance.mapManager.SetOnSelectUnit(this);
    }

    public void DeSelect()
    {
        // Returns at once when the unit is not selected, so repeated calls have no effect.
        if(!m_IsOnSelect)
        {
            return;
        }
        GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(1f, 1f, 1);
        GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1f, 1f, 1f, 1);
        m_SelectingStartTime = -1.0f;
        m_IsOnSelect = false;
    }

    public void UpdateLocatedTile(Tile tile)
    {
        m_LocatedTile = tile;
    }

    public void CombatPause(float duration)
    {
        // Cancelling first makes a new pause replace a running one instead of stacking its timers.
        CancelInvoke("CombatDePause");	// 取消上次的停滯
        CancelInvoke("Flash");	// 取消上次的閃爍
        Invoke("CombatDePause", duration);
        m_FlashIntervalIndex = 0;
        // Flashing starts one second before the pause ends; with a duration of 5, the flashes run
        // from 4 s to 5 s.
        Invoke("Flash", duration - 1.0f);
        m_Animator.Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1);
    }
    public void CombatDePause()
    {
        m_Animator.Sprite.color = new Color(1, 1, 1, 1);	// 回復原顏色
    }
    public void Flash()
    {
        if (m_FlashIntervalIndex == 0)	// 先閃爍黑色迷霧
        {
            // Only the first step spawns the fog effect, moved slightly in z to draw above the
            // map, and the effect is destroyed after 3 seconds.
            Vector3 position = transform.position;
            position.z += -0.0001f;		// 設定貼圖在地圖的上面

            StringBuilder sb = new StringBuilder();
            sb.Append("Prefabs/Effect/9000020e_");
            sb.Append(m_SizeX.ToString());
            sb.Append("x");
            sb.Append(m_SizeY.ToString());
            GameObject fogOfWar = Singleton<PrefabManager>.instance.Load(sb.ToString());

            if (fogOfWar == null)
            {
                Debug.LogError("黑霧特效不存在: " + sb.ToString());
            }
            else
            {
                GameObject effect = Instantiate(fogOfWar);	//不會改到原本的Effect
                effect.transform.position = position;
                Destroy(effect, 3);	// 特效跑完後消滅
            }
        }

        // After the twelfth interval the index equals the count, so the sprite goes back to white
        // and no further Flash is scheduled.
        if (m_FlashIntervalIndex == m_FlashIntervals.Count)	// 閃爍全部結束
        {
            m_Animator.Sprite.color = new Color(1, 1, 1, 1);	// 回復原顏色
            return;
        }

        // 黑白閃爍
        if (m_FlashIntervalIndex % 2 == 0)
        {
            // Even steps show white and odd steps dark, each held for the interval at that index;
            // step 0 holds white for 0.05 s.
            m_Animator.Sprite.color = new Color(1, 1, 1, 1);
        }
        else
        {
            m_Animator.Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1);
        }
        Invoke("Flash", m_FlashIntervals[m_FlashIntervalIndex]);	// 設定下一次閃爍
        m_FlashIntervalIndex++;
    }
    //======================================================================
    // Field
    //======================================================================
    protected Tile m_LocatedTile;

    protected int m_SizeX;                                              // 物件的寬度
    protected int m_SizeY;                                              // 物件的高度

	protected bool m_IsOnSelect;  
    // 選取的時刻                             
    private float m_SelectingStartTime;                                
    // 選取的顏色
    private float m_SelectingColor;                                     
    // 選取的大小
    private float m_SelectingSize;
    // 播放模型                                        
    protected tk2dSpriteAnimator m_Animator;

    // 動畫隔幾秒發生(建築黑色霧氣消散效果)
    private List<float> m_FlashIntervals;
    // 動畫發生的執行次數(黑色霧的效果次數)
    private int m_FlashIntervalIndex;
}
