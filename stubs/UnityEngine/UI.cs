// Stand-in for the engine: UI events, the event system and the UI components, written from the
// game's callers.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    /// <summary>Keeps the selected UI object; a Submit press clicks a selected Button, a Horizontal push steps a selected Slider.</summary>
    public class EventSystem : UIBehaviour
    {
        float lastHorizontal;
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void Update()
        {
            var selected = currentSelectedGameObject;
            float h = Input.GetAxis("Horizontal"), last = lastHorizontal;
            lastHorizontal = h;
            if (selected == null || !selected.activeInHierarchy) return;
            if (Input.GetButtonDown("Submit") && selected.GetComponent<UI.Button>() is UI.Button button && button.interactable)
                button.onClick.Invoke();
            if (selected.GetComponent<UI.Slider>() is UI.Slider slider && slider.interactable)
            {
                if (h > 0.5f && last <= 0.5f) slider.value += 0.1f;
                else if (h < -0.5f && last >= -0.5f) slider.value -= 0.1f;
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// A material never set reads as null in this stub, unlike Unity, where Graphic.material
        /// then returns the default material.
        /// </summary>
        public Material material { get; set; }
    }

    public class Image : Graphic { public Sprite sprite { get; set; } }
    public class Text : Graphic { public string text { get; set; } = ""; }
    public class GraphicRaycaster : UIBehaviour { }

    public class Selectable : UIBehaviour { public bool interactable { get; set; } = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float current;
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp01(value);
                if (Mathf.Abs(v - current) < 1e-6f) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
