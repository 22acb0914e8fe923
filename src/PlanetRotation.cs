/*
 * Spins the object about its own up axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class PlanetRotation : MonoBehaviour
{
    public float rotationSpeed = 10.0f;

    void Update()
    {
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime, Space.Self);
    }
}
