/*
 * Base for on/off toggles. A subclass stores the flag through Value, and the two images show its
 * state, refreshed on OnEnable and after each SwitchState flip. The enabled image may be left
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseSwitcher : MonoBehaviour
{
	[SerializeField]
	private Image m_enabledImage;
	[SerializeField]
	private Image m_disabledImage;

	protected abstract bool Value { get; set; }

	private void OnEnable()
	{
		OnStateSwitched(Value);
	}

	public void SwitchState()
	{
		Value = !Value;
		OnStateSwitched(Value);
	}

	protected virtual void OnStateSwitched(bool isEnabled)
	{
		if(m_enabledImage != null)
			m_enabledImage.gameObject.SetActive(isEnabled);
		m_disabledImage.gameObject.SetActive(!isEnabled);
	}
}
