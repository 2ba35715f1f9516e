/*
 * Drives a two-colour material gradient. It applies the serialized colours at start and in the
 * editor, and ChangeTo fades from the last target colours to new ones over a given time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeColorBg : MonoBehaviour
{
    [SerializeField]
    private Material m_material;
    [SerializeField]
    private List<Color> m_colors = new List<Color>(2);

    List<Color> m_colorsTarget;

    private void Start()
    {
        // Lazily copied from m_colors here or in ChangeTo, whichever runs first, so a ChangeTo
        // before Start still has a starting point.
        if(m_colorsTarget == null)
        {
            m_colorsTarget = new List<Color>(m_colors);
        }
        ApplyColors(m_colorsTarget.ToArray());
    }

    public void ChangeTo(Color[] to, float changeTime)
    {
        if (m_colorsTarget == null)
        {
            m_colorsTarget = new List<Color>(m_colors);
        }
        // Fades from the previous target, not the colour shown mid-fade, so an interrupted fade
        // jumps to that target first; StopAllCoroutines keeps only one fade running.
        var from = new List<Color>(m_colorsTarget);
        m_colorsTarget = new List<Color>(to);

        StopAllCoroutines();
        StartCoroutine(ChangeFromTo(from, m_colorsTarget, changeTime));
    }

    private void OnApplicationFocus(bool isFocus)
    {
        if(isFocus && m_colorsTarget != null)
        {
            ApplyColors(m_colorsTarget.ToArray());
        }
    }

    IEnumerator ChangeFromTo(List<Color> from, List<Color> to, float changeTime)
    {
        float k = 0;
        float startTime = Time.time;
        int count = Mathf.Max(from.Count, to.Count);

        var targets = new Color[to.Count];
        while (k < 1)
        {
            for (int i = 0; i < count; i++)
            {
                var fromIndex = Mathf.Clamp(i, 0, from.Count - 1);
                var toIndex = Mathf.Clamp(i, 0, to.Count - 1);
                Color color = Color.Lerp(from[fromIndex], to[toIndex], k);
                targets[toIndex] = color;
            }
            ApplyColors(targets);
            yield return null;

            // k is elapsed time over changeTime, so 0.5 s into a 2 s change the colours are a
            // quarter of the way. The final ApplyColors sets the exact target once k passes 1.
            k = (Time.time - startTime) / changeTime;
        }

        ApplyColors(to.ToArray());
    }

    private void OnValidate()
    {
        if (!m_material)
        {
            return;
        }

        if (Application.isPlaying)
        {
            return;
        }

        if (m_colors.Count < 2)
        {
            return;
        }

        ApplyColors(m_colors.ToArray());
    }

    /// <summary>
    /// Needs at least two entries: index 0 goes to _Color2 and index 1 to _Color.
    /// </summary>
    void ApplyColors(Color[] targColors)
    {
        m_material.SetColor("_Color2", targColors[0]);
        m_material.SetColor("_Color", targColors[1]);
    }

    public Color[] Colors => m_colors.ToArray();
}
