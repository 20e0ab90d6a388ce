/*
 * Forwards this object's trigger enter, stay and exit events to the PlayerController found on it
 * or a parent.
 */
using UnityEngine;

public class Grabber : MonoBehaviour
{
    public PlayerController _PlayerController;

    private void Awake()
    {
        // Replaces any Inspector-assigned reference; if none is found, each forwarded call throws.
        _PlayerController = GetComponentInParent<PlayerController>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        _PlayerController.OnChildTriggerEnter(collider);
    }
    private void OnTriggerExit(Collider collider)
    {
        _PlayerController.OnChildTriggerExit(collider);
    }
    private void OnTriggerStay(Collider collider)
    {
        _PlayerController.OnChildTriggerStay(collider);
    }
}
