// Stand-in for the engine's UI event system (UnityEngine.EventSystems): selection, EventTrigger Select entries and the
// input module's "Submit" (clicks the selected Button or flips the selected Toggle). No pointer or navigation events.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is dropped here, while the engine's event data keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public enum EventTriggerType { PointerEnter = 0, Select = 9 }

    public abstract class UIBehaviour : MonoBehaviour
    {
        internal bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        [SerializeField] private GameObject m_FirstSelected;
        private GameObject m_CurrentSelected;
        private bool m_Selecting, m_Activated;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }
        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        internal bool alreadySelecting => m_Selecting;

        public void SetSelectedGameObject(GameObject selected)
        {
            // A nested call while already selecting returns silently here. The engine logs an
            // error for it.
            if (m_Selecting || selected == m_CurrentSelected) return;
            m_Selecting = true;
            try
            {
                m_CurrentSelected = selected;
                if (selected == null) return;
                // Only EventTrigger Select entries run. The engine also calls other select
                // handlers and sends Deselect to the object that was selected before.
                foreach (EventTrigger trigger in selected.transform.GetComponents<EventTrigger>())
                    if (trigger.enabled && selected.activeInHierarchy)
                        trigger.Execute(EventTriggerType.Select, new BaseEventData(this));
            }
            finally { m_Selecting = false; }
        }

        private void OnEnable() => s_Systems.Add(this);
        private void OnDisable() => s_Systems.Remove(this);

        private void Update()
        {
            if (current != this) return;
            if (!m_Activated)
            {
                // The input module selects the first selected object when it activates.
                m_Activated = true;
                if (m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected);
            }
            if (m_CurrentSelected == null || !Input.GetButtonDown("Submit")) return;
            foreach (Selectable selectable in m_CurrentSelected.transform.GetComponents<Selectable>())
                selectable.OnSubmit();
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerEnter;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;
        public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); set => m_Delegates = value; }

        internal void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }
    }
}
