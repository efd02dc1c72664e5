/*
 * Relays this object's trigger enter and exit to observers of isTriggerEnter, as (true, collider)
 * and (false, collider) respectively.
 */
using UnityEngine;

public class SelectedObjectBehaviour : MonoBehaviour
{
    internal VallerioUtils.Event<bool, Collider> isTriggerEnter = new VallerioUtils.Event<bool, Collider>();

    private void OnTriggerEnter(Collider other)
    {
        if (isTriggerEnter == null) return;

        isTriggerEnter.Post(true, other);
    }

    private void OnTriggerExit(Collider other)
    {
        if (isTriggerEnter == null) return;

        isTriggerEnter.Post(false, other);
    }

}
