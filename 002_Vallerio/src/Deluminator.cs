/*
 * Shows the MeshRenderer of an object while it is inside this trigger and hides it again on exit.
 * This applies only to objects whose layer passes LayerEx.IsValid against mask. Objects with no
 * MeshRenderer on the entering GameObject itself are ignored.
 */
using UnityEngine;

public class Deluminator : MonoBehaviour
{
    [SerializeField] private LayerMask mask;
    private void OnTriggerEnter(Collider other)
    {
        if(LayerEx.IsValid(mask, other.gameObject.layer))
            if (other.gameObject.TryGetComponent(out MeshRenderer renderer))
            {
                renderer.enabled = true;
            }
    }

    private void OnTriggerExit(Collider other)
    {
        if(LayerEx.IsValid(mask, other.gameObject.layer))
            if (other.gameObject.TryGetComponent(out MeshRenderer renderer))
            {
                renderer.enabled = false;
            }
    }
}
