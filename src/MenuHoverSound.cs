/*
 * Plays the menu hover sound through GameMenus when the pointer enters this element or it becomes
 * selected, and does nothing when no GameMenus instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CosmicIntern
{
    public sealed class MenuHoverSound : MonoBehaviour, IPointerEnterHandler, ISelectHandler
    {
        public void OnPointerEnter(PointerEventData e) { if (GameMenus.Instance) GameMenus.Instance.PlayHover(); }
        public void OnSelect(BaseEventData e) { if (GameMenus.Instance) GameMenus.Instance.PlayHover(); }
    }
}
