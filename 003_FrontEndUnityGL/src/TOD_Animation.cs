/*
 * Each frame, moves a 3D cloud texture coordinate by the wind and a constant upward drift, and
 * wraps each axis into [0, 1). The y value also turns the sky's billboard transform around the
 * vertical axis.
 */
using UnityEngine;
using System;

public class TOD_Animation : MonoBehaviour
{
    [Tooltip("Speed of the wind that is acting on the clouds.")]
    public float WindSpeed = 1f;

    [Tooltip("Wind direction in degrees.")]
    public float WindDegrees = 0f;

    /// <summary>
    /// UV coordinates for the cloud texture array.
    /// </summary>
    public Vector3 CloudUV { get; set; }

    /// <summary>
    /// Offset to apply when doing cloud ray tracing.
    /// </summary>
    public Vector3 OffsetUV
    {
        get
        {
            // 0.0001 maps world units to UV units, so x = 1000 gives 0.1. Rotating by the negative
            // yaw removes the object's own Y rotation.
            Vector3 offsetUV = transform.position * 0.0001f;
            Quaternion quat = Quaternion.Euler(0f, -transform.rotation.eulerAngles.y, 0f);
            offsetUV = quat * offsetUV;
            return offsetUV;
        }
    }


    private TOD_Sky sky;
    

    protected void Start()
    {
        // TOD_Sky must sit on the same GameObject, because Update reads sky.Components every
        // frame.
        sky = GetComponent<TOD_Sky>();
        CloudUV = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }

    protected void Update()
    {
        // 0 degrees gives an x factor of 0 and a z factor of 1, so that wind moves only z.
        float windDegrees = Mathf.Sin(Mathf.Deg2Rad * WindDegrees);
        float windDegreesY = Mathf.Cos(Mathf.Deg2Rad * WindDegrees);
        // Scaling by 0.001 keeps motion slow: WindSpeed 1 at 60 fps moves about 0.0000167 per
        // frame.
        float deltaTime = Time.deltaTime * 0.001f;
        float wind = WindSpeed * deltaTime;

        Vector3 cloudUV = CloudUV;

        // Apply upward drift
        float driftAngle = 0.1f;
        cloudUV.y += deltaTime * driftAngle;

        // Apply wind direction
        cloudUV.x -= wind * windDegrees;
        cloudUV.z -= wind * windDegreesY;

        // Wrap it
        cloudUV.x = cloudUV.x - Mathf.Floor(cloudUV.x);
        cloudUV.y = cloudUV.y - Mathf.Floor(cloudUV.y);
        cloudUV.z = cloudUV.z - Mathf.Floor(cloudUV.z);

        CloudUV = cloudUV;

        // y in [0, 1) maps to a yaw of 0 to 360 degrees.
        sky.Components.BillboardTransform.localRotation = Quaternion.Euler(0f, cloudUV.y * 360f, 0f);
    }
}
