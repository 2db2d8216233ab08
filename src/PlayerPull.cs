/*
 * Pull: on a grounded press outside any swing or pull, the lead is locked and the follower becomes
 * a weightless trigger. PlayerMovement then carries the follower to the lead through
 * isReachingPos, and both bodies are reset afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerPull : MonoBehaviour
{
    private PlayerVars pVars;
    private void Awake()
    {
        pVars = GetComponent<PlayerVars>();
    }

    public void PullAction(InputAction.CallbackContext context)
    {

        if (context.performed && pVars.IsGrounded(pVars.collLead) && !pVars.isSwinging && !pVars.isPulling)
        {
            StartCoroutine(Pulling());
        }
    }
    public IEnumerator Pulling()
    {
        pVars.isPulling = true;

        pVars.LockPosition(ref pVars.rbLead);

        pVars.rbFollow.velocity = Vector2.zero;
        pVars.rbFollow.gravityScale = 0;
        pVars.rbFollow.bodyType = RigidbodyType2D.Dynamic;
        pVars.isReachingPos = true;
        pVars.collFollow.isTrigger = true;
        // Waits for PlayerMovement to clear isReachingPos on arrival. Until then, isPulling keeps
        // normal movement, swap and throw off.
        yield return new WaitUntil(() => !pVars.isReachingPos);

        pVars.BackToNormal(ref pVars.collLead, ref pVars.rbLead, ref pVars.jointLead, ref pVars.jointFollow, false);
        pVars.BackToNormal(ref pVars.collFollow, ref pVars.rbFollow, ref pVars.jointFollow, ref pVars.jointLead, false);
    }
}
