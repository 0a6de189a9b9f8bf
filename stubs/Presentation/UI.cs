// Stand-in for the engine's UI package (UnityEngine.UI) and TextMesh Pro (TMPro): graphics keep their state for
// read-back; Button clicks, Toggle values and ToggleGroups behave as in the engine. No layout or drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] protected bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }

        internal virtual void OnSubmit() { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        internal override void OnSubmit()
        {
            // Only this Selectable's own flag is checked. The engine also blocks the click when a
            // parent CanvasGroup is not interactable.
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // A group (which does not allow switching off) keeps one toggle on.
                if (m_Group != null && m_Group.IsActive() && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn()))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (value != null && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        internal override void OnSubmit()
        {
            // As with Button, no parent CanvasGroup is consulted here, unlike the engine.
            if (IsActive() && interactable) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        // Members are the active, enabled toggles whose group is this one.
        private List<Toggle> Members()
        {
            var members = new List<Toggle>();
            foreach (Toggle t in FindObjectsOfType(typeof(Toggle)))
                if (t.group == this && t.IsActive()) members.Add(t);
            return members;
        }

        internal bool AnyTogglesOn() => Members().Exists(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Members())
                if (t != toggle) t.isOn = false;
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_Spacing;
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
    }
}

namespace TMPro
{
    public class TMP_ColorGradient : UnityEngine.ScriptableObject { }

    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text;
        [UnityEngine.SerializeField] protected TMP_ColorGradient m_fontColorGradientPreset;
        [UnityEngine.SerializeField] protected bool m_overrideHtmlColors;

        public virtual string text { get => m_text; set => m_text = value; }
        public TMP_ColorGradient colorGradientPreset { get => m_fontColorGradientPreset; set => m_fontColorGradientPreset = value; }
        public bool overrideColorTags { get => m_overrideHtmlColors; set => m_overrideHtmlColors = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
