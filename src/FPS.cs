/*
 * Shows an averaged frame rate and a running min/max on two child UILabels named FPS_Average and
 * FPS_MinMax. Each frame stores 1/deltaTime in a fixed-size sample array. When the last slot
 * fills, the average is shown and the index wraps to 0.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	/// <summary>
	/// Size of the sample array; must be at least 1.
	/// </summary>
	public int m_SamplesPerUpdate = 3;
	public float m_TimePassedBeforeStartMinMax = 5f;
	public bool m_IgnoreMaxFPS = true;
	public float m_MaxFPSLimit = 50f;
	public bool m_OnlyInDebugBuild = true;
	
	private float m_MinFPS = 999f;
	
	
	private float m_UpdateStep;
	
	private UILabel m_FPSLabel;
	private UILabel m_FPSMinMaxLabel;
	
	private int m_CurrentSampleIndex;
	private float m_MaxFPS;
	
	private bool m_LogMinMax = false;
	
	private float[] m_Samples;
	
	void Start ()
	{
		if (m_OnlyInDebugBuild && !Debug.isDebugBuild)
		{
			enabled = false;
			return;
		}
		
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
		
		foreach (UILabel l in labels)
		{	
			if (l.name == "FPS_Average")
			{
				m_FPSLabel = l;
			}
			else if (l.name == "FPS_MinMax")
			{
				m_FPSMinMaxLabel = l;
			}
		}
		
		if (m_FPSLabel == null || m_FPSMinMaxLabel == null)
		{
			Debug.Log("FPS couldn't find the labels to use! Disabling FPS!");
			enabled = false;
		}
		else
		{
			m_Samples = new float[m_SamplesPerUpdate];
		}
	}
	
	void Update ()
	{
		// E.g. deltaTime 0.025 gives 40.
		float currentTimestep = 1f/Time.deltaTime;
		
		//iPhone seems to calc strange frame-rates on start so filter those out if we want
		if (m_IgnoreMaxFPS && currentTimestep >= m_MaxFPSLimit)
		{
			return;
		}
		
		m_Samples[m_CurrentSampleIndex] = currentTimestep;
		
		
		if (!m_LogMinMax)
		{
			// Min/max tracking starts only once the game has run this many seconds; the crossing
			// frame itself is not recorded.
			if (Time.time >= m_TimePassedBeforeStartMinMax)
			{
				m_LogMinMax = true;
			}	
		}					
		else			
		{
			m_MinFPS = Mathf.Min(currentTimestep, m_MinFPS);
			m_MaxFPS = Mathf.Max(currentTimestep, m_MaxFPS);
		}
		
		if (m_CurrentSampleIndex == (m_Samples.Length - 1))
		{
			float totalFps= 0f;
			for (int i = 0; i < m_Samples.Length; ++i)
			{
				totalFps += m_Samples[i];
			}
			
			// E.g. samples 30, 32, 28 average to "30.00".
			totalFps /= m_SamplesPerUpdate;
			
			m_FPSLabel.text = totalFps.ToString("0.00");
			m_FPSMinMaxLabel.text = "[" + m_MinFPS.ToString("0.00") + ", " + m_MaxFPS.ToString("0.00") + "]";
			
			m_CurrentSampleIndex = 0;
		}
		else if (m_SamplesPerUpdate > 1)
		{
			++m_CurrentSampleIndex;
		}
	}
	
	public void ClearMinMax()
	{
       // Max restarts at 0 and min at 999, so the next tracked frame sets both.
       m_MinFPS = 999f;
       m_MaxFPS = 0;
	}
}
