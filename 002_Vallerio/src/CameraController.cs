/*
 * Each frame, Update turns the held movement key into a single direction, and MoveCamera shifts
 * this object's position by a fixed step along it.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private float multipliedValue = 0;
    [SerializeField] private const float MOVE_SPEED = 0.1f;
    private void Update()
    {
        var dir = ConvertKeyToDir();
        MoveCamera(dir);
    }

    private Vector3 ConvertKeyToDir()
    {
        // Every check overwrites dir instead of adding to it, so only one key counts. With W and D
        // held, dir ends as transform.right, and Q wins over all the others. With no key held,
        // zero is returned and the object stays put. E and Q use world up, not the object's own
        // up.
        Vector3 dir = Vector3.zero;
        //전
        if (Input.GetKey(KeyCode.W))
        {
            dir = transform.forward;
        }

        //후
        if (Input.GetKey(KeyCode.S))
        {
            dir = -transform.forward;
        }

        //우
        if (Input.GetKey(KeyCode.D))
        {
            dir = transform.right;
        }

        //좌
        if (Input.GetKey(KeyCode.A))
        {
            dir = -transform.right;
        }

        //상
        if (Input.GetKey(KeyCode.E))
        {
            dir = Vector3.up;
        }

        //하
        if (Input.GetKey(KeyCode.Q))
        {
            dir = -Vector3.up;
        }

        return dir;
    }

    private void MoveCamera(Vector3 dir)
    {
        // The step is MOVE_SPEED along a unit-length direction per frame, so speed depends on frame rate.
        transform.position += dir * MOVE_SPEED;
    }
}
