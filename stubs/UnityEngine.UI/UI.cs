// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.Events): buttons with click events, images and
// sliders. It draws nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Image m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return m_TargetGraphic ? m_TargetGraphic : GetComponent<Image>(); } set { m_TargetGraphic = value; } }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Unlike Unity's Slider, which clamps value to its minValue..maxValue range, this stub
        /// stores any float unchanged.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = value; } }
    }
}
