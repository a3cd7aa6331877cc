// Stand-in for the Unity engine API (GL, Graphics, Shader, Material, Mesh, renderers, Light, RenderSettings, ParticleSystem): they hold what is set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary> Immediate-mode drawing; nothing is drawn. </summary>
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadPixelMatrix( float fLeft, float fRight, float fBottom, float fTop ) { }
		public static void Begin( int nMode ) { }
		public static void End() { }
		public static void Color( Color col ) { }
		public static void TexCoord( Vector3 v ) { }
		public static void TexCoord2( float x, float y ) { }
		public static void Vertex( Vector3 v ) { }
		public static void Vertex3( float x, float y, float z ) { }
	}

	/// <summary> Mesh drawing; nothing is drawn. </summary>
	public static class Graphics
	{
		public static void DrawMeshNow( Mesh mesh, Vector3 vPos, Quaternion rot ) { }
	}

	/// <summary> A shader, known by its name; each name answers one shader. </summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> ms_dictShaders = new Dictionary<string, Shader>();

		public static Shader Find( string strName )
		{
			if( !ms_dictShaders.TryGetValue( strName, out Shader shader ) )
				ms_dictShaders[strName] = shader = new Shader { name = strName };
			return shader;
		}
	}

	/// <summary> A shader with its property values (mainTexture is "_MainTex", color is "_Color"). </summary>
	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, object> m_dictProperties = new Dictionary<string, object>();

		public Material( Shader shader )
		{
			this.shader = shader;
			color = Color.white;
		}

		public Material( Material source )
		{
			shader = source.shader;
			m_dictProperties = new Dictionary<string, object>( source.m_dictProperties );
		}

		public Texture mainTexture
		{
			get { return m_dictProperties.TryGetValue( "_MainTex", out object o ) ? (Texture)o : null; }
			set { SetTexture( "_MainTex", value ); }
		}

		public Color color
		{
			get { return (Color)m_dictProperties["_Color"]; }
			set { SetColor( "_Color", value ); }
		}

		/// Answers that the pass can be used.
		public bool SetPass( int nPass )
		{
			return true;
		}

		public void SetTexture( string strName, Texture tex )
		{
			m_dictProperties[strName] = tex;
		}

		public void SetColor( string strName, Color col )
		{
			m_dictProperties[strName] = col;
		}
	}

	/// <summary> An axis-aligned box. </summary>
	public struct Bounds
	{
		public Vector3 size;
	}

	/// <summary> Vertex data; bounds follow the vertices. </summary>
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void MarkDynamic() { }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public Bounds bounds
		{
			get
			{
				if( vertices.Length == 0 )
					return new Bounds();
				Vector3 vMin = vertices[0], vMax = vertices[0];
				foreach( Vector3 v in vertices )
				{
					vMin = new Vector3( Mathf.Min( vMin.x, v.x ), Mathf.Min( vMin.y, v.y ), Mathf.Min( vMin.z, v.z ) );
					vMax = new Vector3( Mathf.Max( vMax.x, v.x ), Mathf.Max( vMax.y, v.y ), Mathf.Max( vMax.z, v.z ) );
				}
				return new Bounds { size = vMax - vMin };
			}
		}
	}

	/// <summary> Holds the mesh of its GameObject. </summary>
	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	/// <summary> Base of the renderers: a material of their own. </summary>
	public class Renderer : Component
	{
		[SerializeField] Material m_material;
		bool m_bOwnMaterial;

		/// On first read the shared material (set in the scene or copied with the object) is copied, as in the engine.
		public Material material
		{
			get
			{
				if( !m_bOwnMaterial )
				{
					m_material = m_material == null ? new Material( Shader.Find( "Diffuse" ) ) : new Material( m_material );
					m_bOwnMaterial = true;
				}
				return m_material;
			}
			set
			{
				m_material = value;
				m_bOwnMaterial = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	/// <summary> A light: colour and shadow strength. </summary>
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float shadowStrength = 1f;
	}

	/// <summary> Scene-wide lighting. </summary>
	public static class RenderSettings
	{
		public static Color ambientLight = new Color( 0.2f, 0.2f, 0.2f );
	}

	/// <summary> Holds the particles last set on it. </summary>
	public class ParticleSystem : Component
	{
		/// <summary> One particle. </summary>
		public struct Particle
		{
			public Vector3 position;
			public float lifetime;
			public Color32 color;
			public float size;
			public float rotation;
		}

		internal Particle[] m_aParticles = new Particle[0];

		public void SetParticles( Particle[] aParticles, int nSize )
		{
			m_aParticles = new Particle[nSize];
			System.Array.Copy( aParticles, m_aParticles, nSize );
		}
	}
}
