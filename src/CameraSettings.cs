using UnityEngine;

public struct CameraSettings
{
    public float moveSpeed;
    public float rotationSpeed;
    /// <summary>
    /// camera will be closer to ground when approching to center, this variable shows wright of this process
    /// </summary>
    public float zScrollSpeed;
    public float zScrollStep;

    public float targetY;

    /// <summary>
    /// Structs have no custom defaults here, so Init must be called or every speed is 0.
    /// </summary>
    public void Init()
    {
        moveSpeed = 50f;
        rotationSpeed = 120f;
        targetY = 4f;

        // Each scroll step moves 3.5 units at 40 units per second.
        zScrollStep = 3.5f;
        zScrollSpeed = 40f;
    }
}
