/*
 * Groups ring segment objects so a ring can be shown, hidden, placed and scaled as one. Each
 * SegmentInstance shows or hides its own mesh through IsTurnOn. Segment applies the same state,
 * position or scale to every instance in its list.
 */
using Effects.Configs;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SegmentInstance : MonoBehaviour
{
	[SerializeField]
	private EffectConfig m_partEffectConfig;
	private MeshRenderer m_meshRenderer;
	[SerializeField]
	private bool m_isTurnOn;

	/// <summary>
	/// The renderer is cached here, so IsTurnOn must not be set before Awake runs.
	/// </summary>
	private void Awake()
	{
		m_meshRenderer = GetComponent<MeshRenderer>();
	}

	public bool IsTurnOn
	{
		get => m_isTurnOn;
		set
		{
			m_isTurnOn = value;
			m_meshRenderer.enabled = m_isTurnOn;
		}
	}

	public EffectConfig PartEffectConfig
	{
		get => m_partEffectConfig;
		set
		{
			m_partEffectConfig = value;
		}
	}
}

[System.Serializable]
public class Segment
{
	[SerializeField]
	public List<SegmentInstance> Segments = new List<SegmentInstance>();

	public bool IsTurnOn => m_isTurnOn;
	[SerializeField]
	private bool m_isTurnOn;

	public void Turn(bool isOn)
	{
		for (int a = 0; a < Segments.Count; a++)
		{
			Segments[a].IsTurnOn = isOn;
		}

		// Stored after the loop, so IsTurnOn reflects the last request even for an empty list.
		m_isTurnOn = isOn;
	}

	public void MoveBack(float value)
	{
		for (int a = 0; a < Segments.Count; a++)
		{
			Segments[a].transform.position = Segments[a].transform.TransformVector(Vector3.down * value);
		}
	}

	public void MoveForward(float value)
	{
		for (int a = 0; a < Segments.Count; a++)
		{
			Segments[a].transform.position = Segments[a].transform.TransformVector(Vector3.down * value);
		}
	}

	public void SetPosition(Vector3 pos)
	{
		for (int a = 0; a < Segments.Count; a++)
		{
			Segments[a].transform.localPosition = pos;
		}
	}

	public void SetScale(Vector3 scale)
	{
		for (int a = 0; a < Segments.Count; a++)
		{
			Segments[a].transform.localScale = scale;
		}
	}

	/// <summary>
	/// Reads only the first instance, so the list must not be empty.
	/// </summary>
	public Vector3 GetStartScale()
	{
		return Segments[0].transform.localScale;
	}

	public bool HasBooster { get; set; }
}
