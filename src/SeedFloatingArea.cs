using UnityEngine;

/// <summary>
/// Put on the delivery point: bought packs circle around it. Heights are measured from this
/// object's position.
/// </summary>
public class SeedFloatingArea : MonoBehaviour
{
    [Tooltip("Скорость движения пачки по кругу")]
    public float movementSpeed = 0.5f;

    [Tooltip("Радиус области, по которой летают пачки")]
    public float radius = 1f;

    [Tooltip("Наименьшая высота над точкой доставки")]
    public float minHeight = 0.5f;

    [Tooltip("Наибольшая высота над точкой доставки")]
    public float maxHeight = 1.2f;

    [Tooltip("Скорость вращения пачки в градусах в секунду")]
    public float rotationSpeed = 30f;
}
