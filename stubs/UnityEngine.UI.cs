// Stand-in for Unity's UI, events and event system (namespaces UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.Serialization): buttons that take clicks and change state,
// images, and the attribute src/ names. Only the members that src/ and the start call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    /// <summary>
    /// DoStateTransition runs on Awake, when interactable changes, and on pointer down and up.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled,
        }

        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set
            {
                if (_interactable == value)
                {
                    return;
                }
                _interactable = value;
                DoStateTransition(value ? SelectionState.Normal : SelectionState.Disabled, false);
            }
        }

        protected virtual void Awake()
        {
            DoStateTransition(_interactable ? SelectionState.Normal : SelectionState.Disabled, true);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            DoStateTransition(_interactable ? SelectionState.Pressed : SelectionState.Disabled, false);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            DoStateTransition(_interactable ? SelectionState.Normal : SelectionState.Disabled, false);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        /// <summary>
        /// A click does nothing while the button is not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                onClick.Invoke();
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
