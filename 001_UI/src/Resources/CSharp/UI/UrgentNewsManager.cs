/*
 * Declares an empty serializable MonoBehaviour with no members of its own.
 */
using UnityEngine;

[System.Serializable]
public class UrgentNewsManager : MonoBehaviour
{
}
