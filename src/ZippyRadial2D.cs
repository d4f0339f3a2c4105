using UnityEngine;

/// <summary>
/// Builds an arc ring mesh from degrees, two radii and width, then sets UVs, vertex colors, an
/// optional polygon collider and sorting from the same settings.
/// </summary>
[RequireComponent(typeof( MeshFilter))]
[RequireComponent(typeof( MeshRenderer))]
public class ZippyRadial2D : MonoBehaviour
{
	//RADIAL SHAPE SETTINGS
	[Header("Radial")]
	[Tooltip("Degrees of radial visibility")]
	public float degrees = 180f;
	[Tooltip("Default inner radius")]
	public float radius1 = 0.5f;
	[Tooltip("Default outer radius\nTip: UV scales with this radius")]
	public float radius2 = 1;
	//How thick is the radial?
	[Tooltip("Width of the radial")]
	public float width = 1f;
	[Tooltip("Grow radial from both sides")]
	public bool centerify;


	//MESH
	[Header("Mesh")]
	[Tooltip("Amount of triangles used to create mesh")]
	public int resolution = 250;
	[Tooltip("Changing degrees does not increase resolution")]
	public bool fixedResolution = true;
	//ONLY EXTERNAL MESH VERTICES
	public bool onlyOuterRadius;
	//FLIP NORMALS
	[Tooltip("Flip normals on negative degrees")]
	public bool flipNormals;

	//COLORING (VERTEX)
	[Header("Color")]
	[Tooltip("Vertex color of mesh")]
	public Color color = Color.cyan;

	//UV VALUES
	[Header("UV")]
	[Tooltip("UV Type")]
	public UVEnum UVType;
	//STRETCH UV WITH DEGREES
	public bool stretchWithDegrees;
	//Multiply UV
	[Tooltip("Multiply UV size")]
	public float UVScale = 1f;

	//SORTING
	[Header("Sprite Sorting")]
	[Tooltip("2D sorting order of the terrain.")]
	public int sortingOrder = 0;
	[Tooltip("2D sorting layer of the terrain.")]
	[UnluckSoftware.SortingLayer]
	public int sortingLayer = 0;

	//Collider
	[Header("Collider")]
	[Tooltip("Collider component")]
	public ColliderEnum colliderType;
	public int colliderResolution = 100;
	[Tooltip("Changing degrees does not increase resolution")]
	public bool colliderFixedResolution = true;

	//USE MESH VERTICES FOR COLLIDER Shape
	public bool useMeshData;
	//Use External Mesh Vertices for Collider
	public bool onlyOuterCollider = false;
	//MESH
	[HideInInspector] public Mesh mesh;
	[HideInInspector] public Vector3[] verts;
	[HideInInspector] public Color[] colors;
	[HideInInspector] public int[] triangles;
	[HideInInspector] public Vector2[] uvs;

	[HideInInspector] public Vector2[] colliderPoints;
	EdgeCollider2D cacheEdgeCollider;
	PolygonCollider2D cachePolygonCollider;
	MeshRenderer cacheMeshRenderer;
	MeshFilter cacheMeshFilter;

	#region Methods
	//Set Shape Degrees
	/// <summary>
	/// Sets degrees of radial
	/// </summary>
	/// <param name="degree"> Value to set degree </param>
	/// <param name="updateCollider"> Do update Collider? </param>
	/// <param name="setUV"> Do set UVs? </param>
	/// <param name="setColor"> Do set Color? </param>
	public void SetDegrees(float degree, bool updateCollider = true, bool setUV = true, bool setColor = true)
	{
		// Degrees are not clamped here, because LimitValues only runs from MeshUpdate.
		degrees = degree;
		// The geometry has to be rebuilt first, because the UV, color and collider steps read
		// verts and size their arrays to match it.
		if (!MeshGenRad()) return;
		if (setUV) MeshSetUV();
		if (setColor) MeshSetColor();
		if (updateCollider) MeshSetCollider();
	}
	/// <summary>
	/// Sets vertex color of Radial
	/// </summary>
	/// <param name="col">Value to set color</param>
	public void SetColor(Color col)
	{
		// This only refills the colors, so the mesh must already have its vertices.
		color = col;
		MeshSetColor();
	}
	#endregion

	#region INITIALIZATION
	void MeshUpdate()
	{
		//Caching meshfilter component
		if (cacheMeshFilter == null)
		{
			cacheMeshFilter = GetComponent<MeshFilter>();
		}

		//Limit Values
		LimitValues();
		//Create New Mesh if not available
		if (mesh == null) MeshNew();
		//assign mesh if not availble

		if (cacheMeshFilter.sharedMesh == null)
		{
			cacheMeshFilter.sharedMesh = mesh;
		}
		//Set Values
		if (degrees == 0 || resolution <= 0)
		{
			//Zero values!
			MeshNew();
			// A zero-degree arc leaves a fresh empty mesh and skips generation.
			return;
		}

		//Generate Radial!
		MeshGen();

	}
	void Awake()
	{
		MeshUpdate();
	}

	//NEW MESH
	void MeshNew()
	{
		// The new mesh is assigned to the filter straight away, so the old mesh is no longer
		// shown.
		mesh = new Mesh();
		mesh.name = "ZippyCircleMesh";
		cacheMeshFilter.sharedMesh = mesh;
	}

	//LIMIT VALUES
	void LimitValues()
	{
		//If degrees are greater than 360...
		if (degrees > 360f)
		{
			//Clamp degrees to 360
			degrees = 360f;
		}
		else if (degrees < -360f)
		{
			// Negative degrees sweep the arc the other way, and they are kept down to -360.
			degrees = -360f;
		}

		//If resolution is less than 3
		if (resolution < 3)
		{
			//Clamp resolution to 3
			resolution = 3;
		}

		//If outer radius is less than 0...
		if (radius2 < 0)
		{
			//Clamp radius to 0
			radius2 = 0;
		}
		//If inner radius is less than 0
		if (radius1 < 0)
		{
			//Clamp radius to 0
			radius1 = 0;
		}

		//If collider resolution is less than 3...
		if (colliderResolution < 3)
		{
			//Clamp resolution to 3
			colliderResolution = 3;
		}
	}
	#endregion

	#region GENERATE
	void MeshGen()
	{
		// If no arc can be built, UVs, colors, collider and sorting are all skipped and the
		// cleared mesh stays empty.
		if (!MeshGenRad()) return; // ERROR!

		MeshSetUV();
		MeshSetColor();
		MeshSetCollider();


		SpriteSorting();
	}

	void SpriteSorting()
	{
		if (!cacheMeshRenderer)
		{
			cacheMeshRenderer = GetComponent<MeshRenderer>();
		}
		cacheMeshRenderer.sortingOrder = sortingOrder;
		// The sortingLayer int is used directly as the layer ID.
		cacheMeshRenderer.sortingLayerID = sortingLayer;
	}
	#endregion
	#region RADIAL
	//GENERATE RADIAL
	bool MeshGenRad()
	{
		//Clear mesh...
		mesh.Clear();
		//Declare variables...
		//verticecount stores total amount of uuh... vertices... count!
		int verticeCount;
		//angle...
		float angle;
		//cx and cy are the inner and outer radii used for vertex calculation...
		float cx, cy, twodegreesanglecorrection = 0;

		//Inner and outer radius...
		if (radius1 > radius2)
		{
			float halfWidth = width * 0.5f;
			// Width pulls each radius toward the other by its own share. For example, radius1 0.5,
			// radius2 1 and width 0.5 give cx 0.625 and cy 0.75. Width 0 leaves the radii
			// unchanged.
			cx = Mathf.Max(radius2 + (radius2 * halfWidth), 0);
			cy = Mathf.Max(radius1 - (radius1 * halfWidth), 0);

		}
		else
		{
			float halfWidth = width * 0.5f;
			cx = Mathf.Max(radius1 + (radius1 * halfWidth), 0);
			cy = Mathf.Max(radius2 - (radius2 * halfWidth), 0);
		}


		//Resolutions...
		int _circleResolution;
		if (!fixedResolution)
		{
			// The step count scales with the arc. For example, 250 at 90 degrees gives ceil(62.5)
			// = 63, and at -90 it gives |ceil(-62.5)| = 62. Degrees between -360/resolution and 0
			// give 0.
			_circleResolution = Mathf.Abs(Mathf.CeilToInt(resolution * degrees / 360));
		}
		else
		{
			_circleResolution = resolution;
		}
		//Not possible
		if (_circleResolution == 0)
		{
			// This is reached when the rounding above gives zero steps.
			return false;
		}
		if (centerify)
		{
			// Centering shifts the start back by half the arc, so the arc spans -degrees/2 to
			// +degrees/2.
			twodegreesanglecorrection = -degrees * 0.5f;
		}
		//If not only external mesh...
		if (!onlyOuterRadius)
		{
			//certain amount of vertices in external mesh + certain amount of vertices in internal mesh...
			verticeCount = (_circleResolution * 2) + 2;
			//Initialize vertices array
			if (verts == null || verts.Length != verticeCount) verts = new Vector3[verticeCount];
			//Create external mesh
			for (int i = 0; i < _circleResolution + 2; i++)
			{
				//Get angle for this vertex
				angle = (((degrees / _circleResolution) * i) + twodegreesanglecorrection) * Mathf.Deg2Rad;
				//Set position...
				verts[i] = new Vector3(Mathf.Cos(angle) * cy, Mathf.Sin(angle) * cy);
			}
			//Create internal mesh...
			for (int i = _circleResolution; i >= 0; i--)
			{
				//Get angle for this vertex
				angle = (((degrees / _circleResolution) * i) + twodegreesanglecorrection) * Mathf.Deg2Rad;
				//Set and Sub...
				verts[verts.Length - i - 1] = new Vector3(Mathf.Cos(angle) * cx, Mathf.Sin(angle) * cx);
			}

		}
		//If only external mesh...
		else
		{
			//Amount of triangles + 1 = amount of vertices in external mesh
			verticeCount = _circleResolution + 1;
			//Initialize vertices array
			if (verts == null || verts.Length != verticeCount) verts = new Vector3[verticeCount];
			//Create external mesh...
			for (int i = 0; i < _circleResolution + 1; i++)
			{
				//Get angle for this vertex...
				angle = (((degrees / _circleResolution) * i) + twodegreesanglecorrection) * Mathf.Deg2Rad;
				//Set position...
				verts[i] = new Vector3(Mathf.Cos(angle) * cy, Mathf.Sin(angle) * cy);
			}

		}
		// The outer ring holds indices 0..r. The inner ring is written in reverse, so the inner
		// point of step i sits at 2r+1-i, and r+1 steps plus r+1 steps give 2r+2 vertices. The
		// inner loop runs last, so index r+1 holds the inner point for step r.
		mesh.vertices = verts;

		//Initialize triangles array...
		if (triangles == null || triangles.Length != _circleResolution * 6) triangles = new int[_circleResolution * 6];
		//Set values...
		for (int j = 0, t = 0; j < _circleResolution; j++, t += 6)
		{
			//Triangle 1...
			triangles[t] = verticeCount - j - 1;
			// Each step j joins steps j and j+1 with two triangles, six indices per step.
			triangles[t + 1] = j + 1;
			triangles[t + 2] = j;
			//Triangle 2...
			triangles[t + 3] = verticeCount - j - 2;
			triangles[t + 4] = j + 1;
			triangles[t + 5] = verticeCount - j - 1;
		}
		//Set triangles on mesh...
		mesh.triangles = triangles;

		//Optional flip normals...
		if (flipNormals && degrees < 0)
		{
			// This runs before RecalculateNormals, so the normals follow the reversed winding.
			FlipNormals();
		}
		//Optimize our mesh...
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return true;
	}

	//Flip normals...
	void FlipNormals()
	{
		// Swapping the first two indices of each triangle reverses its winding.
		triangles = mesh.triangles;
		for (int i = 0; i < triangles.Length; i += 3)
		{
			int temp = triangles[i];
			triangles[i] = triangles[i + 1];
			triangles[i + 1] = temp;
		}
		mesh.triangles = triangles;
	}

	void MeshSetUV()
	{
		//Initialize array...
		if (uvs == null || uvs.Length != verts.Length) uvs = new Vector2[verts.Length];
		//UV TYPE FILL...
		if (UVType == UVEnum.Fill)
		{
			// The larger radius maps to the 0..1 UV square. For example, with radius 1 and UVScale
			// 1 the scale is 0.5, and vertex (1,0) gets UV (1, 0.5).
			float a = radius2;
			if (a < radius1) a = radius1;
			float scale = UVScale * 0.5f / a;

			// local position centered
			for (int i = 0; i < verts.Length; i++) uvs[i] = new Vector2(((verts[i].x) * scale) + 0.5f, ((verts[i].y) * scale) + 0.5f);
			//Set UV on mesh
			mesh.uv = uvs;
			return;
		}
		//UV TYPE STRETCH
		else if (UVType == UVEnum.Stretch)
		{
			//Get pivot...
			int pivot = verts.Length / 2;
			//Get single step (0 to 1)...
			float singlestep = 1f / (pivot - 1);
			//Get stretch multiplier...
			float degreesMultiplier = 1;
			if (stretchWithDegrees)
			{
				// For example, 180 degrees halves the U range to 0.5.
				degreesMultiplier = Mathf.Abs(degrees / 360);
			}
			//Calculate UVs...
			for (int i = 0; i < pivot; i++)
			{
				// U runs along the arc. V is 0 on the first half of the vertices and 1 on the
				// second half.
				uvs[i] = new Vector2(singlestep * UVScale * degreesMultiplier * i, 0);
				uvs[pivot + i] = new Vector2(-(singlestep * (i - pivot + 1) * UVScale * degreesMultiplier), 1);
			}
			//Set uvs...
			mesh.uv = uvs;
			return;
		}
		//UV TYPE NONE
		else
		{
			// With None, any existing UVs are removed from the mesh.
			mesh.uv = null;
		}

	}
	//SET VERTEX COLOR...
	void MeshSetColor()
	{
		//Initialize color array...
		if (colors == null || colors.Length != verts.Length) colors = new Color[verts.Length];
		//Set color...
		for (int i = 0; i < verts.Length; i++) colors[i] = color;
		//SET COLORS ON MESH...
		mesh.colors = colors;
	}
	//SET COLLIDER SHIT...
	void MeshSetCollider()
	{
		//Check collider...
		if (cacheEdgeCollider == null)
		{
			// Both colliders are looked up each call until found. The polygon collider is also
			// added below if it is missing.
			cacheEdgeCollider = GetComponent<EdgeCollider2D>();
		}
		//Check Polygon Collider2D
		if (cachePolygonCollider == null)
		{
			cachePolygonCollider = GetComponent<PolygonCollider2D>();
		}
		//DISABLE OTHER COLLIDER
		if (cachePolygonCollider)
		{
			cachePolygonCollider.points = null;
			// Both colliders are reset and disabled first, so only the selected type ends up
			// enabled.
			cachePolygonCollider.enabled = false;
		}
		//DISABLE OTHER COLLIDER
		if (cacheEdgeCollider)
		{
			// An edge collider needs at least two points, so it gets a two-point array rather than
			// none.
			cacheEdgeCollider.points = new Vector2[2];
			cacheEdgeCollider.enabled = false;
		}
		//CHECK FOR NONE...
		if (colliderType == ColliderEnum.None)
		{
			return;
		}
		else
		{

			if (!useMeshData)
			{
				//Circle resoluton
				int _cResolution;
				//Angle and twodegreesanglecorrection2 angle
				float angle, twodegreesanglecorrection = 0;
				//cx and cy

				float cx, cy;
				//Inner and outer radius...
				if (radius1 > radius2)
				{
					float halfWidth = width * 0.5f;
					cx = Mathf.Max(radius2 + (radius2 * halfWidth), 0);
					cy = Mathf.Max(radius1 - (radius1 * halfWidth), 0);
				}
				else
				{
					float halfWidth = width * 0.5f;
					cx = Mathf.Max(radius1 + (radius1 * halfWidth), 0);
					cy = Mathf.Max(radius2 - (radius2 * halfWidth), 0);
				}
				if (!colliderFixedResolution)
				{
					// For example, 100 at 180 degrees gives 50.
					_cResolution = Mathf.Abs(Mathf.CeilToInt(colliderResolution * degrees / 360));
				}
				else
				{
					_cResolution = colliderResolution;
				}
				//Not possible
				if (_cResolution == 0)
				{
					return;
				}
				if (centerify)
				{
					twodegreesanglecorrection = -degrees * 0.5f;
				}
				//If not only external...
				if (!onlyOuterCollider && !onlyOuterRadius)
				{
					int verticec = _cResolution * 2 + 2;
					if (colliderPoints == null || colliderPoints.Length != verticec)
						//Instantiate and set...
						colliderPoints = new Vector2[(_cResolution * 2) + 2];
					//External...
					for (int i = 0; i < _cResolution + 2; i++)
					{
						//Get angle for this vertex
						angle = (((degrees / _cResolution) * i) + twodegreesanglecorrection) * Mathf.Deg2Rad;
						//Set stuff
						colliderPoints[i] = new Vector3(Mathf.Cos(angle) * cy, Mathf.Sin(angle) * cy);
					}
					//Internal...
					for (int i = _cResolution; i >= 0; i--)
					{
						//Get angle
						angle = (((degrees / _cResolution) * i) + twodegreesanglecorrection) * Mathf.Deg2Rad;
						//Set...
						colliderPoints[colliderPoints.Length - i - 1] = new Vector3(Mathf.Cos(angle) * cx, Mathf.Sin(angle) * cx);
					}
				}
				//If only external...
				else
				{
					if (colliderPoints == null || colliderPoints.Length != _cResolution + 1) colliderPoints = new Vector2[_cResolution + 1];
					//External...
					for (int i = 0; i < _cResolution + 1; i++)
					{
						//Get angle
						angle = (((degrees / _cResolution) * i) + twodegreesanglecorrection) * Mathf.Deg2Rad;
						//Set...
						colliderPoints[i] = new Vector3(Mathf.Cos(angle) * cy, Mathf.Sin(angle) * cy);
					}
				}
			}
			//If use mesh data...
			else
			{
				// The mesh vertices are copied in vertex order, and z is dropped.
				if (colliderPoints == null || colliderPoints.Length != verts.Length) colliderPoints = new Vector2[verts.Length];
				//Set vertices...
				for (int i = 0; i < colliderPoints.Length; i++)
				{
					colliderPoints[i] = verts[i];
				}
			}

			//SET COLLIDER STUFFF
			if (colliderType == ColliderEnum.Polygon)
			{
				//Optional add collider...
				if (cachePolygonCollider == null) cachePolygonCollider = gameObject.AddComponent<PolygonCollider2D>();
				//Enable collider...
				cachePolygonCollider.enabled = true;
				//Set points...
				cachePolygonCollider.points = colliderPoints;
			}
		}
	}

	#endregion

	/// <summary>
	/// The values are stored by number in serialized data, so changing them remaps saved settings.
	/// </summary>
	public enum ColliderEnum
	{
		None = 0,
		Polygon = 1
	}

	public enum UVEnum
	{
		None = 0,
		Fill = 1,
		Stretch = 2
	}
}
