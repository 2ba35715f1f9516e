/*
 * Stores a list of colours as a texture one pixel wide, one row per colour, on the material's main
 * texture. m_colors is the inspector list; m_colorsTarget holds the colours last requested and is
 * filled lazily from m_colors. ChangeTo blends from that target to new colours over time. The
 * target is reapplied on start and whenever the app regains focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextureColorChanger : MonoBehaviour
{
    public Color[] Colors
    {
        get
        {
            // A copy of the inspector list, not the colours last passed to ChangeTo.
            return m_colors.ToArray();
        }
    }

    [SerializeField]
    private Material m_material;

    private List<Color> m_colorsTarget;

    [SerializeField]
    private List<Color> m_colors = new List<Color>(2);

    //-------------------------------
    // UNITY API
    private void Start()
    {
        if (m_colorsTarget == null)
        {
            m_colorsTarget = new List<Color>(m_colors);
        }

        ApplyColors(m_colorsTarget.ToArray());
    }

    //-------------------------------
    // PUBLIC API
    public void ChangeTo(Color[] to, float changeTime)
    {
        if (m_colorsTarget == null)
        {
            m_colorsTarget = new List<Color>(m_colors);
        }

        var from = new List<Color>(m_colorsTarget);
        m_colorsTarget = new List<Color>(to);
        StopAllCoroutines();
        StartCoroutine(ChangeFromTo(from, m_colorsTarget, changeTime));
    }

    //-------------------------------
    // INTERNAL METHODS
    private void OnApplicationFocus(bool isFocus)
    {
        if (isFocus && m_colorsTarget != null)
        {
            ApplyColors(m_colorsTarget.ToArray());
        }
    }

    private IEnumerator ChangeFromTo(List<Color> from, List<Color> to, float changeTime)
    {
        float t = 0;
        float startTime = Time.time;

        // Indexes are clamped so lists of different lengths still blend: from three colours to
        // two, entry 2 blends into targets[1], overwriting the blend of from[1].
        int count = Mathf.Max(from.Count, to.Count);

        var targets = new Color[to.Count];
        while (t < 1)
        {
            for (int i = 0; i < count; i++)
            {
                int fromIndex = Mathf.Clamp(i, 0, from.Count - 1);
                int toIndex = Mathf.Clamp(i, 0, to.Count - 1);

                Color col = Color.Lerp(from[fromIndex], to[toIndex], t);
                targets[toIndex] = col;
            }

            ApplyColors(targets);

            yield return null;

            t = (Time.time - startTime) / changeTime;
        }

        // The last frame drawn in the loop had t below 1, so the exact colours are applied here.
        ApplyColors(to.ToArray());
    }

    private void OnValidate()
    {
        if (m_material == null)
        {
            return;
        }

        if (Application.isPlaying)
        {
            return;
        }

        if (m_colors.Count == 0)
        {
            return;
        }

        ApplyColors(m_colors.ToArray());
    }

    private void ApplyColors(Color[] targColors)
    {
        Texture2D tex = m_material.mainTexture as Texture2D;
        // An existing texture is reused only when its shape matches; otherwise a new RGBA32
        // texture without mipmaps replaces it.
        if (tex == null ||
            tex.width != 1 ||
            tex.height != targColors.Length)
        {
            tex = new Texture2D(1, targColors.Length, TextureFormat.RGBA32, false);
        }
        // SetPixels fills rows from the bottom, so colour 0 is the bottom row.
        tex.SetPixels(targColors);
        tex.Apply();
        m_material.mainTexture = tex;
    }
}
