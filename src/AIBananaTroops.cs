/*
 * Shows a troop sliding to a target tile. Init removes the clone's animator, cycles two run
 * sprites every 0.1 s, and tweens the object to the tile. When the tween completes, the original
 * troop resumes through SlideDePause and the clone is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class AIBananaTroops : MonoBehaviour
{
    private tk2dSprite m_Sprite;
    private int m_AnimationIndex;
	private AIOffenseTroops m_AI;
	private CombatTile m_EndTile;
	private AIBananaTrap m_BananaTrap;
	private int m_SlideLength;

	public void Init (GameObject tile, AIOffenseTroops troops, AIBananaTrap bananaTrap)
	{
		// The animator is removed so it cannot overwrite the frames that UpdateSprite sets.
		Object.Destroy (GetComponent<tk2dSpriteAnimator> ());
		
		m_Sprite = GetComponent<tk2dSprite> ();

		m_AI = troops;
		m_EndTile = tile.GetComponent<CombatTile>();
		m_AnimationIndex = 0;
		m_BananaTrap = bananaTrap;

		InvokeRepeating ("UpdateSprite", 0.0001f, 0.1f);

		m_SlideLength = (int)Vector2.Distance (new Vector2(m_EndTile.x, m_EndTile.y), new Vector2(troops.m_X, troops.m_Y));
		// The integer tile distance is divided by 4 and then raised by 1. For example, a distance
		// of 9.7 becomes 9, then 2, then 3.
		m_SlideLength = (m_SlideLength / 4) + 1;

		// Lands on one of nine offsets chosen by GUID % 9, lowered by 55. Its z is taken from y
		// and pulled 0.0002 forward.
		Vector3 targetPosition = new Vector3 (tile.transform.position.x + AITroops.m_MoveOffsets[troops.m_GUID % 9].x, 
		                                      tile.transform.position.y - 55 + AITroops.m_MoveOffsets[troops.m_GUID % 9].y, 
		                            WelriNia.CacluteZFromY(tile.transform.position.y + AITroops.m_MoveOffsets[troops.m_GUID % 9].y) - 0.0002f);

		// Speed is 168 units per second scaled by BodySize / 3, so a BodySize of 3 moves at 168.
		float duration = Vector3.Distance(targetPosition, transform.position) / (168f * (troops.m_CitizenTemplete.BodySize / 3f));

		transform.DOMove (targetPosition, duration, false).SetEase (Ease.OutSine).OnComplete(OnSlideCompleted);
		troops.SlidePause ();
	}

	private void UpdateSprite ()
	{
		switch (m_AnimationIndex)
		{
			case 0:
			m_Sprite.SetSprite ("Run-2-0001");
			m_Sprite.FlipX = false;
			break;
		case 1:
			m_Sprite.SetSprite ("Run-3-0001");
			m_Sprite.FlipX = false;
			break;
		case 2:
			m_Sprite.SetSprite ("Run-3-0001");
			m_Sprite.FlipX = true;
			break;
		case 3:
			m_Sprite.SetSprite ("Run-2-0001");
			m_Sprite.FlipX = true;
			break;
		}
		
		m_AnimationIndex++;
		
		// The index runs 0 to 4, and at 4 no case matches, so that tick keeps the previous sprite.
		if (m_AnimationIndex > 4)
			m_AnimationIndex = 0;
    }

	private void OnSlideCompleted ()
	{
		m_AI.SlideDePause (m_EndTile, m_BananaTrap, m_SlideLength);
		Destroy (gameObject);
	}
}
