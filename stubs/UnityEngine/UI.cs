// Stand-in for the Unity engine (it can't be had here): UnityEvent, the UI components (Selectable, Button) and TextMeshPro text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Runtime listeners only: Instantiate does not copy them.
        [NonSerialized] List<UnityAction> m_Calls;
        List<UnityAction> Calls => m_Calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Calls.Add(call);
        public void Invoke()
        {
            foreach (var call in Calls.ToArray()) call?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        /// <summary>
        /// This only stores the flag and nothing here checks it before onClick runs, whereas
        /// Unity's Button ignores clicks while it is not interactable.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new();
        /// A click is onClick.Invoke().
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f, m_fontSizeMin = 18f, m_fontSizeMax = 72f;
        [SerializeField] bool m_enableAutoSizing;

        public string text { get => m_text; set => m_text = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
