using UnityEngine;

public class LimitFPS : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Caps the frame rate at 60 frames per second from start.
        Application.targetFrameRate = 60;
    }
}
