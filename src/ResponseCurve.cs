using UnityEngine;

/// <summary>
/// Piecewise-linear curve kept with the scene; the lookup is ResponseCurve2's.
/// </summary>
[System.Serializable]
public class ResponseCurve
{
	public float[] m_inputs = new float[0];
	public float[] m_outputs = new float[0];

	public void Initialize(float[] inputs, float[] outputs)
	{
		m_inputs = inputs;
		m_outputs = outputs;
	}

	public float GetValue(float input)
	{
		return ResponseCurve2.GetValue(m_inputs, m_outputs, m_inputs.Length, input);
	}
}
