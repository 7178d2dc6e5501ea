/*
 * Holds a set of independent Unity components plus a static helper that registers GUI screens with
 * a GUI manager by class name. The components work on the object they sit on, its children or
 * nearby bodies: they apply a one-time explosion push, stop colliders from hitting each other,
 * destroy effect objects after a delay or animation, step a material through a grid of
 * sprite-sheet tiles, turn objects toward the main camera, merge child meshes per material,
 * flicker a light, set per-layer cull distances and orbit a camera around a target. Most
 * components do their work in Start, Update or LateUpdate. None of them shares state with another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework;

////////////////////// UI ////////////////////
public static class Project2App_UI {
    /// <summary>
    /// Registers each screen under the string from typeof(...).Name, so renaming one of these
    /// classes also changes the key it is registered under.
    /// </summary>
    public static void InitUI(MitGUIManager guiManager)
    {
        guiManager.AddGUI(typeof(GUIBarrack).Name);
        guiManager.AddGUI(typeof(GUIBuilding).Name);
        guiManager.AddGUI(typeof(GUIBuildNew).Name);
        guiManager.AddGUI(typeof(GUICitizenIntensify).Name);
        guiManager.AddGUI(typeof(GUICitizenList_Min).Name);
        guiManager.AddGUI(typeof(GUICitizenListNew_Full).Name);
        guiManager.AddGUI(typeof(GUICitizenListNew_Mini).Name);
        guiManager.AddGUI(typeof(GUIInfoAndUpgrade).Name);
        guiManager.AddGUI(typeof(GUIInfoCitizen).Name);
        guiManager.AddGUI(typeof(GUIItemMall).Name);
        guiManager.AddGUI(typeof(GUIItemMallConfirmBox).Name);
        guiManager.AddGUI(typeof(GUIMessage).Name);
        guiManager.AddGUI(typeof(GUIMessageBox).Name);
        guiManager.AddGUI(typeof(GUIOKCancelBox).Name);
        guiManager.AddGUI(typeof(GUIOption).Name);
        guiManager.AddGUI(typeof(GUIPVE).Name);
        guiManager.AddGUI(typeof(GUIPVP).Name);
        guiManager.AddGUI(typeof(GUISummon).Name);
        guiManager.AddGUI(typeof(GUISummonAni).Name);
        guiManager.AddGUI(typeof(GUISummonResult).Name);
        guiManager.AddGUI(typeof(GUITemple).Name);
        guiManager.AddGUI(typeof(NameInput).Name);
		guiManager.AddGUI(typeof(GUIMissionListMenu).Name);
      	guiManager.AddGUI(typeof(GUILoading).Name);
        guiManager.AddGUI(typeof(GUIGuildMenu).Name);
        guiManager.AddGUI(typeof(GUIGuildChannel).Name);
        guiManager.AddGUI(typeof(ChannelCombatRecordWindow).Name);
        guiManager.AddGUI(typeof(ShortcutPanel).Name);
    }
}
//////////////////// End of UI ////////////////////

//////////////////// AddExplosionForce ////////////////////
public class AddExplosionForce : MonoBehaviour {

	/// <summary>
	/// Used both as the OverlapSphere query radius and as the falloff radius passed to
	/// AddExplosionForce, so bodies near the edge get almost no push.
	/// </summary>
	public float radius = 5.0f;
	public float power = 10.0f;
	public float upwardsModifier = 10.0f;

	/// <summary>
	/// Runs once when the component first becomes active, so the push is a single impulse and is
	/// not applied again each frame.
	/// </summary>
	void Start ()
	{
		Vector3 explosionPos = transform.position;
		Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
		foreach (Collider hit in colliders) {
			// Colliders that have no Rigidbody are skipped, because static colliders cannot take a
			// force.
			if (hit && hit.GetComponent<Rigidbody>())
			{
				hit.GetComponent<Rigidbody>().AddExplosionForce(power, explosionPos, radius, upwardsModifier);
			}
		}
	}
}
//////////////////// End of AddExplosionForce ////////////////////


//////////////////// DestroyHitEffect ////////////////////
public class DestroyHitEffect : MonoBehaviour {

	/// <summary>
	/// The object that gets destroyed; if setObject was not called before Start, it defaults to
	/// this component's own GameObject.
	/// </summary>
	GameObject owner;
	public float lifeTime = 0.5f;
	private float waitTime = 0.10f;
	public Vector3 startPosition;

	/// <summary>
	/// TransformDirection rotates startPosition into world space but ignores scale, so (0,0,1) on
	/// an object facing world +X moves it one unit along +X.
	/// </summary>
	IEnumerator Start() {
		transform.position = transform.position + (transform.TransformDirection(startPosition));
		
		// To destroy some other object instead, setObject has to be called before this Start runs,
		// for example in the same frame the effect is created.
		if( owner == null ) {
			setObject( gameObject );
		}	
		yield return StartCoroutine( DestroyObj() );
	}

	/// <summary>
	/// A positive lifeTime gives a fixed timer; otherwise the loop polls the Animation every
	/// waitTime (0.1 s), and with no Animation component the loop ends at once and the owner is
	/// destroyed immediately.
	/// </summary>
	IEnumerator DestroyObj() {
		if( lifeTime > 0 ) {
			yield return new WaitForSeconds( lifeTime );
			//	kill
			Destroy( owner );
		} else {
			while( (GetComponent<Animation>() != null) && GetComponent<Animation>().isPlaying ) {
				//	Wait the animation is finish
				yield return new WaitForSeconds( waitTime );
			}
			Destroy( owner );
		}
	}

	public void setObject(GameObject me) {
		this.owner = me;
	}
}
//////////////////// End of DestroyHitEffect ////////////////////

//////////////////// Fade ///////////////////////
public class Fade : MonoBehaviour {
	void fadeIn(float time) {
	}

	void fadeOut(float time) {
	}
}
//////////////////// End of Fade ////////////////////

//////////////////// FallDownEffect ////////////////////
public class FallDownEffect : MonoBehaviour {

	public GameObject[] effects;
	public AudioClip[] sounds;

	void Start() {
	}
}
//////////////////// End of FallDownEffect ////////////////////

//////////////////// GIFfast ////////////////////
public class GIFfast : MonoBehaviour {
	private bool PingpongFlag = true;	//true:index is increasing false:index is decreasing
	/// <summary>
	/// Tile counts of the sprite sheet; frames run row by row from the top-left, so the frame count
	/// is X*Y, for example 16 for the default 4x4.
	/// </summary>
	public int  uvAnimationTileX = 4;
	public int  uvAnimationTileY = 4;
	public bool Loop;
	public bool Pingpong;
	public float DelaySecond;
	private int  index = 0;
	/// <summary>
	/// Time gathered since the last frame step; it is compared against DelaySecond.
	/// </summary>
	private float DeltaTime;
	private bool stop = false;


	void Pause() {
		stop = true;
	}

	void Play() {
		stop = false;
	}

	/// <summary>
	/// Rewinds to the first tile and resumes; the tile is redrawn on the next Update.
	/// </summary>
	void StartPlay() {
		index = 0;
		stop = false;
	}

	void SetLoopOn() {
		Loop = true;
	}

	void SetLoopOff() {
		Loop = false;
	}

	void SetPingpongOn() {
		Pingpong = true;
	}

	void SetPingpongOff() {
		Pingpong = false;
	}

	void SetDelaySecond(float time) {
		DelaySecond = time;
	}

	/// <summary>
	/// Shows the tile at the current index before the first Update, so the full sheet never appears
	/// on screen.
	/// </summary>
	void Start() {
		//Size of every tile
		Vector2 size = new Vector2( 1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY );
		//split into horizontal and vertical index
		int uIndex = index % uvAnimationTileX;
		// Example on a 4x4 grid at index 5: uIndex 1, vIndex 1, size 0.25, giving offset (0.25, 1
		// - 0.25 - 0.25 = 0.5).
		int vIndex = index / uvAnimationTileX;
		//build offset
		//v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2( uIndex * size.x, 1.0f - size.y - vIndex * size.y );
		GetComponent<Renderer>().material.SetTextureOffset( "_MainTex", offset );
		GetComponent<Renderer>().material.SetTextureScale( "_MainTex", size );
	}

	void Update() {
		if ( stop ) {
			return;
		}

		DeltaTime += Time.deltaTime;
		// With DelaySecond at 0 the index moves on every frame, so the playback speed then depends
		// on frame rate.
		if ( DeltaTime >= DelaySecond ) {

			// Ping-pong runs only while Loop is off; with both flags set, neither branch runs, the
			// index never changes and the same tile is redrawn.
			if ( Pingpong && !Loop ) {
				// Direction flips at the ends, so a 2x2 sheet plays 0,1,2,3,2,1,0,1 and so on.
				if ( index == (uvAnimationTileX * uvAnimationTileY) - 1 ) {
					PingpongFlag = false;
				} else if ( index == 0 ) {
					PingpongFlag = true;
				}
				if (PingpongFlag) {
					index++;
					DeltaTime = 0.0f;
				} else {
					index--;
					DeltaTime = 0.0f;
				}

			} else if ( !Pingpong ) {
				// When looping, the index steps to X*Y and the modulo below wraps it to 0; without
				// Loop, playback stops on the last tile and the early return skips the redraw.
				if ( index == (uvAnimationTileX * uvAnimationTileY) - 1 ) {
					if ( Loop ) {
						index++;
						DeltaTime = 0.0f;
					} else {
						stop = true;
						return;
					}
				} else {
					index++;
					DeltaTime = 0.0f;
				}

			}
		}

		// Keeps the index inside 0..X*Y-1 after the loop case has stepped past the end.
		index %= uvAnimationTileX * uvAnimationTileY;

		if (uvAnimationTileX == 0) {
			Debug.Log ("uvAnimationTileX = 0");
		}
		if (uvAnimationTileY == 0) {
			Debug.Log ("uvAnimationTileY = 0");
		}
		//Size of every tile
		Vector2 size = new Vector2( 1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY );

		//split into horizontal and vertical index
		int uIndex = index % uvAnimationTileX;
		int vIndex = index / uvAnimationTileX;

		//build offset
		//v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2( uIndex * size.x, 1.0f - size.y - vIndex * size.y );

		// Reading Renderer.material gives this renderer its own material instance, so changing the
		// offset here does not affect other objects that share the material.
		GetComponent<Renderer>().material.SetTextureOffset( "_MainTex", offset );
		GetComponent<Renderer>().material.SetTextureScale( "_MainTex", size );
	}
}
//////////////////// End of GIFfast ////////////////////


//////////////////// IgnoreCHaracterController //////////////////// 
public class IgnoreCHaracterController : MonoBehaviour {
	CharacterController controller;
	Collider[] colliders;

	/// <summary>
	/// Turns off contacts between the controller's collider and every other collider on this object
	/// and its children that is enabled at Start, so the character's own parts do not push against
	/// it. The object must carry a CharacterController, or controller is null and the loop throws.
	/// </summary>
	void Start ()
	{
		controller = GetComponent<CharacterController>();
		colliders = GetComponentsInChildren<Collider>();
		foreach(Collider col in colliders)
		{
			if(col.enabled)
				if(col != controller.GetComponent<Collider>())
					Physics.IgnoreCollision( col, controller.GetComponent<Collider>());
		}
	}

	void Update () {
	}
}
//////////////////// End of IgnoreCHaracterController //////////////////// 


//////////////////// IgnoreOutsideCollision ////////////////////
public class IgnoreOutsideCollision : MonoBehaviour {
	
	public Collider outsideCollider;
	
	void Start () {
		ignoreCollision ();
	}
	
	void Update () {
	}
		
	/// <summary>
	/// Public so it can be run again after children are added; it only covers colliders that are
	/// enabled at the time of the call, and outsideCollider must be assigned.
	/// </summary>
	public void ignoreCollision() {
		foreach ( Collider col in GetComponentsInChildren<Collider>() ) {
			if(col.enabled)
				if(col != outsideCollider)
					Physics.IgnoreCollision( col, outsideCollider);
		}
	}
}
//////////////////// End of IgnoreOutsideCollision ////////////////////

//////////////////// LookAtCamera ////////////////////
public class LookAtCamera : MonoBehaviour {
    /// <summary>
    /// Taken once from Camera.main in Start, so a main camera must exist when this component
    /// starts.
    /// </summary>
    GameObject cameraToLookAt;
 
    public enum LookType{Free,Horizontal}
    public LookType lookType;
 
    /// <summary>
    /// Values are yaw angles in degrees applied after LookAt; for example, Back turns the object
    /// 180 degrees so that its +Z axis points away from the camera.
    /// </summary>
    public enum FaceType{Forward=0,Back=180,Left=90,Right=-90}
    public FaceType faceType;
 
    void Start(){
        cameraToLookAt = Camera.main.gameObject;
    }
 
    void LateUpdate(){
        // Horizontal mode keeps only the height difference in v, so the target is the camera's x
        // and z at the object's own height and the object turns only around its vertical axis.
        // Example: object (0,0,0), camera (3,5,4) gives v (0,5,0) and target (3,0,4).
        if(lookType==LookType.Horizontal){
            Vector3 v=cameraToLookAt.transform.position - transform.position;
            v.x=v.z=0.0f;
            transform.LookAt(cameraToLookAt.transform.position - v,transform.up);
            // Rotate uses local space by default, so the offset turns the object about its own up
            // axis.
            transform.Rotate(Vector3.up,(int)faceType);
        }else{
            transform.LookAt(cameraToLookAt.transform,transform.up);
            transform.Rotate(Vector3.up,(int)faceType);
        }
    }
 
    /// <summary>
    /// Unity sends these two callbacks only when a Renderer is on the same object; while no camera
    /// sees the object, the component is disabled and LateUpdate stops.
    /// </summary>
    void OnBecameVisible(){
        this.enabled=true;
    }
 
    void OnBecameInvisible(){
        this.enabled=false;
    }
 
}
//////////////////// End of LookAtCamera ////////////////////

//////////////////// LookAtCameraForPlane ////////////////////
public class LookAtCameraForPlane : MonoBehaviour {
    GameObject cameraToLookAt;
 
    void Start(){
		if (Camera.main != null) {
			cameraToLookAt = Camera.main.gameObject;
		}
    }
 
    /// <summary>
    /// Picks up the main camera lazily, so it works if the camera appears after this object; in the
    /// frame the camera is found, the object does not rotate.
    /// </summary>
    void LateUpdate(){
		if (cameraToLookAt == null) {
			if (Camera.main != null) {
				cameraToLookAt = Camera.main.gameObject;
			}
			return;
		}
        transform.LookAt(cameraToLookAt.transform);
        // After LookAt points +Z at the camera, the extra 90 degrees about local X turns local +Y
        // to where +Z pointed, so a plane whose face normal is +Y faces the camera.
        transform.Rotate(90.0f,0.0f,0.0f);
    }
 
    void OnBecameVisible(){
        this.enabled=true;
    }
 
    void OnBecameInvisible(){
        this.enabled=false;
    }
}
//////////////////// End of LookAtCameraForPlane ////////////////////

//////////////////// M_AddExplosionForce ////////////////////
public class M_AddExplosionForce : MonoBehaviour {

	public float m_Radius = 5.0f;
	public float m_Power = 10.0f;
	public float m_UpwardsModifier = 10.0f;

	void Start ()
	{
		Vector3 explosionPos = transform.position;
		// Does the same as AddExplosionForce: a single push, at Start, on every Rigidbody whose
		// collider lies within m_Radius.
		Collider[] colliders = Physics.OverlapSphere(explosionPos, m_Radius);
		foreach (Collider hit in colliders) {
			if (hit && hit.GetComponent<Rigidbody>()) {
				hit.GetComponent<Rigidbody>().AddExplosionForce(m_Power, explosionPos, m_Radius, m_UpwardsModifier);
			}
		}
	}
}
//////////////////// End of M_AddExplosionForce ////////////////////

//////////////////// M_AnimationEventSettingMain ////////////////////
public class M_AnimationEventSettingMain : MonoBehaviour {
	
}
//////////////////// End of M_AnimationEventSettingMain ////////////////////

//////////////////// M_BumpMapUVScroller ////////////////////
public class M_BumpMapUVScroller : MonoBehaviour {

	public float m_VerticalSpeed = 0.1f;
	public float m_HorizontalSpeed = 0.1f;

	/// <summary>
	/// The offset is taken from total elapsed time rather than summed per frame, so the scroll
	/// speed does not depend on frame rate; at speed 0.1 and t = 5 s the offset is 0.5.
	/// </summary>
	void Update () {
		float v = Time.time * m_VerticalSpeed;
		float h = Time.time * m_HorizontalSpeed;
		
		GetComponent<Renderer>().material.SetTextureOffset ("_BumpMap", new Vector2(h, v));
	}
}
//////////////////// End of M_BumpMapUVScroller ////////////////////

//////////////////// M_CombineChildren ////////////////////
[AddComponentMenu ("Mesh/Combine Children")]
public class M_CombineChildren : MonoBehaviour {
	public bool generateTriangleStrips = true;


	/// <summary>
	/// GetComponentsInChildren includes this object's own MeshFilter, so its mesh is merged too.
	/// </summary>
	void Start () {
		Component[] filters = GetComponentsInChildren (typeof(MeshFilter));
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();

		for (int i=0;i<filters.Length;i++)
		{
			MeshFilter filter = (MeshFilter) filters[i];
			Renderer curRenderer = filters[i].GetComponent<Renderer>();
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
		
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Maps the child's vertices from its local space to world space and then into this
				// object's local space, so the merged mesh lines up under this object's transform.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;

				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Clamps to the last submesh when a renderer has more materials than the mesh
					// has submeshes; for example, 3 materials on a 2-submesh mesh send material 2
					// to submesh 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);

					// Groups instances by Material reference, so children that share one material
					// end up in the same merged mesh.
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null) {
						objects.Add(instance);
					}
					else
					{
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMesh.Add(materials[m], objects);
					}
				}

				// Hides each source renderer so its geometry is not drawn twice; the source
				// GameObjects stay in the scene.
				curRenderer.enabled = false;
			}
		}

		foreach (DictionaryEntry de in materialToMesh)
		{
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
		
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer, then update mesh of the mesh filter 
				if (GetComponent(typeof(MeshFilter)) == null) {
					// Only in this single-material case is this object's own renderer turned back
					// on; with several materials it stays disabled and the child objects do the
					// drawing.
					gameObject.AddComponent(typeof(MeshFilter));
				}
				if (!GetComponent("MeshRenderer")) {
					gameObject.AddComponent<MeshRenderer>();
				}
				
				((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				GetComponent<Renderer>().material = (Material)de.Key;
				GetComponent<Renderer>().enabled = true;
			}
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object 
			else
			{
				// The child is placed at identity local position, rotation and scale because the
				// vertices were already moved into this object's local space.
				GameObject go = new GameObject ("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent<MeshRenderer>();
				go.GetComponent<Renderer>().material = (Material)de.Key;
				((MeshFilter)go.GetComponent(typeof(MeshFilter))).mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
//////////////////// End of M_CombineChildren ////////////////////

//////////////////// M_DestroyHitEffect ////////////////////
public class M_DestroyHitEffect : MonoBehaviour {
	public float m_LifeTime = 0.5f;
	private float m_DelayTime = 0.1f;

	public Vector3 m_StartPosition;
	
	/// <summary>
	/// Always destroys its own GameObject; unlike DestroyHitEffect, there is no way to set a
	/// different object.
	/// </summary>
	IEnumerator Start() {
		transform.position += transform.TransformDirection(m_StartPosition);
		
		yield return StartCoroutine( DestroyObj() );
	}
	
	IEnumerator DestroyObj() {
		if(m_LifeTime > 0) {
			yield return new WaitForSeconds( m_LifeTime );
			//	kill
			Destroy( gameObject );
		} else {
			// When the lifetime is not positive and there is no Animation component, the
			// coroutines are stopped and the object is not destroyed.
			if( GetComponent<Animation>() == null ) {
				StopAllCoroutines();
				yield break;
			}
			while( GetComponent<Animation>().isPlaying ) {
				//	Wait the animation is finish
				yield return new WaitForSeconds( m_DelayTime );
			}
			Destroy( gameObject );
		}
	}
}
//////////////////// End of M_DestroyHitEffect ////////////////////

//////////////////// M_GIFfast ////////////////////
public class M_GIFfast : MonoBehaviour {
	public bool m_Loop;
	public bool m_Pingpong;
	public bool m_Stop;
	public float m_DelaySecond;

	public int m_UVAnimationTileX = 4;
	public int m_UVAnimationTileY = 4;
	/// <summary>
	/// Computed once in Start together with m_TextureSize, so changing the tile counts after Start
	/// does not change the playback.
	/// </summary>
	private int m_TextureCount;
	private int m_TexureIndex = 0;
	private int m_Increase = 1;
	private float m_DeltaTime;
	private Vector2 m_TextureSize;


	/// <summary>
	/// The texture scale is set once here; later steps change only the offset.
	/// </summary>
	void Start() {
		m_TextureSize = new Vector2( 1.0f / m_UVAnimationTileX, 1.0f / m_UVAnimationTileY );
		m_TextureCount = m_UVAnimationTileX * m_UVAnimationTileY;

		GetComponent<Renderer>().material.SetTextureScale( "_MainTex", m_TextureSize );
		
		setTextureUV();
	}

	void Update() {
		if( m_Stop ) {
			return;
		}

		// Both flags on logs an error every frame and freezes the animation until one of them is
		// cleared.
		if( m_Pingpong && m_Loop ) {
			Debug.LogError( "Pingpong & Loop can't be True at the same time" );
			return;
		}

		m_DeltaTime += Time.deltaTime;
		if( m_DeltaTime < m_DelaySecond ) {
			return;
		}

		// Ping-pong only picks the direction; LoopProgress then steps by m_Increase. In the other
		// mode the last tile stops playback unless m_Loop is set, and m_Stop can be cleared again
		// to resume.
		if( m_Pingpong ) {
			PingpongProgress();
		} else {
			if( m_TexureIndex == m_TextureCount - 1 && m_Loop == false ) {
				m_Stop = true;
				return;
			}
		}
		LoopProgress();

		// With Loop on, the step past the last tile wraps back to 0 here; in ping-pong mode the
		// index stays in range anyway.
		m_TexureIndex %= m_TextureCount;
		setTextureUV();
	}

	void PingpongProgress() {
		if( m_TexureIndex == m_TextureCount - 1 ) {
			m_Increase = -1;
		} else if( m_TexureIndex == 0 ){
			m_Increase = 1;
		}
	}

	void LoopProgress() {
		m_TexureIndex += m_Increase;
		m_DeltaTime = 0.0f;
	}

	void setTextureUV() {
		int uIndex = m_TexureIndex % m_UVAnimationTileX;
		int vIndex = m_TexureIndex / m_UVAnimationTileX;
		
		//build offset
		//v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2( uIndex * m_TextureSize.x, 1.0f - m_TextureSize.y - vIndex * m_TextureSize.y );
		
		GetComponent<Renderer>().material.SetTextureOffset( "_MainTex", offset );
	}

	void OnBecameVisible(){
		this.enabled=true;
	}
 
	void OnBecameInvisible(){
		this.enabled=false;
	}
}
//////////////////// End of M_GIFfast ////////////////////

//////////////////// M_GIFRandom ////////////////////
public class M_GIFRandom : MonoBehaviour {
	public bool  m_Loop;
	public bool  m_Pingpong;
	public bool  m_Stop;
	public float m_DelaySecondMin;
	public float m_DelaySecondMax;
	public int m_UVAnimationTileX = 4;
	public int m_UVAnimationTileY = 4;
	/// <summary>
	/// Starts at 0, so the first step happens on the first Update; after that, every step picks a
	/// new delay.
	/// </summary>
	private float m_DelaySecond;
	private int m_TexureIndex = 0;
	private int m_Increase = 1;
	private float m_DeltaTime;	
	private Vector2 m_TextureSize;


	void Start() {
		m_TextureSize = new Vector2( 1.0f / m_UVAnimationTileX, 1.0f / m_UVAnimationTileY );
		
		GetComponent<Renderer>().material.SetTextureScale( "_MainTex", m_TextureSize );

		setTextureUV();
	}

	void Update() {
		if( m_Stop ) {
			return;
		}
		
		if( m_Pingpong && m_Loop ) {
			Debug.LogError( "Pingpong & Loop can't be True at the same time" );
			return;
		}

		m_DeltaTime += Time.deltaTime;
		if( m_DeltaTime < m_DelaySecond ) {
			return;
		}

		if( m_Pingpong ) {
			PingpongProgress();
		} else {
			if( m_TexureIndex == m_UVAnimationTileX * m_UVAnimationTileY - 1 && m_Loop == false ) {
				m_Stop = true;
				return;
			}
		}
		LoopProgress();
		// The delay is drawn after the step, so it sets how long the new tile stays on screen;
		// Random.Range with floats can return any value from min to max.
		RandomProgress();

		m_TexureIndex %= m_UVAnimationTileX * m_UVAnimationTileY;
		setTextureUV();
	}

	void PingpongProgress() {
		if( m_TexureIndex == m_UVAnimationTileX * m_UVAnimationTileY - 1 ) {
			m_Increase = -1;
		} else if( m_TexureIndex == 0 ){
			m_Increase = 1;
		}
	}
	
	void LoopProgress() {
		m_TexureIndex += m_Increase;
		m_DeltaTime = 0.0f;
	}

	void RandomProgress() {
		m_DelaySecond = Random.Range( m_DelaySecondMin, m_DelaySecondMax );
	}
	
	void setTextureUV() {
		int uIndex = m_TexureIndex % m_UVAnimationTileX;
		int vIndex = m_TexureIndex / m_UVAnimationTileX;
		
		//build offset
		//v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2( uIndex * m_TextureSize.x, 1.0f - m_TextureSize.y - vIndex * m_TextureSize.y );
		
		GetComponent<Renderer>().material.SetTextureOffset( "_MainTex", offset );
	}
	
	void OnBecameVisible(){
		this.enabled=true;
	}
	
	void OnBecameInvisible(){
		this.enabled=false;
	}
}
//////////////////// End of M_GIFRandom ////////////////////


//////////////////// M_IgnoreCHaracterController //////////////////// 
public class M_IgnoreCHaracterController : MonoBehaviour {
	CharacterController controller;
	Collider[] colliders;
	
	void Start ()
	{
		// Same collision exclusion as IgnoreCHaracterController; it needs a CharacterController on
		// this object.
		controller = GetComponent<CharacterController>();
		colliders = GetComponentsInChildren<Collider>();
		foreach(Collider col in colliders)
		{
			if( col.enabled ) {
				if( col != controller.GetComponent<Collider>() ) {
					Physics.IgnoreCollision( col, controller.GetComponent<Collider>());
				}
			}
		}
	}
}
//////////////////// End of M_IgnoreCHaracterController //////////////////// 

//////////////////// M_LayerCullDistance ////////////////////
public class M_LayerCullDistance : MonoBehaviour {
	void Start () {
		// One entry per layer (32 layers); a zero entry leaves that layer at the camera's far clip
		// distance, and only layer 1 is cut off beyond 50 units. The object must carry a Camera.
		float[] distances = new float[32];
		distances[1] = 50;
		GetComponent<Camera>().layerCullDistances = distances;
	}
}
//////////////////// End of M_LayerCullDistance ////////////////////

//////////////////// M_LightController ////////////////////
public class M_LightController : MonoBehaviour {
	public float m_IntensityMin;
	public float m_IntensityMax = 1.0f;
	public float m_TwinkleTimeMin;
	public float m_TwinkleTimeMax = 1.0f;
	private Light m_Light;
	
	void Start () {
		m_Light = GetComponent<Light>();
		
		setIntensity();
	}
	
	void setIntensity() {
		// Cancels every pending Invoke on this behaviour, so calling this method again does not
		// start a second timer chain.
		CancelInvoke();
		
		m_Light.intensity = Random.Range( m_IntensityMin, m_IntensityMax );
		
		// Schedules itself again, so the intensity keeps changing forever; with the default ranges
		// it moves between 0 and 1 at random intervals of up to 1 s.
		Invoke( "setIntensity", Random.Range( m_TwinkleTimeMin, m_TwinkleTimeMax ) );
	}
}
//////////////////// End of M_LightController ////////////////////

//////////////////// M_LookAtCamera ////////////////////
public class M_LookAtCamera : MonoBehaviour {
    private GameObject cameraToLookAt;
 
    public enum LookType{Free,Horizontal}
    public LookType lookType;
 
    public enum FaceType{Forward=0,Back=180,Left=90,Right=-90}
    public FaceType faceType;

	void Start(){
		if( Camera.main != null ) {
        	cameraToLookAt = Camera.main.gameObject;
		}
    }
 
    void LateUpdate(){
		// Same as LookAtCamera, except the main camera may appear later; no rotation is done until
		// one is found.
		if( cameraToLookAt == null ) {
			if( Camera.main != null ) {
        		cameraToLookAt = Camera.main.gameObject;
			}
			return;
		}
        
		if(lookType==LookType.Horizontal){
            Vector3 v=cameraToLookAt.transform.position - transform.position;
            v.x=v.z=0.0f;
            transform.LookAt(cameraToLookAt.transform.position - v,transform.up);
            transform.Rotate(Vector3.up,(int)faceType);
        }else{
            transform.LookAt(cameraToLookAt.transform,transform.up);
            transform.Rotate(Vector3.up,(int)faceType);
        }
    }
 
    void OnBecameVisible(){
        this.enabled=true;
    }
 
    void OnBecameInvisible(){
        this.enabled=false;
    }
}
//////////////////// End of M_LookAtCamera ////////////////////

//////////////////// M_LookAtCameraForPlane ////////////////////
public class M_LookAtCameraForPlane : MonoBehaviour {
    private GameObject cameraToLookAt;
	
    void Start(){
		if( Camera.main != null ) {
        	cameraToLookAt = Camera.main.gameObject;
        }
    }
	
    void LateUpdate(){
		// Same lazy camera lookup as LookAtCameraForPlane, including a frame without rotation once
		// the camera is found.
		if( cameraToLookAt == null ) {
			if( Camera.main != null ) {
        		cameraToLookAt = Camera.main.gameObject;
			}
			return;
		}
		
        transform.LookAt(cameraToLookAt.transform);
        transform.Rotate(90.0f,0.0f,0.0f);
    }
	
    void OnBecameVisible(){
        this.enabled=true;
    }

    void OnBecameInvisible(){
        this.enabled=false;
    }
}
//////////////////// End of M_LookAtCameraForPlane ////////////////////


//////////////////// M_LookAtTarget ////////////////////
public class M_LookAtTarget : MonoBehaviour {
    private Transform target;
	
	public void setTarget(Transform target) {
		this.target = target;
	}
	
    void Update(){
        // Does nothing until setTarget is called; a destroyed target compares equal to null in
        // Unity, so turning stops then too.
        if( target == null ) {
			return;
		}
        
        transform.LookAt(target, transform.up);
    }
}
//////////////////// End of M_LookAtTarget ////////////////////

//////////////////// M_MouseOrbitImproved ////////////////////
[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class M_MouseOrbitImproved : MonoBehaviour {
	public float m_YPositionLimit = 0.005f;
	public Transform m_Target;
	public float m_Distance = 5.0f;
	public float m_XSpeed = 120.0f;
	public float m_YSpeed = 120.0f;
	
	public float m_YMinLimit = -20f;
	public float m_YMaxLimit = 80f;

	public float m_DistanceMin = .5f;
	public float m_DistanceMax = 15f;

	private float m_XAngle = 0.0f;
	private float m_YAngle = 0.0f;


	/// <summary>
	/// Starts from the current rotation so the camera does not jump on the first frame; freezing
	/// the Rigidbody's rotation keeps physics from turning it.
	/// </summary>
	void Start () {
		Vector3 angles = transform.eulerAngles;
		m_XAngle = angles.y;
		m_YAngle = angles.x;

		// Make the rigid body not change rotation
		if (GetComponent<Rigidbody>())
		{
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}
	
	void LateUpdate () {
		if (m_Target) {
			if (Input.GetMouseButton(1)) {
				// Horizontal speed is scaled by the distance, so a farther camera turns faster.
				// Example: axis 1, speed 120, distance 5 gives 120 * 5 * 0.02 = 12 degrees; the
				// vertical equivalent is 120 * 0.02 = 2.4 degrees.
				m_XAngle += Input.GetAxis("Mouse X") * m_XSpeed * m_Distance * 0.02f;
				m_YAngle -= Input.GetAxis("Mouse Y") * m_YSpeed * 0.02f;
			}

			m_YAngle = ClampAngle(m_YAngle, m_YMinLimit, m_YMaxLimit);
			
			Quaternion rotation = Quaternion.Euler(m_YAngle, m_XAngle, 0);

			// The scroll wheel zooms whether or not the button is held, changing the distance by 5
			// per axis unit within 0.5..15.
			m_Distance = Mathf.Clamp(m_Distance - Input.GetAxis("Mouse ScrollWheel") * 5, m_DistanceMin, m_DistanceMax);
			
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -m_Distance);
			// Places the camera m_Distance behind the target along the rotated -Z axis; with both
			// angles at 0, distance 5 and the target at the origin, this gives (0,0,-5).
			Vector3 position = rotation * negDistance + m_Target.position;

			// Height changes smaller than m_YPositionLimit are dropped, so the camera's y stays
			// where it is.
			if( Mathf.Abs( position.y - transform.position.y ) < m_YPositionLimit ) {
				position.y = transform.position.y;
			}


			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	/// <summary>
	/// Wraps only once by 360 and then clamps; for example, -370 becomes -10, which stays inside
	/// [-20, 80], and 400 becomes 40.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
//////////////////// End of M_MouseOrbitImproved ////////////////////
