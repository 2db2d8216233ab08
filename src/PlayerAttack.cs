using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerAttack : MonoBehaviour
{
    public PlayerVars pVars;

    /// <summary>
    /// PlayerVars must sit on this same GameObject, not on a parent.
    /// </summary>
    private void Awake()
    {
        pVars = GetComponent<PlayerVars>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void FixedUpdate()
    {
        
    }
}
