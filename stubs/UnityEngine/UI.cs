// Stand-in for Unity's UI and event system (host program): data-only widgets, and an event system
// that tells whether the tap of this frame went to a UI button.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Widgets only store what is set on them, and both IsPointerOverGameObject overloads answer
    /// from one flag set by the host, whatever pointer id is passed.
    /// </summary>
    public class Graphic : Component
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = string.Empty;
    }

    public class Button : Component
    {
    }

    public class Slider : Component
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class HorizontalOrVerticalLayoutGroup : Component
    {
        [field: SerializeField] public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}

namespace UnityEngine
{
    public class RectTransform : Component
    {
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
    }

    public class CanvasGroup : Component
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        internal static bool s_pointerOverUi;

        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        public bool IsPointerOverGameObject() => s_pointerOverUi;

        public bool IsPointerOverGameObject(int pointerId) => s_pointerOverUi;
    }
}
