// Stand-in for the UI plug-in (DoozyUI): UIElement components and the UIManager registry of them.
// It keeps which elements exist and which are visible; no animation is played, so each show or hide
// runs its start and finish hooks at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public string elementName;
        public bool startHidden;

        public Action OnInAnimationsStart;
        public Action OnInAnimationsFinish;
        public Action OnOutAnimationsStart;
        public Action OnOutAnimationsFinish;

        private bool? _visible;

        public bool isVisible => _visible ?? !startHidden;

        /// <summary>The element's name, or its object's name when none is set.</summary>
        public string ElementName => string.IsNullOrEmpty(elementName) ? name : elementName;

        private void Awake()
        {
            UIManager.elements.Add(this);
        }

        private void OnDestroy()
        {
            UIManager.elements.Remove(this);
        }

        public void Show(bool instantAction)
        {
            _visible = true;
            OnInAnimationsStart?.Invoke();
            OnInAnimationsFinish?.Invoke();
        }

        public void Hide(bool instantAction, bool shouldDisable = true)
        {
            _visible = false;
            OnOutAnimationsStart?.Invoke();
            OnOutAnimationsFinish?.Invoke();
        }
    }

    public static class UIManager
    {
        internal static readonly List<UIElement> elements = new List<UIElement>();

        public static List<UIElement> GetUiElements(string elementName) => elements.FindAll(e => e.ElementName == elementName);

        public static List<string> GetVisibleUIElementElementNames()
        {
            var names = new List<string>();
            foreach (UIElement e in elements)
            {
                if (e.isVisible && !names.Contains(e.ElementName)) names.Add(e.ElementName);
            }
            return names;
        }

        public static void HideUiElement(string elementName, bool instantAction = false, bool shouldDisable = true)
        {
            foreach (UIElement e in GetUiElements(elementName)) e.Hide(instantAction, shouldDisable);
        }

        /// <summary>The stand-in keeps no back-button history, so there is nothing to clear.</summary>
        public static void ClearNavigationHistory() { }
    }
}
