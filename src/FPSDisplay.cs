/*
 * Draws the frame rate, computed from the last frame's delta time, in the top-left corner on each
 * GUI pass. The text height is 2/50 of the screen height, which is 43 pixels at 1080.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(10, 0, w, h * 2 / 50);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 50;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        float fps = 1.0f / Time.deltaTime;
        string text = string.Format("  {0:0.} fps", fps);
        GUI.Label(rect, text, style);
    }
}
