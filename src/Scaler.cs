using UnityEngine;

public class Scaler : MonoBehaviour
{
    public Transform[] transforms;
    public Transform[] mainRings;

    public Transform cilinder;
    public Transform outline;

    public System.Collections.IEnumerator Scale()
    {
        for (int a = 0; a < mainRings.Length; a++)
        {
            Color tempColor = mainRings[a].GetComponentInChildren<MeshRenderer>().material.color;
            mainRings[a].gameObject.SetActive(false);
            transforms[a].gameObject.SetActive(true);
            transforms[a].GetComponent<MeshRenderer>().material.color = tempColor;
        }
        outline.gameObject.SetActive(true);

        float counter = 0.01f;

        // Each frame closes 15% of the remaining gap, so from a scale of 1, which the end of the
        // coroutine restores, x falls below 0.801 after 33 frames.
        while (transforms[0].localScale.x > 0.8f)
        {
            transforms[0].localScale = new Vector3(Mathf.Lerp(transforms[0].localScale.x, 0.8f, 0.15f), Mathf.Lerp(transforms[0].localScale.y, 0.8f, 0.15f), Mathf.Lerp(transforms[0].localScale.z, 1.04f, 0.15f));
            transforms[1].localScale = new Vector3(Mathf.Lerp(transforms[1].localScale.x, 0.75f, 0.15f), Mathf.Lerp(transforms[1].localScale.y, 0.75f, 0.15f), Mathf.Lerp(transforms[1].localScale.z, 1.04f, 0.15f));
            transforms[2].localScale = new Vector3(Mathf.Lerp(transforms[2].localScale.x, 0.665f, 0.15f), Mathf.Lerp(transforms[2].localScale.y, 0.665f, 0.15f), Mathf.Lerp(transforms[2].localScale.z, 1.04f, 0.15f));
            transforms[3].localScale = new Vector3(Mathf.Lerp(transforms[3].localScale.x, 0.5f, 0.15f), Mathf.Lerp(transforms[3].localScale.y, 0.5f, 0.15f), Mathf.Lerp(transforms[3].localScale.z, 1.04f, 0.15f));

            // Lerp only approaches its target, so all sizes are snapped exactly once close enough,
            // which also ends the loop.
            if (transforms[0].localScale.x < 0.801f)
            {
                transforms[0].localScale = new Vector3(0.8f, 0.8f, 1.04f);
                transforms[1].localScale = new Vector3(0.75f, 0.75f, 1.04f);
                transforms[2].localScale = new Vector3(0.665f, 0.665f, 1.04f);
                transforms[3].localScale = new Vector3(0.5f, 0.5f, 1.04f);
            }

            cilinder.localScale = new Vector3(Mathf.Clamp01(1 - counter), 1, Mathf.Clamp01(1 - counter));
            cilinder.GetComponent<MeshRenderer>().material.color = Color.Lerp(cilinder.GetComponent<MeshRenderer>().material.color, transforms[3].GetComponent<MeshRenderer>().material.color, counter);

            yield return null;

            // counter starts at 0.01 and grows by 2 per second, driving both the cilinder's width
            // and its colour blend.
            counter += Time.deltaTime * 2;
        }

        for (int ii = 0; ii < mainRings.Length; ii++)
        {
            mainRings[ii].gameObject.SetActive(true);
            transforms[ii].localScale = Vector3.one;
            transforms[ii].gameObject.SetActive(false);
        }
        cilinder.localScale = Vector3.one;
        outline.gameObject.SetActive(false);
    }

    public void ReturnNormalSize()
    {
        // Starts at index 1, leaving the first child's scale unchanged.
        for (int a = 1; a < transform.childCount; a++)
        {
            transform.GetChild(a).localScale = Vector3.one;
        }
    }
}
