/*
 * Stores the starting world position in Awake for subclasses' ResetState to restore.
 */
using UnityEngine;

public abstract class ResetableGameObject : MonoBehaviour
{
    protected Vector3 intialScenePosition;

    void Awake(){
        intialScenePosition = transform.position;
    }

    public abstract void ResetState();
}
