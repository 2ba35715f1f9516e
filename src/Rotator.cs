/*
 * Spins the object about its local up axis each frame at m_speed degrees per second, signed by a
 * random direction. StartRotate copies a RotationSetting into fields and records the base speed.
 * If any effect is enabled, it starts a loop that alternates a random stretch of plain spinning
 * with one randomly chosen effect. Each effect only rewrites m_speed or m_direction, which Update
 * reads, and ends by easing back to the base speed, so effects run one at a time. StopRotate halts
 * both the spin and the effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Rotator : MonoBehaviour
{
	[SerializeField]
	private RotationSetting m_rotationSetting;


	private System.Collections.IEnumerator m_effectCoroutine;

	private bool m_boost;
	private bool m_changeDirection;
	private bool m_delay;

	private float m_speed;
	private float m_minSimpleTime;
	private float m_maxSimpleTime;

	private float m_boostEffectSpeed;
	private float m_boostEffectDelay;

	private float m_changeRotationEffectSpeed;
	private float m_changeRotationEffectDelay;

	private float m_delayEffectSpeed;
	private float m_delayEffectDelay;

	private float m_startSpeed;

	private float m_minBoostSpeed;
	private float m_maxBoostSpeed;

	private float m_simpleMoveTime;
	private float m_effectTime;

	private int m_direction;

	private float m_randomBoost;

	private float m_time;

	private bool m_isRotate = false;
	private bool m_isSimpleMove = false;

	private Effect effect;

	//------------------------------
	//general methods
	private System.Collections.IEnumerator GetEffect()
	{
		// Picks uniformly among the enabled effects; Random.Range with ints excludes the upper
		// bound, so (0, 3) gives 0, 1 or 2.
		if (m_boost && m_delay && m_changeDirection)
		{
			switch (UnityEngine.Random.Range(0, 3))
			{
				case 0:
					{
						m_effectCoroutine = BoostEffect();
					}
					break;
				case 1:
					{
						m_effectCoroutine = DelayEffect();
					}
					break;
				default:
					{
						m_effectCoroutine = ChangeDirection();
					}
					break;
			}
		}
		else if (m_boost && m_delay)
		{
			m_effectCoroutine = UnityEngine.Random.Range(0, 2) == 0 ? BoostEffect() : DelayEffect();
		}
		else if (m_boost && m_changeDirection)
		{
			m_effectCoroutine = UnityEngine.Random.Range(0, 2) == 0 ? BoostEffect() : ChangeDirection();
		}
		else if (m_delay && m_changeDirection)
		{
			m_effectCoroutine = UnityEngine.Random.Range(0, 2) == 0 ? DelayEffect() : ChangeDirection();
		}
		else if (m_boost)
		{
			m_effectCoroutine = BoostEffect();
		}
		else if (m_delay)
		{
			m_effectCoroutine = DelayEffect();
		}
		else
		{
			// Reached only when change-direction is the sole enabled effect, since
			// EffectCoroutine starts only if at least one flag is set.
			m_effectCoroutine = ChangeDirection();
		}
		return m_effectCoroutine;
	}

	private System.Collections.IEnumerator ReturnToSimpleSpeed(float speed)
	{
		// The step is applied once per frame, not scaled by deltaTime, so the ramp lasts a fixed
		// number of frames: from 0 back to 120 with step 4 takes 30 frames. MoveTowards never
		// passes its target, so each loop ends exactly on m_startSpeed.
		if (m_speed < m_startSpeed)
		{
			while (m_speed < m_startSpeed)
			{
				m_speed = Mathf.MoveTowards(m_speed, m_startSpeed, speed);
				yield return null;
			}
		}
		else
		{
			while (m_speed > m_startSpeed)
			{
				m_speed = Mathf.MoveTowards(m_speed, m_startSpeed, speed);
				yield return null;
			}
		}
	}

	//------------------------------
	//Boost Methods
	private System.Collections.IEnumerator BoostEffect()
	{
		m_randomBoost = RandomBoost();

		// The random target can lie below the current speed, so a boost can also slow the ring;
		// the branch picks which way to ramp.
		if (m_speed < m_randomBoost)
		{
			while (m_speed < m_randomBoost)
			{
				m_speed = Mathf.MoveTowards(m_speed, m_randomBoost, m_boostEffectSpeed);
				yield return null;
				Debug.Log(m_speed);
			}
		}
		else
		{
			while (m_speed > m_randomBoost)
			{
				m_speed = Mathf.MoveTowards(m_speed, m_randomBoost, m_boostEffectSpeed);
				yield return null;
				Debug.Log(m_speed);
			}
		}

		// Holds the boosted speed for the configured delay before easing back.
		yield return new WaitForSeconds(m_boostEffectDelay);

		yield return StartCoroutine(ReturnToSimpleSpeed(m_boostEffectSpeed));
	}

	private float RandomBoost()
	{
		return UnityEngine.Random.Range(m_minBoostSpeed, m_maxBoostSpeed);
	}

	//------------------------------
	//Delay Methods
	private System.Collections.IEnumerator DelayEffect()
	{
		while (m_speed > 0)
		{
			m_speed = Mathf.MoveTowards(m_speed, 0, m_delayEffectSpeed);
			yield return null;
		}

		yield return new WaitForSeconds(m_delayEffectDelay);

		yield return StartCoroutine(ReturnToSimpleSpeed(m_delayEffectSpeed));
	}

	// ------------------------------
	// Change Direction

	private System.Collections.IEnumerator ChangeDirection()
	{
		while (m_speed > 0)
		{
			m_speed = Mathf.MoveTowards(m_speed, 0, m_changeRotationEffectSpeed);
			yield return null;
		}

		yield return new WaitForSeconds(m_changeRotationEffectDelay);

		// Flipped only while stopped, so the reversal shows no jump.
		m_direction = m_direction == 1 ? -1 : 1;

		yield return StartCoroutine(ReturnToSimpleSpeed(m_changeRotationEffectSpeed));
	}

	// ------------------------------
	// SimpleMove Effect
	private float RandomSimpleMoveTime()
	{
		return UnityEngine.Random.Range(m_minSimpleTime, m_maxSimpleTime);
	}

	private void RandomDirection()
	{
		// Range(0, 2) returns 0 or 1, giving each direction an even chance.
		m_direction = UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1;
	}

	// ------------------------------
	// Init Methods

	public void StopRotate()
	{
		m_isRotate = false;

		// Leaves m_speed wherever an effect stopped it; the next StartRotate resets it from the
		// setting.
		StopAllCoroutines();
	}

	public void StartRotate(RotationSetting rotationSetting)
	{
		// Cleared first so an earlier effect loop cannot keep altering speed under the new
		// setting.
		StopAllCoroutines();

		m_rotationSetting = rotationSetting;

		m_boost = m_rotationSetting.IsBoost;
		m_changeDirection = m_rotationSetting.IsChangeDirection;
		m_delay = m_rotationSetting.isDelayInMove;

		m_speed = m_rotationSetting.Speed;
		m_minSimpleTime = m_rotationSetting.MinSimpleMoveTime;
		m_maxSimpleTime = m_rotationSetting.MaxSimpleMoveTime;

		m_boostEffectSpeed = m_rotationSetting.BoostEffectSpeed;
		m_boostEffectDelay = m_rotationSetting.BoostEffectDelay;

		m_changeRotationEffectSpeed = m_rotationSetting.ChangeDirectionEffectSpeed;
		m_changeRotationEffectDelay = m_rotationSetting.ChangeDirectionEffectDelay;

		m_delayEffectSpeed = m_rotationSetting.DelayEffectSpeed;
		m_delayEffectDelay = m_rotationSetting.DelayEffectDelay;

		m_minBoostSpeed = m_rotationSetting.MinBoostSpeed;
		m_maxBoostSpeed = m_rotationSetting.MaxBoostSpeed;

		// Baseline that every effect returns to.
		m_startSpeed = m_speed;

		RandomDirection();

		m_isRotate = true;

		if (m_boost || m_changeDirection || m_delay)
		{
			StartCoroutine(EffectCoroutine());
		}
	}

	public void StartAutoRotation(List<AutoEffectConfig> list, int speed)
	{

	}

	private System.Collections.IEnumerator EffectCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(RandomSimpleMoveTime());

			// Yielding on StartCoroutine waits for the effect to finish, so the next plain stretch
			// starts only once speed is back at the base value.
			yield return StartCoroutine(GetEffect());
		}
	}

	private void Update()
	{
		if (m_isRotate)
		{
			// Example: speed 90 with direction -1 turns -90 degrees per second, independent of
			// frame rate.
			transform.Rotate(Vector3.up, m_direction * m_speed * Time.deltaTime);
		}
	}

	private delegate void Effect();
}
