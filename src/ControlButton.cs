/*
 * Tracks whether a UI button is held: pressing sets isPressed, and releasing or dragging the
 * pointer off the button clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
	public bool isPressed;
	
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		isPressed = true;
	}
	
	void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
		isPressed = false;
	}
	void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
		isPressed = false;
	}
}
