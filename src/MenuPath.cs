/*
 * Builds a flat ribbon mesh along a Catmull spline through the level buttons. EditorInitialize
 * runs GeneratePath, which turns the buttons' positions into control points and adds two reflected
 * extra points. It then samples the curve every 10 units of length, and Build turns those samples
 * into a 20-unit-wide triangle strip on the MeshFilter.
 */
using UnityEngine;

public class MenuPath : MonoBehaviour, IEditorInitialized {

    const int NGRAPHICAL_POINTS = 2000;
    SplinePath m_splinePath = new SplinePath(SplinePath.e_SplineType.CATMULL);
    /// <summary>
    /// Sampling writes here without a bound check. The path length divided by 10 must therefore
    /// stay within NGRAPHICAL_POINTS+1 samples.
    /// </summary>
    Vector3[] m_points = new Vector3[NGRAPHICAL_POINTS+1];
    int m_nGraphicalPoints;
    int[] m_templateIndex = new int[6];
    public GameObject m_buttonsParent;

    // editor function
    public void EditorInitialize()
    {
        GeneratePath();
    }
    void GeneratePath()
    {
        float fLengthStep = 0.0f;
        int iSegment = 0;
        float fProgress = 0.0f;

        // Every child except the last becomes a control point, in child order.
        for (int i = 0; i < m_buttonsParent.transform.childCount - 1; i++)
            m_splinePath.AddNewControlPoint(m_buttonsParent.transform.GetChild(i).transform.localPosition);

        // Mirrors the second-to-last point around the last one to add an extra end control point
        // (last + (last - prev)).
        m_splinePath.AddNewControlPoint(m_splinePath.GetControlPointPos(m_splinePath.GetSize() - 1) + m_splinePath.GetControlPointPos(m_splinePath.GetSize() - 1) - m_splinePath.GetControlPointPos(m_splinePath.GetSize() - 2));
        // This reflects point 1 around point 0 (first + (first - second)), and the result is
        // appended after the end point added just above.
        m_splinePath.AddNewControlPoint(m_splinePath.GetControlPointPos(0) + m_splinePath.GetControlPointPos(0) - m_splinePath.GetControlPointPos(1));

        // This runs after all control points exist and before the length-based lookups below.
        m_splinePath.InitMeterPerPoint();

        m_nGraphicalPoints = 0;
        // Each pass advances 10 units along the curve. The loop ends once the lookup's segment
        // index reaches GetSize() - 3.
        while (iSegment < (m_splinePath.GetSize() - 3)) {
            m_splinePath.GetIndexProgressAtMeters(fLengthStep, ref iSegment, ref fProgress);
            m_points [m_nGraphicalPoints] = m_splinePath.GetTrackPos(iSegment, fProgress);
            fLengthStep += 10.0f;
            m_nGraphicalPoints++;
        }

        InitRectangleTemplate();

        Build();
    }

    void Update () {	
	}

    public void InitRectangleTemplate()
    {
        // Two triangles per quad: indices 0 and 1 are the two sides of one sample, and 2 and 3 are
        // those of the next.
        m_templateIndex = new int[] { 0, 1, 3,
                                     0, 3, 2};
    }
    public void Build() {

        MeshFilter myMeshFilter = GetComponent<MeshFilter>();
        if (!myMeshFilter)
        {
            myMeshFilter = gameObject.AddComponent<MeshFilter> ();
        }
        // The existing shared mesh is reused, so rebuilding overwrites it in place.
        Mesh mesh = myMeshFilter.sharedMesh;
        if (mesh == null) {
            myMeshFilter.mesh = new Mesh();
            mesh = myMeshFilter.sharedMesh;
        }

        // Clearing first keeps old triangle indices from pointing past a shorter new vertex array.
        mesh.Clear ();

        Vector3[] vertices = new Vector3[m_nGraphicalPoints*2];
        int[] triangles = new int[(m_nGraphicalPoints*2)*3];
        Vector2[] UVs = new Vector2[m_nGraphicalPoints*2];

        for (int i = 0; i < m_nGraphicalPoints*2; i++) {
            // u alternates 0 and 1 across the strip. v grows 0.1 per vertex, which is 0.2 per
            // 10-unit sample.
            UVs[i] = new Vector2(i%2, i*0.1f );
        }

        for (int i = 0; i < m_nGraphicalPoints; i++) {

            // The first point uses a forward difference, the last a backward one and the others a
            // central one.
            Vector3 tangent = ((i == m_nGraphicalPoints - 1) ? m_points[i] : m_points[i + 1]) - ((i == 0) ? m_points[i] : m_points[i - 1]);
            // Crossing the tangent with forward gives a perpendicular in the XY plane. Offsetting
            // ±10 along it makes the strip 20 units wide, with z flattened to 0.
            Vector3 normal = Vector3.Cross(tangent.normalized, Vector3.forward );

            vertices [i*2] = new Vector3 (m_points [i].x,m_points [i].y,0.0f) + normal * 10.0f;
            vertices [i*2 + 1] = new Vector3 (m_points [i].x,m_points [i].y,0.0f) - normal * 10.0f;

        }

        for (int s = 0; s < m_nGraphicalPoints; s++) 
        {
            for (int i = 0; i < 6; i++) {
                // The last sample has no following cross-section, so its six indices repeat the
                // first quad's without an offset.
                if( s == m_nGraphicalPoints-1 )
                    triangles [s*6+i] = 	m_templateIndex[i];
                else
                    triangles [s*6+i] = 	m_templateIndex[i] + s*2;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = UVs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals ();
        mesh.RecalculateBounds ();
        mesh.Optimize ();

    }

}
