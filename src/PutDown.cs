using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PutDown : MonoBehaviour {
  /// <summary>
  /// The code indexes 0..4 directly, and entry 0 of m_activeTransforms needs at least as many rings
  /// as this array.
  /// </summary>
  [SerializeField] Transform[] m_solidRings;
  [SerializeField] public Transform[] m_solidRingsTemp;
  [SerializeField] Transform m_cylinder;
  [SerializeField] Transform m_outline;
  public Transform[] SolidRingsTemp { get => m_solidRingsTemp;}

    /// <summary>
    /// One layer per cloned set of rings, oldest first.
    /// </summary>
    private List<RingLayer> m_listTempRings = new List<RingLayer>();

    public List<RingLayer> ListTempRings => m_listTempRings;

    /// <summary>
    /// For example, factor 2 gives a y scale of 2.68 and a y position of -2.
    /// </summary>
    public void SetCylinderSize(int scaleFactor) {
    m_cylinder.localScale = new Vector3(1, 1 + 0.84f * scaleFactor, 1);
    m_cylinder.localPosition = new Vector3(0, -scaleFactor, 0);
  }

  public void TurnOffSegment(int index) {
    SolidRingsTemp[index].gameObject.SetActive(false);
  }
  
  public IEnumerator MoveRingsDown() {
    yield return new WaitForSeconds(.55f);
    GameManager.Instance.PutDownSoundConfig.PlayEffectInPos();
    // A copy of entry 0 is taken before any list is changed. Entry 1 is refilled with the resting
    // rings at the end.
    List<Transform> activeRings = GameManager.Instance.m_activeTransforms[0].transforms.ToList();
    GameManager.Instance.m_activeTransforms[1].transforms.Clear();
    //show solid rings with the materials of the active rings
    for (int i = 0; i < m_solidRings.Length; i++) {
      Material material = activeRings[i].GetComponentInChildren<MeshRenderer>().sharedMaterial;
      // Ring 0 stays visible; the solid copies stand in for the others.
      if(i != 0) {
        activeRings[i].gameObject.SetActive(false);
      }
      m_solidRings[i].gameObject.SetActive(true);
      m_solidRings[i].GetComponent<MeshRenderer>().material = material;
    }
    m_outline.gameObject.SetActive(false);
    List<Vector3> listVector = new List<Vector3>();
    //for first time add ring when have only one
    if (SolidRingsTemp[4].gameObject.activeInHierarchy) {
      // Makes sure entry 2 exists for the new layer, or empties it.
      if(GameManager.Instance.m_activeTransforms.Count < 3) {
        GameManager.Instance.m_activeTransforms.Add(new GameManager.ActiveTransform());
      } else {
        GameManager.Instance.m_activeTransforms[2].transforms.Clear();
      }
      List<Transform> tempRings = new List<Transform>();
      for (int i = 0; i < SolidRingsTemp.Length; i++) {
        // Each clone is parented here at the same local position. Only the clone of index 4 stays
        // visible, but every clone is moved and scaled with its layer.
        GameObject newRing = Instantiate(SolidRingsTemp[i].gameObject, transform);
        newRing.transform.localPosition = SolidRingsTemp[i].localPosition;
        Material material = SolidRingsTemp[i].GetComponentInChildren<MeshRenderer>(true).sharedMaterial;
        SolidRingsTemp[i].gameObject.SetActive(false);
        newRing.GetComponent<MeshRenderer>().enabled = true;
        newRing.GetComponent<MeshRenderer>().material = material;
        tempRings.Add(newRing.transform);
        GameManager.Instance.m_activeTransforms[2].transforms.Add(newRing.transform);
        if (i != 4) {
          newRing.gameObject.SetActive(false);
        } else {
          newRing.gameObject.SetActive(true);
        }
      }

      m_listTempRings.Add(new RingLayer {Rings = tempRings});
    }

    //fill List of temp rings vectors
    if (m_listTempRings.Count != 0) {
      for (int i = 0; i < m_listTempRings.Count; i++) {
        if(m_listTempRings[i].Rings != null && m_listTempRings[i].Rings.Count != 0)
        listVector.Add(m_listTempRings[i].Rings[0].localPosition);
      }
    }

    // For example, level 7 with 3 configs loads ColorConfig_1. The target color is the next ring
    // color, wrapping from the last back to 0.
    ColorsConfig colors = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_" + GameStatistics.Level % GameManager.Instance.ColorConfigCount);
    Color colorCylinder = colors.RingColorsList.m_ringColors[(GameManager.Instance.CurrentColorIndex + 1) % colors.RingColorsList.m_ringColors.Count];
    m_cylinder.GetComponent<MeshRenderer>().material = GameManager.Instance.CylinderMaterial;

    // Each frame covers 15% of the remaining gap, so from 0 the steps go -0.1785, -0.330 and so
    // on. Lerp never reaches the target, so once below -1.18 every ring snaps into place, 0.04
    // apart, and the loop ends.
    while (m_solidRings[0].localPosition.y > -1.19f) {

      m_solidRings[0].localPosition = new Vector3(0, Mathf.Lerp(m_solidRings[0].localPosition.y, -1.19f, 0.15f), 0);
      m_solidRings[1].localPosition = new Vector3(0, Mathf.Lerp(m_solidRings[1].localPosition.y, -1.15f, 0.15f), 0);
      m_solidRings[2].localPosition = new Vector3(0, Mathf.Lerp(m_solidRings[2].localPosition.y, -1.11f, 0.15f), 0);
      m_solidRings[3].localPosition = new Vector3(0, Mathf.Lerp(m_solidRings[3].localPosition.y, -1.07f, 0.15f), 0);
      m_solidRings[4].localPosition = new Vector3(0, Mathf.Lerp(m_solidRings[4].localPosition.y, -1.03f, 0.15f), 0);
      if (m_solidRings[0].localPosition.y < -1.18f) {
        m_solidRings[0].localPosition = new Vector3(0, -1.19f, 0);
        m_solidRings[1].localPosition = new Vector3(0, -1.15f, 0);
        m_solidRings[2].localPosition = new Vector3(0, -1.11f, 0);
        m_solidRings[3].localPosition = new Vector3(0, -1.07f, 0);
        m_solidRings[4].localPosition = new Vector3(0, -1.03f, 0);
      }
      if (m_listTempRings.Count > 0) {
        // Because j counts down while i counts up, the newest layer (j = 0) is rebuilt into entry
        // 2 every frame.
        for (int i = 0, j = m_listTempRings.Count-1; i < m_listTempRings.Count; i++, j--) {
          if (GameManager.Instance.m_activeTransforms.Count <= 2 + j) {
            GameManager.Instance.m_activeTransforms.Add(new GameManager.ActiveTransform());
          } else {
            GameManager.Instance.m_activeTransforms[2 + j].transforms.Clear();
          }
          for (int k = 0; k < m_listTempRings[i].Rings.Count; k++) {
            
            // A missing ring stops that layer's update.
            if (m_listTempRings[i].Rings[k] == null || m_listTempRings[i].Rings.Count == 0) break;
            m_listTempRings[i].Rings[k].localPosition = new Vector3(0, Mathf.Lerp(m_listTempRings[i].Rings[k].localPosition.y, listVector[i].y - 1.03f, 0.15f), 0);
            GameManager.Instance.m_activeTransforms[2 + j].transforms.Add(m_listTempRings[i].Rings[k].transform);
            // Width eases to 0.9 - 0.1 * j, so depth 0 gives 0.9 and depth 3 gives 0.6. Layers at
            // depth 8 or more are hidden.
            if (j < 8) {
              m_listTempRings[i].Rings[k].localScale = new Vector3(Mathf.Lerp(m_listTempRings[i].Rings[k].localScale.x, 0.9f - 0.1f * j, 0.15f),
                  Mathf.Lerp(m_listTempRings[i].Rings[k].localScale.y, 1, .15f),
                  Mathf.Lerp(m_listTempRings[i].Rings[k].localScale.z, 0.9f - 0.1f * j, 0.15f));
            } else {
              m_listTempRings[i].Rings[k].gameObject.SetActive(false);
            }
          }
        }
      }
      // The cylinder blends only while the rings move, so it stops when they snap.
      GameManager.Instance.CylinderMaterial.color = Color.Lerp(GameManager.Instance.CylinderMaterial.color, colorCylinder, 0.15f);
      yield return null;
    }
    //apply solid material after mooving
    for (int i = 0; i < SolidRingsTemp.Length; i++) {
      Material material = activeRings[i].GetComponentInChildren<MeshRenderer>().sharedMaterial;
      m_solidRings[i].localPosition = Vector3.zero;
      m_solidRings[i].gameObject.SetActive(false);
      SolidRingsTemp[i].gameObject.SetActive(true);
      SolidRingsTemp[i].localPosition = Vector3.down - new Vector3(0, 0.025f, 0);
      SolidRingsTemp[i].GetComponent<MeshRenderer>().material = material;
      GameManager.Instance.m_activeTransforms[1].transforms.Add(SolidRingsTemp[i]);
    }

    m_outline.gameObject.SetActive(true);
  }

  /// <summary>
  /// Hides both ring sets and destroys every cloned layer, but m_activeTransforms is left
  /// unchanged.
  /// </summary>
  public void CleanRings() {
    for (int i = 0; i < SolidRingsTemp.Length; i++) {
      SolidRingsTemp[i].gameObject.SetActive(false);
    }
    for (int i = 0; i < m_solidRings.Length; i++) {
      m_solidRings[i].gameObject.SetActive(false);
    }
    if (m_listTempRings.Count > 0) {
      for (int i = 0; i < m_listTempRings.Count; i++) {
        for (int j = 0; j < m_listTempRings[i].Rings.Count; j++) {
          Destroy(m_listTempRings[i].Rings[j].gameObject);
        }
      }
      m_listTempRings.Clear();
    }
  }
}

/// <summary>
/// Ring 0 of each layer gives that layer's reference position.
/// </summary>
[System.Serializable]
public class RingLayer {
  public List<Transform> Rings = new List<Transform>();
}
