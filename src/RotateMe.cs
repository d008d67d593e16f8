using UnityEngine;

public class RotateMe : MonoBehaviour
{
    public float RotationSpeed = -1.5f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Turns by a fixed angle each frame, so the speed depends on frame rate. The sign sets the
        // direction.
        transform.Rotate(new Vector3(0, 0, RotationSpeed));
    }
}
