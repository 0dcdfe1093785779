/*
 * Declares an empty serializable UI element type deriving from VGUIElement.
 */
using UnityEngine;

[System.Serializable]
public class UrgentNewsDialog : VGUIElement
{
}
