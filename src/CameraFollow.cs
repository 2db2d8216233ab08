using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform following;

    /// <summary>
    /// Runs after the characters have moved, and keeps the camera's own depth.
    /// </summary>
    private void LateUpdate()
    {
        transform.position = new Vector3(following.position.x, following.position.y, transform.position.z);
    }
}
