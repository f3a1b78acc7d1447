using UnityEngine;

public class TOD_Billboard : MonoBehaviour
{
    /// <summary>
    /// Altitude offset to origin in degrees.
    /// </summary>
    public float Altitude;

    /// <summary>
    /// Azimuth offset to origin in degrees.
    /// </summary>
    public float Azimuth;

    /// <summary>
    /// Distance to origin.
    /// </summary>
    public float Distance = 1f;

    /// <summary>
    /// Linear scale of object.
    /// </summary>
    public float Size = 1f;


    /// <summary>
    /// Searches this object first, then each parent in turn. Returns the first match found, or null
    /// when no object up the chain has one.
    /// </summary>
    private T GetComponentInParents<T>() where T : Component
    {
        Transform t = transform;

        T component = t.GetComponent<T>();
        while (component == null && t.parent != null)
        {
            t = t.parent;
            component = t.GetComponent<T>();
        }

        return component;
    }
}
