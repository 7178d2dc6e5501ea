// Stand-in for TextMeshPro (namespace TMPro): TMP_Text, TextMeshPro and VertexGradient. The text and its
// colours are held; nothing is drawn. The mesh (and so bounds) follows the text at ForceMeshUpdate and
// at the end of each frame, sized plainly: width = longest line's characters x fontSize x 0.5,
// height = lines x fontSize.
using UnityEngine;

namespace TMPro
{
	public struct VertexGradient
	{
		public Color topLeft, topRight, bottomLeft, bottomRight;
		public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }
		public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
		{
			this.topLeft = topLeft; this.topRight = topRight; this.bottomLeft = bottomLeft; this.bottomRight = bottomRight;
		}
	}

	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	public class TMP_Text : MonoBehaviour
	{
		[SerializeField] protected string m_text = "";
		[SerializeField] protected Color m_fontColor = Color.white;
		[SerializeField] protected Color32 m_faceColor = new Color32(255, 255, 255, 255);
		[SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
		[SerializeField] protected bool m_enableVertexGradient;
		[SerializeField] protected float m_fontSize = 36f;
		Bounds m_Bounds;
		string m_MeshText;
		float m_MeshSize;

		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public Color color { get { return m_fontColor; } set { m_fontColor = value; } }
		public Color32 faceColor { get { return m_faceColor; } set { m_faceColor = value; } }
		public VertexGradient colorGradient { get { return m_fontColorGradient; } set { m_fontColorGradient = value; } }
		public bool enableVertexGradient { get { return m_enableVertexGradient; } set { m_enableVertexGradient = value; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

		public Bounds bounds { get { return m_Bounds; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// The mesh is a quad over the text's box, so the renderer's bounds follow it too.
		public void ForceMeshUpdate()
		{
			m_Bounds = new Bounds(Vector3.zero, PreferredSize());
			m_MeshText = m_text; m_MeshSize = m_fontSize;
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf == null) return;
			Vector3 lo = m_Bounds.min, hi = m_Bounds.max;
			mf.sharedMesh = new Mesh { vertices = new[] { lo, new Vector3(hi.x, lo.y, 0f), new Vector3(lo.x, hi.y, 0f), hi } };
		}
		void Awake() { ForceMeshUpdate(); }
		void LateUpdate() { if (m_MeshText != m_text || m_MeshSize != m_fontSize) ForceMeshUpdate(); }

		Vector2 PreferredSize()
		{
			if (m_text.Length == 0) return Vector2.zero;
			string[] lines = m_text.Split('\n');
			int longest = 0;
			foreach (string l in lines) if (l.Length > longest) longest = l.Length;
			return new Vector2(longest * m_fontSize * 0.5f, lines.Length * m_fontSize);
		}
	}

	public class TextMeshPro : TMP_Text { }
}
