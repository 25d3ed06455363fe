/*
 * Moves m_movingTransform along a B-spline built from a chain of SplineNode objects, at 30 units
 * per second of sequencer game time, or of frame time when there is no sequencer. Start, which
 * Initialize also reaches, resets the distance, walks the chain from m_firstNode, and precomputes
 * meters per point. GetTrackMatrix turns a distance into a position and a rotation, banking by the
 * horizontal turn between points 5 units behind and 5 ahead. The per-frame camera call also
 * updates a smoothed bank angle that other callers blend toward.
 */
using UnityEngine;

public class SplineMovement : Singleton<SplineMovement>
{
	public const float m_unitsPerSecond = 30;

	public SplineNode 		m_firstNode;
	public Transform		m_movingTransform;
	public int 				m_informative_node = -1;

	private int 			m_index;
	private SplinePath 		m_spline = new SplinePath(SplinePath.e_SplineType.BSPLINE);
	private float 			m_progress = 0;
	public float 			m_meters = 0;
	private float 			m_fAngle = 0;

	public int GetIndex()
	{
		return m_index;
	}

	public float GetProgress()
	{
		return m_progress;
	}

	public float GetMeters()
	{
		return m_meters;
	}

	public SplinePath GetSplinePath()
	{
		return m_spline;
	}

	void Awake()
	{
	}

	void OnEnable () 
	{

	}

	public void Initialize()
	{
		// Rebuilds the spline from the nodes' current positions and resets the distance travelled
		// to 0.
		Start();
	}

	void Start () 
	{
		m_index = 0;
		m_progress = 0;
		m_meters = 0;
		m_fAngle = 0;
		SplineNode node = m_firstNode;
        m_spline = new SplinePath(SplinePath.e_SplineType.BSPLINE);//	Las posiciones de los control points cogidas en Start
        while (node)
        {
            m_spline.AddNewControlPoint(node.gameObject.transform.position);
            node = node.NextNode();
            // Stops when the chain loops back to the first node, so a closed chain does not loop
            // forever.
            if (node == m_firstNode)
            {
                break;
            }
        }
        m_spline.InitMeterPerPoint();
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_informative_node = m_index;
		if ( Singleton<ConfigData>.Get().m_sequencer == null)
		{
			m_meters +=  Time.deltaTime *m_unitsPerSecond;
		}
		else
		{
			// The distance follows game time directly; for example, 2 seconds of game time gives
			// 60 units.
			m_meters = Singleton<ConfigData>.Get().m_sequencer.m_fGameTime *m_unitsPerSecond;
		}
		Quaternion quat = new Quaternion();
		Vector3 pos = new Vector3();
		// m_index and m_progress are passed by ref so that GetIndex and GetProgress report the
		// current segment; bCameraMoving true updates m_fAngle.
		GetTrackMatrix( m_meters, ref quat, ref pos, ref m_index , ref m_progress,true,true);
		m_movingTransform.rotation = quat;
		m_movingTransform.position = pos;
	}

	public void GetTrackMatrix( float meters, ref Quaternion quat, ref Vector3 pos , ref int index2, ref float progress2, bool bCameraMoving = false, bool smoothAngle = true )
	{
		int index = 0;
		int index3 = 0;
		float progress = 0;
		float progress3 = 0;
		// Points 5 units behind and 5 ahead give the incoming and outgoing directions used for
		// banking.
		m_spline.GetIndexProgressAtMeters( meters -5, ref index, ref progress );
		Vector3 pos1 = m_spline.GetTrackPos( index, progress );
		m_spline.GetIndexProgressAtMeters( meters, ref index2, ref progress2 );
		Vector3 pos2 = m_spline.GetTrackPos( index2, progress2 );
		m_spline.GetIndexProgressAtMeters( meters +5, ref index3, ref progress3 );
		Vector3 pos3 = m_spline.GetTrackPos( index3, progress3 );
		Vector3 vDirAnt = pos2 - pos1;
		Vector3 vDirNext = pos3 - pos2;
		Vector3 finalUp;
		float ang;
		Vector3 targetDir = vDirNext.normalized;
		Quaternion quaternion = Quaternion.identity;
		// Get into accepted values
		vDirAnt.y = 0;
		vDirNext.y = 0;
		// With y zeroed, only the horizontal turn between the two directions affects the bank.
		ang = Vector3.Angle( vDirAnt, vDirNext );
		ang = SignedAngleBetween ( vDirAnt, vDirNext, Vector3.up );
		// The turn is multiplied by -5 and the sign of the forward z, then clamped; for example, a
		// 6 degree turn with positive z gives -30 degrees, well inside the range of -70 to 70.
		ang*= -5 * Mathf.Sign( targetDir.z );
		ang = Mathf.Clamp( ang ,-70,70 );
		float fSmooth = 0.018f;
		if ( bCameraMoving )
		{
			// Exponential smoothing moves the stored angle 1.8% of the way toward the target each
			// call; for example, a stored 0 and a target of 50 give 0.9.
			m_fAngle = ang * fSmooth + m_fAngle * ( 1 - fSmooth );
			ang = m_fAngle;
		}
		else if ( smoothAngle )
		{
			// Other callers blend toward the stored angle but leave it unchanged, so only the
			// camera path advances it.
			ang = ang * fSmooth + m_fAngle * ( 1 - fSmooth );
		}
		// Negative angles are mapped into 0 to 360 before being set as the roll.
		quaternion.eulerAngles = new Vector3(0,0, ang < 0 ? 360+ang : ang);
		finalUp = quaternion * Vector3.up;
		// The forward axis is the direction ahead, and the up axis is world up rolled by the bank
		// angle.
		quat = Quaternion.LookRotation( targetDir, finalUp );
		pos = pos2;
	}
	float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
	{
	// angle in [0,180]
		float angle = Vector3.Angle(a,b);
		// The sign comes from which side of the plane normal to n the cross product falls on, so a
		// turn one way gives a positive angle and the other way a negative one.
		float sign = Mathf.Sign(Vector3.Dot(n,Vector3.Cross(a,b)));
		// angle in [-179,180]
		float signed_angle = angle * sign;
		
		return signed_angle;
	}
}
