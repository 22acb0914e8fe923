/*
 * Hovers an object around a SeedFloatingArea. Begin records the area, a random phase offset and
 * the starting rotation, and freezes any Rigidbody. After that, each Update moves the object on a
 * circle with a bobbing height and a spin about world Y. OnDisable puts the Rigidbody flags back.
 */
using UnityEngine;

public class FloatingSeed : MonoBehaviour
{
    private SeedFloatingArea area;
    private float offset;
    private Quaternion initialRotation;
    private Rigidbody body;
    private bool wasKinematic;
    private bool hadGravity;

    public void Begin(SeedFloatingArea floatingArea)
    {
        area = floatingArea;
        // A random phase makes seeds in one area start at different points on the circle and in
        // the spin.
        offset = Random.Range(0f, 100f);
        initialRotation = transform.rotation;

        body = GetComponent<Rigidbody>();
        if (body != null)
        {
            wasKinematic = body.isKinematic;
            hadGravity = body.useGravity;
            // The body is made kinematic and gravity-free so physics does not fight the position
            // set every frame; OnDisable restores the old flags.
            body.isKinematic = true;
            body.useGravity = false;
        }

        enabled = true;
        Move();
    }

    private void Update()
    {
        if (area != null)
        {
            Move();
        }
    }

    private void Move()
    {
        float time = Time.time * Mathf.Max(0f, area.movementSpeed) + offset;
        float radius = Mathf.Max(0f, area.radius);

        float minimum = Mathf.Min(area.minHeight, area.maxHeight);
        float maximum = Mathf.Max(area.minHeight, area.maxHeight);
        // The vertical motion runs at 0.73 of the orbit rate. When the sine is 0, the seed sits at
        // the midpoint of the height range.
        float height = Mathf.Lerp(minimum, maximum, (Mathf.Sin(time * 0.73f) + 1f) * 0.5f);

        Vector3 localPosition = new Vector3(
            Mathf.Cos(time) * radius * 0.7f,
            height,
            Mathf.Sin(time) * radius * 0.7f);

        transform.position = area.transform.position + localPosition;
        transform.rotation = Quaternion.Euler(0f, Time.time * area.rotationSpeed + offset, 0f) * initialRotation;
    }

    private void OnDisable()
    {
        if (body != null)
        {
            body.isKinematic = wasKinematic;
            body.useGravity = hadGravity;
        }
    }
}
