/*
 * Ends a throw when the thrown character hits something. Only the current follower reacts, and
 * only while isThrown is set. Swinging is re-armed if that body can grab an edge or is grounded,
 * then both bodies are reset through PlayerVars, with only the lead call passing true.
 */
using UnityEngine;

public class CheckCollision : MonoBehaviour
{
    public PlayerVars pVars;

    private void Awake()
    {
        pVars = GetComponentInParent<PlayerVars>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(pVars.playerThrowing.isThrown && pVars.tfFollow == gameObject.transform)
        {
            if (pVars.playerThrowing.CanGrabEdge(pVars.collFollow) || pVars.IsGrounded(pVars.collFollow))
            {
                pVars.playerThrowing.isSwingAvailable = true;
            }
            pVars.BackToNormal(ref pVars.collFollow, ref pVars.rbFollow, ref pVars.jointLead, ref pVars.jointFollow, false);
            pVars.BackToNormal(ref pVars.collLead, ref pVars.rbLead, ref pVars.jointLead, ref pVars.jointFollow, true);
        }
    }
}
