/*
 * Piecewise-linear lookup helpers that turn an input, or a segment index plus progress, into an
 * output by interpolating between neighbouring table entries.
 */
using UnityEngine;

public class ResponseCurve2 : MonoBehaviour
{
	/// <summary>
	/// inputs must be ascending. Values below the first input return outputs[0], values at or above
	/// the last return the last output, and anything in between is interpolated. For example,
	/// inputs {0,10}, outputs {2,4} and input 5 give a weight of 0.5 and a result of 3.
	/// </summary>
	public static float GetValue( float[] inputs, float[] outputs, int size, float input )
	{
		if (size == 0 || size == 0)
		{
			Debug.Log("1");
			return 0;
		}
 
		if (input < inputs[0])
		{			
			Debug.Log("2 - " + input +" out :" + outputs[0]);
			return outputs[0];
		}
		if (input >= inputs[size-1])
		{
			Debug.Log("3 input:"+input + "   " + (inputs[size-1]));
			return outputs[size-1];
		}
 
		for (int i = 1; i < size; i++)
		{
			if (input <= inputs[i])
			{
				float weight = (input - inputs[i-1])/(inputs[i]-inputs[i-1]);
				return outputs[i-1] * (1-weight) + outputs[i]*weight;
			}
		}
 
		// fail
		if ( size == 1 )
		{
			Debug.Log("4");
			return outputs[0];
		}
		Debug.Log("5");
		return outputs[size-1];
	}

	/// <summary>
	/// Blends outputs[index] and outputs[index+1] by a progress of 0 to 1. An index on the last
	/// entry or beyond returns the last output; for example, outputs {2,4}, index 0 and progress
	/// 0.25 give 2.5.
	/// </summary>
	public static float GetValue( float[] outputs, int size, int index, float progress )
	{
		if ( size <= 0)
		{
			Debug.Log("1");
			return 0;
		}

		if( (index+1) >= size)
		{
			return outputs[size-1];
		}

		return outputs[index] * (1-progress) + outputs[index+1]*progress;

	}
}
