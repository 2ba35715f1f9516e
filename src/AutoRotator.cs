/*
 * Spins the attached object about its Y axis and layers an endless chain of rotation effects on
 * that steady spin: speed boost, direction flip, and stop and resume. StartRotation sets the base
 * speed and a random direction, turns each effect config into an EffectToPlay for the current
 * level, then rolls how many of them to use. The chosen effects run one after another in a looping
 * coroutine that changes m_speed and m_direction, which Update reads every frame. StopRotation
 * halts the coroutines and clears the prepared effects, so it must run before the next
 * StartRotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoRotator : MonoBehaviour
{

    private List<AutoEffectConfig> m_listEffects = new List<AutoEffectConfig>();
    private List<EffectToPlay> m_effectsToPlay = new List<EffectToPlay>();

    private Coroutine m_currentCor;

    private float m_speed;
    private float m_baseSpeed;
    private bool m_isRotate;
    private int m_direction;
    /// <summary>
    /// Last roll from GetRandomValue; it persists between StartRotation calls, so the next roll
    /// always differs from it.
    /// </summary>
    private int m_randomValue;
    // Update is called once per frame
    private void Update()
    {
        // Degrees per second times the ±1 direction; nothing turns until the game has started,
        // though running effect coroutines keep changing m_speed meanwhile.
        if (m_isRotate && GameManager.Instance.IsGameStart)
            transform.Rotate(Vector3.up * m_speed * Time.deltaTime * m_direction);
    }

    public void StartRotation(List<AutoEffectConfig> list, int speed)
    {
        m_speed = speed;
        m_baseSpeed = m_speed;
        m_listEffects = list;
        m_isRotate = true;
        // Random.Range with int bounds excludes the upper one, so this is 0 or 1, giving an even
        // chance of either direction.
        m_direction = (Random.Range(0, 2) == 0 ? -1 : 1);

        // m_effectsToPlay is only emptied by StopRotation, so these configs are appended to
        // whatever an earlier start left there.
        if (m_listEffects.Count > 0)
        {
            GetEffects();
            PlayRandomEffect();
        }
    }

    public void StopRotation()
    {
        StopAllCoroutines();
        m_effectsToPlay.Clear();
        if (m_currentCor != null)
        {
            StopCoroutine(m_currentCor);
            m_currentCor = null;
        }
        m_isRotate = false;
    }

    void GetEffects()
    {
        foreach(var i in m_listEffects)
        {
            
            // Integer division turns the levels past StartLevel into a settings tier; the cap
            // below keeps the tier a valid index into Settings.
            var startLevelData = (GameStatistics.Level - i.StartLevel) / i.UpLevel;
            if (startLevelData >= i.effectConfig.Settings.Count)
            {
                startLevelData = i.effectConfig.Settings.Count - 1;
            }
            // Any tier up to the reached one can be chosen, so lower rows still appear at higher
            // levels.
            var rnd = Random.Range(0, startLevelData + 1);
            var cur = new EffectToPlay();
            cur.SimpleMaxMoveTime = i.effectConfig.Settings[rnd].MaxSimpleTime;
            cur.SimpleMinMoveTime = i.effectConfig.Settings[rnd].MinSimpleTime;
            cur.EffectDelay = i.effectConfig.Settings[rnd].Delay;
            cur.EffectSpeed = i.effectConfig.Settings[rnd].Speed;
            if (i.RotationEffects == RotationEffects.Boost)
            {
                cur.BoostMinSpeed = i.effectConfig.Settings[rnd].BoostMinSpeed;
                cur.BoostMaxSpeed = i.effectConfig.Settings[rnd].BoostMaxSpeed;
            }
            cur.effect = i.RotationEffects;
            m_effectsToPlay.Add(cur);
        }
    }

    void PlayRandomEffect()
    {
        // A roll of 0 plays nothing, and other values decide how many effects run. With any count
        // other than 1, 2 or 3, the roll stays 0 and no case matches, so no effect starts.
        m_randomValue = GetRandomValue(m_effectsToPlay);
        switch (m_effectsToPlay.Count)
        {
            case 1:
                if (m_randomValue == 0)
                {
                    return;
                }
                PlayOneEffect();
                break;
            case 2:
                if (m_randomValue == 0)
                {
                    return;
                }
                if (m_randomValue == 1 || m_randomValue == 2)
                {
                    PlayOneEffect();
                }
                else
                {
                    PlayTwoEffects();
                }
                break;
            // With three effects the roll is 0–7: 1–3 play one, 4–6 play two and 7 plays all
            // three. Before the no-repeat rule, that gives odds of 3/8, 3/8 and 1/8, and none has
            // 1/8.
            case 3:
                if (m_randomValue == 0)
                {
                    return;
                }
                if (m_randomValue == 1 || m_randomValue == 2 || m_randomValue == 3)
                {
                    PlayOneEffect();
                }
                else if (m_randomValue == 4 || m_randomValue == 5 || m_randomValue == 6)
                {
                    PlayTwoEffects();
                }
                else
                {
                    PlayAllEffects();
                }
                break;
        }
    }

    /// <summary>
    /// Rerolls until the result differs from the previous m_randomValue. With a single effect the
    /// range is 0–1, so the value alternates: starting from the field's initial 0, the first roll
    /// is always 1, the next 0, and so on.
    /// </summary>
    int GetRandomValue(List<EffectToPlay> list)
    {
        var ret = 0;
        switch (list.Count)
        {
            case 1:
                do
                {
                    ret = Random.Range(0, 2);
                } while (ret == m_randomValue);
                break;
            case 2:
                do
                {
                    ret = Random.Range(0, (1 << 2));
                } while (ret == m_randomValue);
                break;
            case 3:
                do
                {
                    ret = Random.Range(0, (1 << 3));
                } while (ret == m_randomValue);
                break;
        }
        return ret;
    }

    void PlayOneEffect()
    {
        var rnd = Random.Range(0, m_effectsToPlay.Count);
        m_currentCor = StartCoroutine(PlayOneEffectCor(rnd));
    }

    void PlayTwoEffects()
    {
        var indexes = new List<int>();
        // Draws until two distinct indices are found; this is only reached with two or three
        // effects, so it terminates.
        while(indexes.Count!=2)
        {
            var tRnd = Random.Range(0, m_effectsToPlay.Count);
            if(!indexes.Contains(tRnd))
            {
                indexes.Add(tRnd);
            }
        }
        m_currentCor = StartCoroutine(PlayTwoEffectCor(indexes[0], indexes[1]));
    }

    void PlayAllEffects()
    {
        m_currentCor = StartCoroutine(PlayAllEffectsCor());
    }

    IEnumerator PlayOneEffectCor(int rnd)
    {
        while (true)
        {
            // Yielding the nested coroutine waits for the whole effect to finish, so effects never
            // overlap, and the loop runs until StopRotation.
            yield return StartCoroutine(GetOneEffectFromList(rnd));
        }
    }

    IEnumerator PlayTwoEffectCor(int rnd1, int rnd2)
    {
        while (true)
        {
            var rnd = Random.Range(0, 2);
            if(rnd == 0)
            {
                yield return StartCoroutine(GetOneEffectFromList(rnd1));
            }
            else
            {
                yield return StartCoroutine(GetOneEffectFromList(rnd2));
            }
        }
    }

    IEnumerator PlayAllEffectsCor()
    {
        while (true)
        {
            // The fixed range 0–2 relies on this path being chosen only when exactly three effects
            // are prepared.
            var rnd = Random.Range(0, 3);
            yield return StartCoroutine(GetOneEffectFromList(rnd));
        }
    }

    /// <summary>
    /// Has no yield, so it is not an iterator itself; it returns the matching effect's enumerator
    /// for the caller to start.
    /// </summary>
    IEnumerator GetOneEffectFromList(int rnd)
    {
        switch (m_effectsToPlay[rnd].effect)
        {
            case RotationEffects.Boost:
                return BoostEffect(m_effectsToPlay[rnd].SimpleMinMoveTime, m_effectsToPlay[rnd].SimpleMaxMoveTime, m_effectsToPlay[rnd].EffectDelay, m_effectsToPlay[rnd].EffectSpeed, m_effectsToPlay[rnd].BoostMinSpeed, m_effectsToPlay[rnd].BoostMaxSpeed);
            case RotationEffects.ChangeDirection:
                return ChangeDirectionEffect(m_effectsToPlay[rnd].SimpleMinMoveTime, m_effectsToPlay[rnd].SimpleMaxMoveTime, m_effectsToPlay[rnd].EffectDelay, m_effectsToPlay[rnd].EffectSpeed);
            case RotationEffects.Delay:
                return DelayEffect(m_effectsToPlay[rnd].SimpleMinMoveTime, m_effectsToPlay[rnd].SimpleMaxMoveTime, m_effectsToPlay[rnd].EffectDelay, m_effectsToPlay[rnd].EffectSpeed);
            default:
                return null;
        }
    }

    /// <summary>
    /// MoveTowards steps by speed per frame, not per second, so the return rate depends on frame
    /// rate: from 0 back to 200 at speed 5 takes 40 frames. It lands exactly on the base speed
    /// because MoveTowards never overshoots.
    /// </summary>
    IEnumerator ReturnToBaseSpeed(float speed)
    {
        if (m_speed < m_baseSpeed)
        {
            while (m_speed < m_baseSpeed)
            {
                m_speed = Mathf.MoveTowards(m_speed, m_baseSpeed, speed);
                yield return null;
            }
        }
        else
        {
            while (m_speed > m_baseSpeed)
            {
                m_speed = Mathf.MoveTowards(m_speed, m_baseSpeed, speed);
                yield return null;
            }
        }
    }

    IEnumerator BoostEffect(float minTime, float maxTime, float delay, float speed, int minSpeed, int maxSpeed)
    {
        yield return new WaitForSeconds(GetRandomTime(minTime, maxTime));

        // Int Random.Range excludes the maximum, so BoostMaxSpeed itself is never chosen. A target
        // above the current speed speeds the spin up; otherwise it slows down.
        int targetSpeed = GetRandomSpeed(minSpeed, maxSpeed);
        if (m_speed < targetSpeed)
        {
            while (m_speed < targetSpeed)
            {
                m_speed = Mathf.MoveTowards(m_speed, targetSpeed, speed);
                yield return null;
            }
        }
        else
        {
            while (m_speed > targetSpeed)
            {
                m_speed = Mathf.MoveTowards(m_speed, targetSpeed, speed);
                yield return null;
            }
        }

        yield return new WaitForSeconds(delay);

        yield return StartCoroutine(ReturnToBaseSpeed(speed));
    }

    IEnumerator ChangeDirectionEffect(float minTime, float maxTime, float delay, float speed)
    {
        //ждем пока пройдет простое вращения
        yield return new WaitForSeconds(GetRandomTime(minTime, maxTime));

        //замедляем 
        while (m_speed > 0)
        {
            // Reaching exactly 0 before the flip below means the reversal happens while the object
            // is stopped; ReturnToBaseSpeed then ramps up in the new direction.
            m_speed = Mathf.MoveTowards(m_speed, 0, speed);
            yield return null;
        }

        //меняем направление вращения
        m_direction = (m_direction == 1 ? -1 : 1);

        //задержка между простым вращением в одну сторону
        yield return new WaitForSeconds(delay);

        //возвращаем обычную скорость вращения
        yield return StartCoroutine(ReturnToBaseSpeed(speed));
    }

    IEnumerator DelayEffect(float minTime, float maxTime, float delay, float speed)
    {
        //ждем пока пройдет простое вращения
        yield return new WaitForSeconds(GetRandomTime(minTime, maxTime));

        //замедляем
        while (m_speed > 0)
        {
            m_speed = Mathf.MoveTowards(m_speed, 0, speed);
            yield return null;
        }

        //задержка
        yield return new WaitForSeconds(delay);

        //возвращаем обычную скорость вращения
        yield return StartCoroutine(ReturnToBaseSpeed(speed));
    }

    float GetRandomTime(float minTime, float maxTime)
    {
        return Random.Range(minTime, maxTime);
    }

    int GetRandomSpeed(int minSpeed, int maxSpeed)
    {
        return Random.Range(minSpeed, maxSpeed);
    }
}

/// <summary>
/// One ring's resolved effect: the settings row picked for the current level, copied out of its
/// RotationEffectConfigData.
/// </summary>
public class EffectToPlay
{
    public RotationEffects effect;
    public float SimpleMinMoveTime;
    public float SimpleMaxMoveTime;
    public float EffectSpeed;
    public float EffectDelay;
    public int BoostMinSpeed;
    public int BoostMaxSpeed;
}
