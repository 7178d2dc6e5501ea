// Stand-in for the 2D Toolkit (tk2d) sprites: tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite,
// tk2dSpriteFromTexture, tk2dSpriteCollectionData, tk2dSpriteDefinition, tk2dSpriteCollectionSize, tk2dSystem,
// tk2dSpriteAttachPoint. No art: a collection hands out an id for each new sprite name; sizes come from
// the dimensions, the texture or a 1x1 default; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	public Vector3 boundsCenter, boundsSize = new Vector3(1f, 1f, 0f);
	public Bounds GetBounds() { return new Bounds(boundsCenter, boundsSize); }
	public Bounds GetUntrimmedBounds() { return GetBounds(); }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string spriteCollectionName;
	readonly List<tk2dSpriteDefinition> m_Defs = new List<tk2dSpriteDefinition>();

	// The id of a name seen before, else a new id for it (there is no art to miss).
	public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, 0); }
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		if (name == null) return defaultValue;
		int id = m_Defs.FindIndex(d => d.name == name);
		if (id >= 0) return id;
		m_Defs.Add(new tk2dSpriteDefinition { name = name });
		return m_Defs.Count - 1;
	}
	// An id never handed out reads as a blank 1x1 sprite.
	internal tk2dSpriteDefinition GetDefinition(int id) { return id >= 0 && id < m_Defs.Count ? m_Defs[id] : new tk2dSpriteDefinition { name = "" }; }
}

public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100f;
	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter) { return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter }; }
}

public static class tk2dSystem
{
	public static T LoadResourceByName<T>(string name) where T : Object
	{
		T res = Resources.Load<T>(name);
		tk2dSpriteCollectionData data = res as tk2dSpriteCollectionData;
		if (data != null && string.IsNullOrEmpty(data.spriteCollectionName)) data.spriteCollectionName = name;
		return res;
	}
}

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null) collection = (tk2dSpriteCollectionData)Resources.Placeholder(name + " collection", typeof(tk2dSpriteCollectionData));
			return collection;
		}
		set { collection = value; Build(); }
	}
	public int spriteId { get { return _spriteId; } set { _spriteId = value; Build(); } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; Build(); } }
	public bool FlipX { get { return _scale.x < 0f; } set { if (value != FlipX) scale = new Vector3(-_scale.x, _scale.y, _scale.z); } }
	public bool FlipY { get { return _scale.y < 0f; } set { if (value != FlipY) scale = new Vector3(_scale.x, -_scale.y, _scale.z); } }

	public tk2dSpriteDefinition CurrentSprite { get { return Collection.GetDefinition(_spriteId); } }
	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }

	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }
	public bool SetSprite(string spriteName) { spriteId = Collection.GetSpriteIdByName(spriteName, -1); return true; }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) { collection = newCollection; spriteId = newSpriteId; }
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) { collection = newCollection; return SetSprite(spriteName); }

	// The unscaled box in local space; GetBounds scales it.
	protected virtual Bounds LocalBounds() { return CurrentSprite.GetBounds(); }
	public Bounds GetUntrimmedBounds() { return GetBounds(); }
	public Bounds GetBounds()
	{
		Bounds b = LocalBounds();
		Vector3 c = Vector3.Scale(b.center, _scale), s = Vector3.Scale(b.size, _scale);
		return new Bounds(c, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
	}

	protected virtual void Awake() { Build(); }
	// The mesh is a quad over the bounds, so the renderer's bounds follow the sprite.
	protected void Build()
	{
		MeshFilter mf = gameObject != null ? GetComponent<MeshFilter>() : null;
		if (mf == null) return;
		Bounds b = GetBounds();
		Vector3 lo = b.min, hi = b.max;
		mf.sharedMesh = new Mesh { vertices = new[] { lo, new Vector3(hi.x, lo.y, lo.z), new Vector3(lo.x, hi.y, lo.z), hi } };
	}

	// The offset of a box of this size whose anchor point sits at the origin.
	internal static Vector3 AnchorCenter(Anchor anchor, Vector2 size)
	{
		int a = (int)anchor;
		return new Vector3((1 - a % 3) * size.x * 0.5f, (1 - a / 3) * size.y * 0.5f, 0f);
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] Anchor _anchor = Anchor.LowerLeft;
	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; Build(); } }
	public Anchor anchor { get { return _anchor; } set { _anchor = value; Build(); } }
	protected override Bounds LocalBounds() { return new Bounds(AnchorCenter(_anchor, _dimensions), _dimensions); }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	[SerializeField] Texture texture;
	[SerializeField] tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
	[SerializeField] tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	// Makes a one-sprite collection the size of the texture and shows it on the object's sprite.
	// Callers may pass a fourth argument (0); it changes nothing here.
	public void Create(tk2dSpriteCollectionSize size, Texture texture, tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter, int extra = 0)
	{
		this.texture = texture; spriteCollectionSize = size; this.anchor = anchor;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>() ?? gameObject.AddComponent<tk2dSprite>();
		tk2dSpriteCollectionData data = (tk2dSpriteCollectionData)Resources.Placeholder(name + " texture", typeof(tk2dSpriteCollectionData));
		data.spriteCollectionName = texture != null ? texture.name : "";
		int id = data.GetSpriteIdByName(data.spriteCollectionName);
		tk2dSpriteDefinition def = data.GetDefinition(id);
		if (texture != null) def.boundsSize = new Vector3(texture.width / size.pixelsPerMeter, texture.height / size.pixelsPerMeter, 0f);
		def.boundsCenter = tk2dBaseSprite.AnchorCenter(anchor, def.boundsSize);
		sprite.SetSprite(data, id);
	}
}

public class tk2dSpriteAttachPoint : MonoBehaviour { }
