/*
 * Declares a MonoBehaviour with no members, usable only as a component on an object.
 */
using UnityEngine;

public class XboxControllerWindow : MonoBehaviour
{
}
