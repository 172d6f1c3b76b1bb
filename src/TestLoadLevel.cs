/*
 * Holds a command string that can be edited in the Inspector.
 */
using VeldeFen.Debug;
using UnityEngine;

public class TestLoadLevel : MonoBehaviour
{
    public string commandString = "";
}
