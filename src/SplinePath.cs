/*
 * Stores a closed loop of control points and evaluates positions along it with either a uniform
 * cubic B-spline or a cardinal spline, each segment blending four neighbouring points whose
 * indices wrap around the loop. After points are added, InitMeterPerPoint samples every segment to
 * build a cumulative distance table and loads it into two ResponseCurve objects, one mapping
 * meters to fractional segment progress and one mapping back. The two lookup methods read those
 * tables, so InitMeterPerPoint must run again whenever control points change.
 */
using UnityEngine;

public class SplinePath
{
	public enum e_SplineType
	{
		CATMULL,
		BSPLINE,
		LAST_SPLINE,
	};
	
	/// <summary>
	/// Fixed capacity of m_controlPoints; AddNewControlPoint writes into it directly, so at most
	/// 1000 points can be stored.
	/// </summary>
	private static int MAX_POINTS = 1000;
	/// <summary>
	/// Samples taken per segment for the distance tables, so progress values step by 0.1.
	/// </summary>
	private static int N_POINTS_METERS_PER_POINT = 10;
	
	private e_SplineType Spline_e;
	
	// Spline types
	private e_SplineType m_splineType;
	
	// Smoothness for Catmull spline
	private float m_fCatmullSmooth;
	
	// Auxiliar
	private Vector3[] catmullList = new Vector3[4];
	
	// Control points
	private Vector3[] m_controlPoints = new Vector3[MAX_POINTS];
	private int m_nControlPoints;
	
	// Meters per point
   	private float[] m_metersPerPoint = new float[MAX_POINTS*N_POINTS_METERS_PER_POINT];
    private float[] m_progressPerPoint = new float[MAX_POINTS*N_POINTS_METERS_PER_POINT];
	
	// Response curves
	private ResponseCurve m_responseCurve = new ResponseCurve();
	private ResponseCurve m_reversedResponseCurve = new ResponseCurve();
	
	public SplinePath(e_SplineType type=e_SplineType.BSPLINE)
	{
		m_splineType = type;
		m_fCatmullSmooth = .6f;
		m_nControlPoints = 0;
	}
	
	public int GetSize()
    {
        return m_nControlPoints;
    }
	
	public void InitMeterPerPoint()
	{
		float totalMeters = 0;
		// Starting from segment 0 at progress 0 makes the first table entry 0 meters.
		Vector3 lastPoint = GetTrackPos(0, 0);
		// Sized for two segments past one full loop: with 4 points the tables hold 60 entries, and
		// entry 40 is the distance back to segment 0, which is one whole loop.
		m_metersPerPoint = new float[(m_nControlPoints + 2)*N_POINTS_METERS_PER_POINT];
		m_progressPerPoint = new float[(m_nControlPoints + 2)*N_POINTS_METERS_PER_POINT];
		
		for(int n=0; n<m_nControlPoints + 2; n++)
		{
			for(int i=0; i<N_POINTS_METERS_PER_POINT; i++)
			{
				// Progress runs 0 to 0.9; progress 1.0 of segment n is covered as progress 0 of
				// segment n+1.
				Vector3 currPos = GetTrackPos(n, (float)i/N_POINTS_METERS_PER_POINT);
				float metersDiff = (currPos - lastPoint).magnitude;
				lastPoint = currPos;
				
				totalMeters += metersDiff;
				m_metersPerPoint[n*N_POINTS_METERS_PER_POINT + i] = totalMeters;
				m_progressPerPoint[n*N_POINTS_METERS_PER_POINT + i] = n + (float)i/N_POINTS_METERS_PER_POINT;
			}
		}
		
		// Both curves get the same two tables with their roles swapped.
		m_responseCurve.Initialize(m_metersPerPoint, m_progressPerPoint);
		m_reversedResponseCurve.Initialize(m_progressPerPoint, m_metersPerPoint);
	}
	
	public Vector3 GetTrackPos(int index, float fProgress)
	{
		for(int i=0; i<4; i++)
		{
			// Segment n blends points n-1 to n+2, wrapped: with 5 points, index 0 uses points 4,
			// 0, 1 and 2.
			int auxIndex = index - 1 + i;
			catmullList[i] = m_controlPoints[GetCorrectIndex(auxIndex)];
		}
		
		return Spline (catmullList[0], catmullList[1], catmullList[2], catmullList[3], fProgress);
	}
	
	public Vector3 GetControlPointPos(int index)
	{
		return m_controlPoints[index];
	}
	
	public void GetIndexProgressAtMeters(float meters, ref int index, ref float fProgress)
	{
		if(meters < 0)
		{
			// Negative distances count back from the loop end: with a 100 m loop, -10 becomes 90.
			// This is applied once, before the wrap below.
			meters = m_metersPerPoint[m_nControlPoints*N_POINTS_METERS_PER_POINT] + meters;
		}
		
		// Strict comparison, so a distance exactly equal to the loop length is left as is.
		while(meters > m_metersPerPoint[m_nControlPoints*N_POINTS_METERS_PER_POINT])
		{
			meters -= m_metersPerPoint[m_nControlPoints*N_POINTS_METERS_PER_POINT];
		}

		
		
		float fIndexProg = m_responseCurve.GetValue(meters);
		// A curve value of 2.35 splits into index 2 and progress 0.35.
		index = Mathf.FloorToInt(fIndexProg);
		fProgress = fIndexProg - index;
	}
	
	public float GetMetersAtIndexProgress(int index, float fProgress)
	{		
		// Index 2 with progress 0.5 looks up the distance stored for 2.5.
		return m_reversedResponseCurve.GetValue(index + fProgress);
	}
		
	public void AddNewControlPoint(Vector3 position)
	{
		m_controlPoints[m_nControlPoints] = position;
		m_nControlPoints++;
	}
	
	private int GetCorrectIndex(int index)
	{		
		int auxIndex = index;		
		
		// With no points every index maps to slot 0, which is still the default zero vector.
		if(m_nControlPoints == 0)  return 0;
		
		while(auxIndex < 0)
		{
			auxIndex += m_nControlPoints;
		}
		
		if(auxIndex >= m_nControlPoints)
		{
			// Runs after negatives are lifted, so the result is in range: 7 with 5 points gives 2.
			auxIndex %= m_nControlPoints;
		}
		
		return auxIndex;
	}
	
	/// <summary>
	/// Same wrapping as GetCorrectIndex, but over the points-times-10 entries of one loop in the
	/// distance tables.
	/// </summary>
	private int GetCorrectMetersIndex(int index)
	{		
		int auxIndex = index;		
		
		if(m_nControlPoints == 0)  return 0;
		
		while(auxIndex < 0)
		{
			auxIndex += (m_nControlPoints*N_POINTS_METERS_PER_POINT);
		}
		
		if(auxIndex >= (m_nControlPoints*N_POINTS_METERS_PER_POINT))
		{
			auxIndex %= (m_nControlPoints*N_POINTS_METERS_PER_POINT);
		}
		
		return auxIndex;
	}
	
	// Spline segment
	private Vector3 Spline(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float i)
	{
		// LAST_SPLINE or any other value yields the zero vector.
		switch(m_splineType)
		{
			case e_SplineType.CATMULL:
				return CardinalSpline(a, b, c, d, i, m_fCatmullSmooth);
			case e_SplineType.BSPLINE:
				return BSpline(a,b,c,d,i);
			default:
				return Vector3.zero;
		}
	}
	
	private float Spline(float a, float b, float c, float d, float i)
	{
		switch(m_splineType)
		{
			case e_SplineType.CATMULL:
				return CardinalSpline(a, b, c, d, i, m_fCatmullSmooth);
			case e_SplineType.BSPLINE:
				return BSpline(a,b,c,d,i);
			default:
				return 0;
		}
	}
	
	private Vector3 CardinalSpline(Vector3 v0, 
	                            Vector3 v1,
	                            Vector3 v2,
	                            Vector3 v3,
	                            float x,
	                            float fSmooth)
	{
	    float s = fSmooth; // tangent smooth factor 
	    float t = x; // valor del parámetro deseado
	    
		// Hermite form with tangents s*(v2-v0) at v1 and s*(v3-v1) at v2; t=0 returns v1 and t=1
		// returns v2, so the curve passes through the points.
		return 
			s*(-t*t*t + 2*t*t - t)*v0 +
	        s*( -t*t*t + t*t)*v1 +
			(2*t*t*t - 3*t*t + 1)*v1 +
			s*( t*t*t - 2*t*t + t)*v2 +
			(-2*t*t*t + 3*t*t )*v2 +
			s*( t*t*t - t*t)*v3;
	}
	
	private float CardinalSpline(float v0, 
	                            float v1,
	                            float v2,
	                            float v3,
	                            float x,
	                            float fSmooth)
	{
	    float s = fSmooth; // tangent smooth factor 
	    float t = x; // valor del parámetro deseado
	    
		return 
			s*(-t*t*t + 2*t*t - t)*v0 +
	        s*( -t*t*t + t*t)*v1 +
			(2*t*t*t - 3*t*t + 1)*v1 +
			s*( t*t*t - 2*t*t + t)*v2 +
			(-2*t*t*t + 3*t*t )*v2 +
			s*( t*t*t - t*t)*v3;
	}
	
	// Uniform B-spline interpolation
	private Vector3 BSpline(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float i)
	{
		float u = 1.0f - i;
	
		// Calculate blending function
		float bf1 = (u*u*u)/6.0f;
		float bf2 = (3*i*i*i - 6*i*i + 4)/6.0f;
		float bf3 = (-3*i*i*i + 3*i*i + 3*i + 1)/6.0f;
		float bf4 = (i*i*i)/6.0f;
		
		// The four weights sum to 1; at i=0 they are 1/6, 4/6, 1/6, 0, so the curve approximates
		// the points rather than passing through them.
		return bf1*a + bf2*b + bf3*c + bf4*d;
	}
	
	private float BSpline(float a, float b, float c, float d, float i)
	{
		float u = 1.0f - i;
	
		// Calculate blending function
		float bf1 = (u*u*u)/6.0f;
		float bf2 = (3*i*i*i - 6*i*i + 4)/6.0f;
		float bf3 = (-3*i*i*i + 3*i*i + 3*i + 1)/6.0f;
		float bf4 = (i*i*i)/6.0f;
		
		return bf1*a + bf2*b + bf3*c + bf4*d;
	}
}
