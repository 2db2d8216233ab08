/*
 * Handles jumping for both characters of the pair on the fixed step. Input callbacks only raise a
 * press flag. JumpFixedUpdate turns that flag into a jump-buffer window, pairs it with a
 * per-character coyote window, and starts a Jump coroutine when both are open. Releasing the
 * button while still rising starts ShortJump, which halves the lead's upward speed at once and the
 * follower's 0.1 s later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerJump : MonoBehaviour //Cette classe-ci contient tout ce qui est lié de près ou de loin au saut.
{
    private PlayerVars pVars;


    private float jumpForce = 20f;
    private float coyoteTime = 0.15f;
    private float jumpBufferTime = 0.15f;

    public bool canJump = true;

    public float coyoteTimeCounterLead = 0;
    public float jumpBufferCounterLead = 0;
    public bool pressedJumpLead = false;
    public float coyoteTimeCounterFollow = 0;
    public float jumpBufferCounterFollow = 0;
    private bool pressedJumpFollow = false;
    public bool isJumping = false;

    private bool groundFlag = true;

    private float jumpBoost = 32f; // jumpForce + 12, the launch off a bounceable enemy

    public Coroutine coroutine;
    public Coroutine coroutineshort;


    private int layer;

    private void Awake()
    {
        pVars = GetComponent<PlayerVars>();
    }

    private void FixedUpdate()
    {
            JumpFixedUpdate(0, true, ref coyoteTimeCounterLead, ref jumpBufferCounterLead, ref pressedJumpLead, pVars.collLead, pVars.animLead, pVars.rbLead);
            JumpFixedUpdate(0.1f, false, ref coyoteTimeCounterFollow, ref jumpBufferCounterFollow, ref pressedJumpLead, pVars.collFollow, pVars.animFollow, pVars.rbFollow);
    }
    /// <summary>
    /// The coyote counter is reset to 0.15 while grounded and drained by the step time while
    /// airborne, so a jump stays possible for about 0.15 s after leaving a ledge (roughly 7 steps
    /// at a 0.02 s fixed step). The buffer counter drains the same way from the last press.
    /// </summary>
    private void JumpFixedUpdate(float time, bool isLeader, ref float coyoteTimeCounter, ref float jumpBufferCounter, ref bool
        pressedJump, Collider2D coll, Animator animator, Rigidbody2D rb)
    {
        if (pVars.IsGrounded(coll))
        {
            coyoteTimeCounter = coyoteTime;
            animator.SetBool("IsJumping", false);
            groundFlag = true;
        }
        else
        {
            coyoteTimeCounter -= Time.deltaTime;
            groundFlag = false;
        }
        if (pressedJump) 
        {
            jumpBufferCounter = jumpBufferTime;
            // Only the non-leader call clears the press flag here; when isLeader is true the flag
            // is left set.
            if (!isLeader)
                pressedJump = false;
        }
        else
        {
            jumpBufferCounter -= Time.deltaTime;
        }
        if (coyoteTimeCounter > 0f && jumpBufferCounter > 0f)
        {
            // Zeroing the buffer consumes the press, so one buffered press starts at most one
            // jump.
            jumpBufferCounter = 0f;

            if (pVars.CheckWhatsBeneath(pVars.collLead).value == LayerMask.NameToLayer("BounceableEnnemy"))
            {
                // Standing on a bounceable enemy launches at jumpBoost, 32, instead of 20.
                StartCoroutine(Jump(isLeader, jumpBoost));
            }
            else
            {
                StartCoroutine(Jump(isLeader, jumpForce));
            }
        }
        else
        {
            // With no jump due, standing on the bounceable layer still sets the lead's upward
            // speed to 32 on each call that detects it.
            if (pVars.CheckWhatsBeneath(pVars.collLead).value == LayerMask.NameToLayer("BounceableEnnemy"))
            {
                JJump(pVars.rbLead, jumpBoost);
            }
        }
    }
    public void JumpAction(InputAction.CallbackContext context)
    {
        if (context.action.name == "Jump")
        {
            JumpLeadOrFollow(context, ref pressedJumpLead, pVars.rbLead);
        }
    }
    public void JumpLeadOrFollow(InputAction.CallbackContext context, ref bool pressedJump, Rigidbody2D rb)
    {
        if (context.performed)
        {
            pressedJump = true;
        }
        if(context.canceled)
        {
            // Cutting the jump only while rising and not swinging turns a brief press into a lower
            // hop.
            if (rb.velocity.y > 0 && !pVars.isSwinging)
            {
                StartCoroutine(ShortJump(true));
            }
        }
    }
    public IEnumerator Jump(bool isLeader, float jumpVelocity)
    {      
        if (isLeader)
        {
            yield return new WaitForSeconds(0f);
            if (!pVars.isSwinging)
            {
                pVars.animLead.SetBool("IsJumping", true);
                JJump(pVars.rbLead, jumpVelocity); //Le leader saute
            }   
        }
        else
        {
            // The follower jumps 0.1 s after the lead, only if it is still grounded then, and
            // always with jumpForce.
            yield return new WaitForSeconds(0.1f);
            if (!pVars.isSwinging && pVars.IsGrounded(pVars.collFollow))
            {
                pVars.animFollow.SetBool("IsJumping", true);
                JJump(pVars.rbFollow, jumpForce);            
            }
        }
    }
    public IEnumerator ShortJump(bool isLeader)
    {
        if (!pVars.isSwinging && pVars.rbLead.velocity.y > 0)
        {
            // Halving keeps the arc smooth, so rising at 20 becomes 10. Clearing the coyote
            // counter stops the rest of the coyote window from giving a second jump.
            JJump(pVars.rbLead, pVars.rbLead.velocity.y / 2);
            coyoteTimeCounterLead = 0;
        }
        yield return new WaitForSeconds(0.1f);

        if (!pVars.isSwinging && pVars.rbFollow.velocity.y > 0)
        {
            JJump(pVars.rbFollow, pVars.rbFollow.velocity.y / 2);
            coyoteTimeCounterFollow = 0;
        }
    }
    /// <summary>
    /// Sets vertical speed directly and keeps horizontal speed, so the jump height does not depend
    /// on the current fall speed or on mass.
    /// </summary>
    public void JJump(Rigidbody2D rb, float yVelocity)
    {
        rb.velocity = new Vector2(rb.velocity.x, yVelocity);
    }
}
