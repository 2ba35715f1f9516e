/*
 * Holds the references one progress entry needs: a floor label, the current ring object, and lists
 * of following and previous ring objects. All of them are read and assigned from outside through
 * properties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressElement : MonoBehaviour
{
    [SerializeField]
    private Text m_text; //floor text
    private GameObject m_currentRing;
    /// <summary>
    /// Both lists start empty, so their getters return a list until a setter replaces it. The
    /// setters swap in the given instance rather than copying its items.
    /// </summary>
    private List<GameObject> m_nextRings = new List<GameObject>();
    private List<GameObject> m_prevRings = new List<GameObject>();

    void Start()
    {

    }

    void Update()
    {

    }

    public Text TextFloor
    {
        get
        {
            return m_text;
        }

        set
        {
            m_text = value;
        }
    }

    public List<GameObject> NextRings
    {
        get
        {
            return m_nextRings;
        }

        set
        {
            m_nextRings = value;
        }
    }

    public List<GameObject> PrevRings
    {
        get
        {
            return m_prevRings;
        }

        set
        {
            m_prevRings = value;
        }
    }

    public GameObject CurrentRing
    {
        get
        {
            return m_currentRing;
        }

        set
        {
            m_currentRing = value;
        }
    }
}
