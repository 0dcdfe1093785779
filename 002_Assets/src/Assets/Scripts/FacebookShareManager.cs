/*
 * A component with no members that only imports Prime31.
 */
using UnityEngine;
using Prime31;

public class FacebookShareManager : MonoBehaviour {

}
