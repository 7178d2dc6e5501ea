/*
 * Animates one healing angel. BeginEnterMove builds a wavering path from the spawn point down to
 * just above the target and runs it with iTween for one second; EnterMoveEnd then makes a short
 * move onto the target, and the angel destroys itself 0.2 s later. GPAngelHeal sets Target and
 * YOffset before calling BeginEnterMove, and a missing target ends the angel at each step.
 */
using UnityEngine;

public class GPAngelHeal_Angel : MonoBehaviour {
	const int m_PointCount = 8;
	const float m_PathLength = 800;
	const float m_MaxPointDeviation = 100;
	const float m_MinPointDeviation = 50;

	Vector3[] m_Path;
	Vector3 m_RootPosition;

	GameObject m_Target;
	float m_YOffset;
	float m_LiveTime = 3f;

	public GameObject Target{
		get {return m_Target;}
		set {m_Target = value;}
	}

	public float LiveTime {
		get {return m_LiveTime;}
		set {m_LiveTime = value;}
	}
	public float YOffset {
		set {m_YOffset = value;}
		get {return m_YOffset;}
	}

	// Use this for initialization
	void Start () {
	}

	#region 玩家施放
	//開始使用iTween進行垂直下墜運動
	public void BeginEnterMove() {
		//產生路徑
		GenerateRandomPath();

		//垂直下墜移動
		iTween.MoveTo(gameObject, iTween.Hash("path", m_Path,  "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "oncomplete", "EnterMoveEnd"));
	}

	//隨機路線
	void GenerateRandomPath() {
		if(m_Target == null) {
			EndHeal();
			return;
		}

		m_RootPosition = transform.position;

		// The path holds the root, 8 jittered points 100 units apart and the target end point.
		// Deviation shrinks from 100 at i = 1 to 56.25 at i = 8, so the angel wobbles less near
		// the end, and point 8 lies 800 below the root.
		m_Path = new Vector3[m_PointCount+2];
		float interval = m_PathLength/m_PointCount; //路徑間隔
		m_Path[0] = m_RootPosition;
		m_Path[m_PointCount+1] = m_Target.transform.position;
		m_Path[m_PointCount+1].y += m_YOffset;

		for(int i=1; i<m_PointCount+1; i++) {
			//最遠路線偏差距離: 100
			float deviation = m_MinPointDeviation + m_MinPointDeviation * (((m_PointCount-i) + 1)/(float)m_PointCount);
			float x = m_RootPosition.x + Random.Range(-deviation, deviation);
			float y = m_RootPosition.y - (interval * i);
			m_Path[i] = new Vector3(x, y, m_RootPosition.z);
		}
	}

	//到達指定位置進行直線運動
	void EnterMoveEnd() {
		if(m_Target == null) {
			EndHeal();
			return;
		}

		Vector3 to = m_Target.transform.position;
		to.y += m_YOffset;
		iTween.MoveTo(gameObject, iTween.Hash("position", to,  "time", 0.5, "easetype", iTween.EaseType.easeOutCubic));
		// The angel is destroyed 0.2 s in, before this 0.5 s move completes.
		Invoke("EndHeal", 0.2f);
	}

	void UpdatePosition() {
		if(m_Target == null) {
			EndHeal();
			return;
		}

		Vector3 to = m_Target.transform.position;
		to.y += m_YOffset;
		iTween.MoveTo(gameObject, iTween.Hash("position", to, "time", 0.5, "easetype", iTween.EaseType.easeOutCubic));
	}

	//關閉拖尾特效
	void CloseTrailEffect() {
		gameObject.GetComponent<TrailRenderer>().enabled = false;
	}

	// 結束施放
	public void EndHeal() {
		Destroy(this.gameObject);
	}

	#endregion
}
