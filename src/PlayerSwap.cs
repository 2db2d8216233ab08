/*
 * Swaps which character leads. On a press outside any swing or pull, it exchanges the lead and
 * follower transforms and refetches each side's components. It then draws the new lead above and
 * reattaches the camera, throw marker and trajectory to it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerSwap : MonoBehaviour
{
    private PlayerVars pVars;

    [SerializeField] Transform mainCamera;
    [SerializeField] Transform throwingPos;
    [SerializeField] Transform trajectory;

    void Start()
    {
        pVars = GetComponent<PlayerVars>();
        SetGameobjects();
    }

    public void SwapAction(InputAction.CallbackContext context)
    {
        if(context.performed && !pVars.isSwinging && !pVars.isPulling)
        {
            SwapLead(pVars.tfLead, pVars.tfFollow);
        }
    }

    public void SwapLead(Transform tfLead, Transform tfFollow)
    {
        pVars.tfLead = tfFollow;
        pVars.tfFollow = tfLead;

        pVars.FindComponentsForDuo(pVars.tfLead, ref pVars.tfLead, ref pVars.rbLead, ref pVars.collLead, ref pVars.srLead, ref pVars.animLead, ref pVars.jointLead);
        pVars.FindComponentsForDuo(pVars.tfFollow, ref pVars.tfFollow, ref pVars.rbFollow, ref pVars.collFollow, ref pVars.srFollow, ref pVars.animFollow, ref pVars.jointFollow);
        // Sorting order 2 over 1 draws the lead on top.
        pVars.srLead.sortingOrder = 2;
        pVars.srFollow.sortingOrder = 1;

        SetGameobjects();
    }


    /// <summary>
    /// Reparenting makes throwingPos and trajectory move with the lead, and the fixed local offsets
    /// place them relative to its pivot.
    /// </summary>
    private void SetGameobjects()
    {
        mainCamera.GetComponent<CameraFollow>().following = pVars.tfLead;
        throwingPos.SetParent(pVars.tfLead);
        throwingPos.localPosition = new Vector3(-0.03125f, -0.21875f, 0);
        trajectory.SetParent(pVars.tfLead);
        trajectory.localPosition = new Vector3(0, 0, 0);
    }
}
