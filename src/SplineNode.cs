/*
 * One segment of a spline track whose nodes are sibling transforms under one parent. The node's
 * index counts from SplineMovement's first node, and NextNode wraps back to that first node after
 * the last sibling. Rebuild samples ten steps along the segment, gets the position and rotation at
 * each end of a step from SplineMovement, and writes a box-shaped piece per step into the node's
 * mesh. Each node hides itself in Start.
 */
using UnityEngine;

[RequireComponent(typeof (MeshRenderer))]
[RequireComponent(typeof (MeshFilter))]
public class SplineNode : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public int GetSplineNodeIndex()
    {
        // E.g. first node at sibling 2 and this node at sibling 5 gives index 3.
        return this.transform.GetSiblingIndex() - 
               (Singleton<SplineMovement>.Get().m_firstNode.transform.GetSiblingIndex());
    }

    public SplineNode NextNode()
    {
        SplineNode nextNode = null;
        int nextChildIndex = this.transform.GetSiblingIndex() + 1;
        if (this.transform.parent.childCount > nextChildIndex)
        {
            nextNode = this.transform.parent.GetChild(nextChildIndex).GetComponent<SplineNode>();
        }
        // With no next sibling, or one without a SplineNode, the path wraps to the first node and
        // closes the loop.
        if (nextNode == null || nextNode.GetComponent<SplineNode>() == null)
        {
            nextNode = Singleton<SplineMovement>.Get().m_firstNode;
        }
        return nextNode;
    }

	/// <summary>
	/// Step pointIndex fills 8 vertices from pointIndex·8 and 48 triangle indices from
	/// pointIndex·48; e.g. step 3 writes vertices 24–31 and indices 144–191.
	/// </summary>
	void AddPointToMesh(Vector3[] vertices, int [] triangles, Vector3 pInit, Vector3 PEnd, Quaternion quat,Quaternion quat2, int pointIndex)
	{
		int offsetPoints = pointIndex*8;
		int offsetTriangles = pointIndex*8*2*3;
		Vector3 v3sP1,v3sP2;
		v3sP1 = quat*Vector3.right; v3sP1.Normalize();
		v3sP2 = quat2*Vector3.right; v3sP2.Normalize();

		float fHalfHeight = 0.2f;
		// The cross section is 6 units wide along each end's rotated right axis and 0.4 tall along
		// world y, which is not rotated.
		float fMargin = 3f;


		//get closer points
		Vector3 v3P1_0 = new	Vector3(0,-fHalfHeight,0) + (-v3sP1)*fMargin;
		Vector3 v3P1_1 = new	Vector3(0,fHalfHeight,0) + (-v3sP1)*fMargin;
		Vector3 v3P1_2 = new	Vector3(0,fHalfHeight,0) + (v3sP1)*fMargin;
		Vector3 v3P1_3 = new 	Vector3(0,-fHalfHeight,0) + (v3sP1)*fMargin;
		//get further points
		Vector3 v3P2_0 = new 	Vector3(0,-fHalfHeight,0) + (-v3sP2)*fMargin;
		Vector3 v3P2_1 = new 	Vector3(0,fHalfHeight,0) + (-v3sP2)*fMargin;
		Vector3 v3P2_2 = new 	Vector3(0,fHalfHeight,0) + (v3sP2)*fMargin;
		Vector3 v3P2_3 = new 	Vector3(0,-fHalfHeight,0) + (v3sP2)*fMargin;

		//create set of 8 points
		Vector3 [] v3aPoints = new Vector3[8] {
			v3P1_0+pInit , v3P1_1+pInit , v3P1_2+pInit , v3P1_3+pInit ,
			v3P2_0+PEnd , v3P2_1+PEnd , v3P2_2+PEnd , v3P2_3+PEnd
		};

		//sets each point inside mesh points
		for(int i = 0;i<8;i++)
		{
			// Stored relative to the node's world position, since the mesh is drawn through the
			// node's transform.
			vertices[i+offsetPoints] = v3aPoints[i]-transform.position;
		}
		// Indices 0–3 form the start rectangle and 4–7 the end one; each row of six is two
		// triangles joining them, shifted by offsetPoints below.
		int[] newtriangles = new int[48] { 
			0, 4, 7, 0, 7, 3 ,
			1, 5, 6, 1, 6, 2 ,
			2, 6, 7, 2, 7, 3 ,
			1, 5, 4, 1, 4, 0 ,
			7, 4, 0, 3, 7, 0 ,
			6, 5, 1, 2, 6, 1 ,
			7, 6, 2, 3, 7, 2 ,
			4, 5, 1, 0, 4, 1 
		};

		for(int i = 0;i<48;i++)
		{
			triangles[i+offsetTriangles] = newtriangles[i]+offsetPoints;
		}
	}

	public void Rebuild()
	{

		MeshFilter mf = GetComponent<MeshFilter>();
		
		Mesh mesh = mf.sharedMesh;
		
		if (mesh == null)
		{
			// Assigning mf.mesh creates the mesh, and sharedMesh then returns that same mesh for
			// filling.
			mf.mesh = new Mesh();
			mesh = mf.sharedMesh;
		}
		
		mesh.Clear();
		
		// Ten steps with 8 vertices and 48 triangle indices each.
		Vector3[] vertices = new Vector3[10*8];
		int[] triangles = new int[10*8*2*3];
		Vector2[] uvs = new Vector2[10*8];
		
		for(int j = 0;j<10*8;j++)
		{
			// Every UV is zero.
			uvs[j] = Vector2.zero;
		}
		
		for(int i = 0;i<10;i++)
		{
			int iLinePosition = 0;
			float progress = 0;
			Quaternion q = new Quaternion ();
			Quaternion q2 = new Quaternion ();
			Vector3 v1 = new Vector3();
			Vector3 v2 = new Vector3();

			// Step i covers progress i/10 to (i+1)/10 of this node's segment, converted to meters
			// along the path.
			float fIInitProgress = (float)i/10f;
			float fIEndProgress = ((float)(i+1))/10f;
			
			float fMetersInitProgress = Singleton<SplineMovement>.Get().GetSplinePath().GetMetersAtIndexProgress(GetSplineNodeIndex(), fIInitProgress);
			float fMetersEndProgress = Singleton<SplineMovement>.Get().GetSplinePath().GetMetersAtIndexProgress(GetSplineNodeIndex(), fIEndProgress);

			Singleton<SplineMovement>.Get().GetTrackMatrix( fMetersInitProgress, ref q, ref v1, ref iLinePosition, ref progress,false,true); 		
			Singleton<SplineMovement>.Get().GetTrackMatrix( fMetersEndProgress, ref q2, ref v2, ref iLinePosition, ref progress,false,true); 		
       	            
			AddPointToMesh(vertices, triangles, v1, v2, q, q2, i);
		}
		
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		// Normals and bounds come from the new vertices, so they must be recomputed after each
		// rebuild.
		mesh.Optimize();
	}
					
}
