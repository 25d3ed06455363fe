/*
 * Rebuilds a rail mesh every frame that follows the track ahead of SplineMovement's current
 * distance. The rail covers 30 meters starting 1 meter ahead and is split into 20 segments. Each
 * segment is a box of 8 vertices whose start and end cross-sections are turned by the track
 * rotation at those two distances. Rebuild reuses the MeshFilter's mesh, fills the vertex,
 * triangle and all-zero UV arrays through AddPointToMesh, then recalculates normals and bounds.
 */
using UnityEngine;

public class SplineGuide : MonoBehaviour
{ 
	// Default constructor.
	public SplineGuide(){}

	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		Rebuild();
	}

	/// <summary>
	/// Each segment writes 8 vertices starting at pointIndex*8 and 48 indices (16 triangles)
	/// starting at pointIndex*48; for example, pointIndex 2 fills vertices 16 to 23 and triangle
	/// slots 96 to 143.
	/// </summary>
	void AddPointToMesh( Vector3[] vertices, int[] triangles, Vector3 pInit, Vector3 PEnd, Quaternion quat, Quaternion quat2, int pointIndex )
	{
		const int VERTICES = 8;

		int iVertexInitIndex = pointIndex * VERTICES;
		int iTriangleInitIndex = pointIndex*VERTICES*2*3;
		// The rotated right axis gives the sideways direction of each cross-section, which is 0.1
		// tall on world y and 0.06 wide sideways.
		Vector3 vPointDir = quat * Vector3.right; vPointDir.Normalize();
		Vector3 vPointDir2 = quat2 * Vector3.right; vPointDir2.Normalize();
		float widthOffset = 0.05f;
		float widthRailOffset = 0.03f;
		Vector3 p_0 = new Vector3(0.0f,-widthOffset,0) + (-vPointDir)*widthRailOffset;
		Vector3 p_1 = new Vector3(0.0f,widthOffset ,0) + (-vPointDir)*widthRailOffset;
		Vector3 p_2 = new Vector3(0.0f,widthOffset ,0) + (vPointDir)*widthRailOffset;
		Vector3 p_3 = new Vector3(0.0f,-widthOffset,0) + (vPointDir)*widthRailOffset;
		Vector3 p2_0 = new Vector3(0.0f,-widthOffset,0) + (-vPointDir2)*widthRailOffset;
		Vector3 p2_1 = new Vector3(0.0f,widthOffset ,0) + (-vPointDir2)*widthRailOffset;
		Vector3 p2_2 = new Vector3(0.0f,widthOffset ,0) + (vPointDir2)*widthRailOffset;
		Vector3 p2_3 = new Vector3(0.0f,-widthOffset,0) + (vPointDir2)*widthRailOffset;

		Vector3[] pArray = new Vector3[]{ p_0 + pInit, p_1 + pInit, p_2 + pInit, p_3 + pInit, p2_0 + PEnd, p2_1 + PEnd,p2_2+PEnd,p2_3+PEnd };
		for (int i = 0; i < VERTICES; ++i )
		{
			// Only the object's position is subtracted, so vertices match world positions only
			// when the object has no rotation or scale; the rail is also lowered by 0.5 units.
			vertices[i + iVertexInitIndex] = pArray[i] - transform.position + Vector3.up*-0.5f;
		}

		// Indices 0 to 3 are the start cross-section and 4 to 7 the end one; they are local to the
		// segment until the next loop offsets them.
		int[] indices  = new int[] { 0 , 4 , 7,
									 0 , 7 , 3,
			                         1 , 5 , 6,
									 1 , 6 , 2,
									 2 , 6 , 7,
									 2 , 7 , 3,
									 1 , 5 , 4,
									 1 , 4 , 0,
									 7 , 4 , 0, //top
									 3 , 7 , 0, //top
									 6 , 5 , 1,
									 2 , 6 , 1,	
									 7 , 6 , 2,
									 3 , 7 , 2,
									 4 , 5 , 1, //bot
									 0 , 4 , 1};//bot
		
		for (int i = 0; i < indices.Length; ++i )
		{
			triangles[i + iTriangleInitIndex ] = indices[i] + iVertexInitIndex;
		}
	}
	
	public void Rebuild ()
	{
		const int POINTS = 20;
		const int VERTICES = 8;

		MeshFilter filter = GetComponent<MeshFilter>();
	    if (!filter)
	    {
	        filter = gameObject.AddComponent<MeshFilter>();
	    }
	   
	    // The existing mesh is reused, and a new one is created only when none is assigned, so no
	    // mesh is allocated per frame.
	    Mesh mesh = filter.sharedMesh;
	    if (mesh == null)
	    {
	        filter.mesh = new Mesh();
	        mesh = filter.sharedMesh;
	    }
	   
	    // Clearing first keeps the old triangles from referring to vertices while the new arrays
	    // are being assigned.
	    mesh.Clear();
	    
		Vector3[] vertices = new Vector3[POINTS*VERTICES];
		int[] triangles = new int[POINTS*VERTICES*2*3];
		Vector2[] UVs = new Vector2[POINTS*VERTICES];

		for ( int i = 0; i < POINTS*VERTICES; ++i )
		{
			UVs[i] = Vector2.zero ;
		}

		for (int i = 0; i < POINTS; ++i )
		{
			int nIndex = 0;
			float progress = 0;
			Quaternion q = new Quaternion();
			Quaternion q2 = new Quaternion();
			Vector3 pos = new Vector3();
			Vector3 pos2 = new Vector3();

			// For segment 0, the fractions are 0 and 0.05, so the segment runs from m_meters+1 to
			// m_meters+2.5.
			float fInitProgress = i / (float)POINTS;
			float fEndProgress = (i+1)/(float)POINTS;

			float fMetersInit = Singleton<SplineMovement>.Get (). m_meters + 1+30*fInitProgress;
			// The end is where the next segment starts, so the segments join without overlapping.
			float fMetersEnd = Singleton<SplineMovement>.Get (). m_meters + 1+30*fEndProgress;

			// The index and progress results are ignored. With the default flags, each call blends
			// toward SplineMovement's stored bank angle without changing it.
			Singleton<SplineMovement>.Get ().GetTrackMatrix( fMetersInit, ref q, ref pos, ref nIndex, ref progress );
			Singleton<SplineMovement>.Get ().GetTrackMatrix( fMetersEnd, ref q2, ref pos2, ref nIndex, ref progress );

			AddPointToMesh( vertices, triangles , pos , pos2, q, q2 , i );
		}

		// Construct a new mesh for the surface
	   	mesh.vertices = vertices;
		mesh.uv = UVs;
	    mesh.triangles = triangles;

		// Automatically calculate normals based on the vertices we defined
	   	mesh.RecalculateNormals();
		mesh.RecalculateBounds();

	    // Optimize mesh for better performance (decreases rendering time)
	  	mesh.Optimize();
	}
}
