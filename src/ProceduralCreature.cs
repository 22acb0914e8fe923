/*
 * Builds a dark humanoid figure from Unity primitives under one new root object at runtime. It
 * uses a lit material for the body and unlit materials for the eyes and mouth. Shaders are looked
 * up for URP first, then the built-in pipeline; if either is missing, the bare root is returned.
 * Part colliders are removed, and the three materials are handed to CreatureMaterialCleanup on the
 * root so they are destroyed with it.
 */
using UnityEngine;

public static class ProceduralCreature
{
    public static GameObject Create(string name)
    {
        GameObject root = new GameObject(name);

        Shader lit = Shader.Find("Universal Render Pipeline/Lit");

        if (lit == null)
        {
            lit = Shader.Find("Standard");
        }

        Shader unlit = Shader.Find("Universal Render Pipeline/Unlit");

        if (unlit == null)
        {
            unlit = Shader.Find("Unlit/Color");
        }

        // The caller still gets a named object, just with no visible parts.
        if (lit == null || unlit == null)
        {
            Debug.LogError("Не найден шейдер для существа.");
            return root;
        }

        Material body = new Material(lit)
        {
            color = new Color(0.065f, 0.07f, 0.075f)
        };

        Material eyeMaterial = new Material(unlit)
        {
            color = new Color(0.9f, 0.13f, 0.1f)
        };

        Material mouthMaterial = new Material(unlit)
        {
            color = new Color(0.7f, 0.68f, 0.63f)
        };

        // Local units with y up and feet near 0; the eyes and mouth at positive z mark the front.
        Part(root.transform, PrimitiveType.Capsule, "Тело", new Vector3(0, 1.35f, 0), new Vector3(0.48f, 0.5f, 0.26f), body);
        Part(root.transform, PrimitiveType.Sphere, "Голова", new Vector3(0, 2.02f, 0), new Vector3(0.42f, 0.54f, 0.35f), body);
        Part(root.transform, PrimitiveType.Capsule, "Левая рука", new Vector3(-0.34f, 1.24f, 0), new Vector3(0.11f, 0.43f, 0.11f), body);
        Part(root.transform, PrimitiveType.Capsule, "Правая рука", new Vector3(0.34f, 1.24f, 0), new Vector3(0.11f, 0.43f, 0.11f), body);
        Part(root.transform, PrimitiveType.Capsule, "Левая нога", new Vector3(-0.14f, 0.48f, 0), new Vector3(0.13f, 0.48f, 0.13f), body);
        Part(root.transform, PrimitiveType.Capsule, "Правая нога", new Vector3(0.14f, 0.48f, 0), new Vector3(0.13f, 0.48f, 0.13f), body);

        Part(root.transform, PrimitiveType.Sphere, "Левый глаз", new Vector3(-0.095f, 2.07f, 0.166f), new Vector3(0.075f, 0.04f, 0.035f), eyeMaterial);
        Part(root.transform, PrimitiveType.Sphere, "Правый глаз", new Vector3(0.095f, 2.07f, 0.166f), new Vector3(0.075f, 0.04f, 0.035f), eyeMaterial);
        Part(root.transform, PrimitiveType.Cube, "Рот", new Vector3(0, 1.91f, 0.175f), new Vector3(0.16f, 0.025f, 0.018f), mouthMaterial);

        CreatureMaterialCleanup cleanup = root.AddComponent<CreatureMaterialCleanup>();
        cleanup.materials = new[] { body, eyeMaterial, mouthMaterial };

        return root;
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the given local position and scale as set.
    /// </summary>
    private static void Part(
        Transform root,
        PrimitiveType type,
        string name,
        Vector3 position,
        Vector3 scale,
        Material material)
    {
        GameObject part = GameObject.CreatePrimitive(type);
        part.name = name;
        part.transform.SetParent(root, false);
        part.transform.localPosition = position;
        part.transform.localScale = scale;

        Renderer renderer = part.GetComponent<Renderer>();
        // sharedMaterial makes all parts use the one material passed in rather than per-renderer
        // copies.
        renderer.sharedMaterial = material;

        Collider collider = part.GetComponent<Collider>();

        if (collider != null)
        {
            // Object.Destroy is deferred to the end of the frame, so the figure has no colliders
            // from the following frame on.
            Object.Destroy(collider);
        }
    }
}

// Runtime instances get disposable materials; cleanup prevents scene reloads from leaking them.
public class CreatureMaterialCleanup : MonoBehaviour
{
    /// <summary>
    /// Filled by ProceduralCreature.Create with the body, eye and mouth materials.
    /// </summary>
    public Material[] materials;

    /// <summary>
    /// Destroys each non-null material when the creature's root is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (materials == null)
        {
            return;
        }

        foreach (Material material in materials)
        {
            if (material != null)
            {
                Destroy(material);
            }
        }
    }
}
