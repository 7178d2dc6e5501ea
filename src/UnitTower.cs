/*
 * A tower that idles by turning its sprite through 16 direction frames when its template's
 * MoveSpeed is 1 and the map is not in combat mode. StartRotate picks a random target a few frames
 * away in a random direction. UpdateRotate then steps one frame per interval until it reaches the
 * target, and StartRotate is scheduled again 5 to 10 seconds later. Building and upgrading stop
 * the turning, and completion or cancellation resumes it.
 */
using UnityEngine;

public class UnitTower : Building
{
	//========================================================
	//Field
	//箭塔運作的細節
	private tk2dSpriteAnimator m_SpriteAnimator;
	public float m_RotateSpeed = 1.0f;
	//改朝向第幾量7.5度 => m_RotateSpeed = 轉一圈的秒數
	private int m_TargetAngle;
	private int m_CurrentAngle; 
	private int m_RotateDir;
	private float m_RotateInterval;

	public override void Init(int guid, Tile tile, bool isNew)
	{
		base.Init(guid, tile, isNew);
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {
            m_SpriteAnimator = GetComponent<tk2dSpriteAnimator>();
            m_SpriteAnimator.Stop();		// 暫停播放動畫    
        }

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            return;
        }
        
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {
            ResetAndStopRotate();		// 初始化重設角度
            // With the default m_RotateSpeed of 1.0, each step takes 0.125 seconds.
            m_RotateInterval = m_RotateSpeed / 8f;	// 轉完一圈的間隔時間
            Invoke("StartRotate", Random.Range(5.0f, 10.0f));	// 遊戲一開始調整朝向
            // A tower under construction or upgrade is reset again, which also cancels the
            // StartRotate just scheduled; ContinueRotate restarts it on completion.
            if (m_State == ENUM_BuildingState.ENUM_BuildingState_Building || m_State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)	// 如果是施工狀態或咪升級狀態
            {
                ResetAndStopRotate();	// 重置角度
            }
        }
    }
	
	void StartRotate()
	{			
		// 十字盒2怠 蠟銳銳銳z導UAzb 
		int degreeCount;	// 轉向的角度數

        if (GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N).Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross)
        {
            degreeCount = 4;	// 十字塔的轉向角度數
        }
        else
        {
            // The integer Range excludes its upper bound, so this gives 2 or 3 steps.
            degreeCount = Random.Range(2, 4);	// 其他箭塔轉向的角度數
        }

		if(Random.Range(0, 2) == 0)	// 順時針轉
		{
			m_RotateDir = -1;
			// Targets wrap into 0 to 15: from frame 1, turning 3 clockwise gives 14, and from
			// frame 14, turning 3 the other way gives 1.
			m_TargetAngle = m_CurrentAngle - degreeCount;	// 設定目標角度
			if(m_TargetAngle < 0)
			{
				m_TargetAngle = 16 + m_TargetAngle;	// 調整目標角度範圍
			}
		}
		else	// 逆時針轉
		{
			m_RotateDir = 1;
			m_TargetAngle = m_CurrentAngle + degreeCount;	// 設定目標角度
			if(m_TargetAngle >= 16)
			{
				m_TargetAngle -= 16;	// 調整目標角度範圍
			}
		}		
		InvokeRepeating("UpdateRotate", m_RotateInterval, m_RotateInterval);	// 重複呼叫朝向
	}

	void UpdateRotate()
	{
		m_CurrentAngle += m_RotateDir;
		// Wraps the current frame the same way, one step at a time.
		if(m_CurrentAngle == -1)
		{
			m_CurrentAngle = 16 - 1;
		}
		else if(m_CurrentAngle == 16)
		{
			m_CurrentAngle = 0;
		}
		m_SpriteAnimator.SetFrame(m_CurrentAngle);	// 箭塔朝向的圖片

		if(m_CurrentAngle == m_TargetAngle)	// 到達目標角度
		{
			CancelInvoke("UpdateRotate");
			Invoke("StartRotate", Random.Range(5.0f, 10.0f));	// 停滯秒數	
		}		
	}
	// 初始化打哼ㄆ怠z活失
	void ResetAndStopRotate()
	{
		// Frame 4 is the starting direction after every reset.
		m_CurrentAngle = 4;	// 設定初始朝向
		m_SpriteAnimator.SetFrame(m_CurrentAngle);	// 箭塔朝向的圖片
		CancelInvoke("StartRotate");
		CancelInvoke("UpdateRotate");
	}

	public void ContinueRotate()
	{
		m_SpriteAnimator.Stop();	// 暫停播放動畫
		Invoke("StartRotate", Random.Range(5.0f, 10.0f));
	}

	public override void Upgrade()
	{
		base.Upgrade();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {
            ResetAndStopRotate();	// 初始化重設角度
        }
	}
	public override void UpgradeComplete()
	{
		base.UpgradeComplete();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {
            ContinueRotate();
        }		
	}
	public override void BuildingComplete()
	{		
        base.BuildingComplete();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {		
            ContinueRotate();
        }
	}

	public override void UpgradeCancel()
	{
		base.UpgradeCancel();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {		
            ContinueRotate();
        }
	}
}
