// Stand-in for Unity's UI and event system (host program): data-only widgets, and an event system
// that tells whether the tap of this frame went to a UI button.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        [SerializeField] private Color m_color = Color.white;

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_fillAmount = 1f;

        public float fillAmount
        {
            get { return m_fillAmount; }
            set { m_fillAmount = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class Button : Component
    {
    }

    public class Slider : Component
    {
        [SerializeField] private bool m_interactable = true;

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }
    }

    public class HorizontalOrVerticalLayoutGroup : Component
    {
        [SerializeField] private float m_spacing;

        public float spacing
        {
            get { return m_spacing; }
            set { m_spacing = value; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}

namespace UnityEngine
{
    public class RectTransform : Component
    {
        [SerializeField] private Vector2 m_sizeDelta;

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }
    }

    public class CanvasGroup : Component
    {
        [SerializeField] private float m_alpha = 1f;

        public float alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }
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

        public bool IsPointerOverGameObject()
        {
            return s_pointerOverUi;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return s_pointerOverUi;
        }
    }
}
