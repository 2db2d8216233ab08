/*
 * Moves the lead from stick input and makes the follower trail it on every fixed step. Move stores
 * the horizontal input and picks an acceleration factor. FixedUpdate eases the lead's horizontal
 * speed toward input × moveSpeed, then steers the follower. Outside swings and pulls it does this
 * with Follow. While isReachingPos is set, it instead carries the follower's transform to a target
 * and clears the flag on arrival, which is what lets PlayerPull and PlayerThrowing continue.
 * Sprite flips and the animators' Speed value follow the resulting velocities.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMovement : MonoBehaviour
{
    public PlayerVars pVars;

    public enum Speed
    {
        SLOW = 3,
        FAST = 8,
    }

    public float moveSpeed = 8f;
    public float minCoeffAccel = 7.5f;
    public float maxCoeffAccel = 5f;
    public float stopTime = 0.25f;
    public float horizontal = 0;
    public float coeffAccel;

    void Awake()
    {
        pVars = GetComponent<PlayerVars>();
    }
    void Start()
    {
        Physics2D.IgnoreCollision(pVars.collLead, pVars.collFollow);
    }
    void FixedUpdate()
    {
        if (!pVars.isSwinging && !pVars.isPulling)
        {
            // Lerp uses coeffAccel × step. With coeffAccel 5 and a 0.02 s step, each step covers
            // 10% of the gap, so speed goes 0 → 0.8 toward 8.
            pVars.rbLead.velocity = new Vector2(Mathf.Lerp(pVars.rbLead.velocity.x, 
                horizontal * moveSpeed, coeffAccel * Time.deltaTime), pVars.rbLead.velocity.y);
        }

        if (!pVars.isSwinging && !pVars.isPulling)
        {
            // A grounded follower over a ledge stays put while the lead is nearly stopped, instead
            // of walking off.
            if (AtCliffEdge(pVars.collFollow) && Mathf.Abs(pVars.rbLead.velocity.x) < 0.01f)
            {
                pVars.rbFollow.velocity = new Vector2(0, pVars.rbFollow.velocity.y);
            }
            else
            {
                Follow();
            }
        }
        else if (pVars.isReachingPos)
        {
            Vector3 loc = Vector3.zero;
            if (pVars.isSwinging)
            {
                loc = pVars.playerThrowing.throwingPos.position;
            }
            else if (pVars.isPulling)
            {
                loc = pVars.tfLead.position;
            }
            // MoveTowards lands exactly on the goal once it is within one step (30 × step), so
            // this equality eventually holds and ends the move.
            if (pVars.tfFollow.position != loc)
            {
                GoToPosition(pVars.tfFollow, loc, 30f);
            }
            else
            {
                pVars.isReachingPos = false;
            }
        }



        if (!pVars.isSwinging)
        {
            Flip(pVars.rbLead.velocity.x, ref pVars.srLead, ref pVars.facingLead);
            Flip(pVars.rbFollow.velocity.x, ref pVars.srFollow, ref pVars.facingFollow);
        }

        pVars.animLead.SetFloat("Speed", Mathf.Abs(pVars.rbLead.velocity.x));
        pVars.animFollow.SetFloat("Speed", Mathf.Abs(pVars.rbFollow.velocity.x));
    }

    public void Move(InputAction.CallbackContext context)
    {
        // Nonzero inputs between -0.5 and 0.5 are ignored and keep the previous value. An exact 0
        // always passes, so a release clears the input.
        if(context.ReadValue<Vector2>().x < -0.5f || context.ReadValue<Vector2>().x > 0.5f
            || context.ReadValue<Vector2>().x == 0)
        {
            horizontal = context.ReadValue<Vector2>().x;
        }
        if(context.started)
        {
            // The press uses 5 and the release uses 7.5, so slowing down converges faster than
            // speeding up.
            coeffAccel = maxCoeffAccel;
        }
        if (context.canceled)
        {
            coeffAccel = minCoeffAccel;
            StartCoroutine(StopMoving(pVars.rbLead));
        }

    }
    public void Flip(float velocity, ref SpriteRenderer sr, ref PlayerVars.Facing facing)
    {
        // Speeds within ±0.1 keep the last facing, so a nearly idle body does not flicker.
        if(velocity > 0.1f)
        {
            sr.flipX = false;
            facing = PlayerVars.Facing.RIGHT;
        }
        else if(velocity < -0.1f)
        {
            sr.flipX = true;
            facing = PlayerVars.Facing.LEFT;
        }     
    }
    private IEnumerator StopMoving(Rigidbody2D rb)
    {
        yield return new WaitForSeconds(stopTime);
        // Speed is only zeroed if no new input arrived during the 0.25 s wait and no swing has
        // started.
        if (Mathf.Approximately(horizontal, 0f) && !pVars.isSwinging)
        {
            rb.velocity = new Vector2(0, rb.velocity.y);
        }
    }

    public void Follow()
    {
        // The target speed toward the lead is 11 beyond 2 units, 8 between 0.25 and 2 units, and 0
        // under 0.25. At exactly 0.25 no branch runs and the speed is left unchanged.
        if (Mathf.Abs(pVars.tfFollow.position.x - pVars.tfLead.position.x) > 2f)
        {
            pVars.rbFollow.velocity = new Vector2(Mathf.Lerp(pVars.rbFollow.velocity.x, Mathf.Sign(pVars.tfLead.position.x-pVars.tfFollow.position.x) * (moveSpeed + 3f), maxCoeffAccel * Time.deltaTime), pVars.rbFollow.velocity.y);
        }
        else if (Mathf.Abs(pVars.tfFollow.position.x - pVars.tfLead.position.x) > 0.25f)
        {
            pVars.rbFollow.velocity = new Vector2(Mathf.Lerp(pVars.rbFollow.velocity.x, Mathf.Sign(pVars.tfLead.position.x-pVars.tfFollow.position.x) * moveSpeed, maxCoeffAccel * Time.deltaTime), pVars.rbFollow.velocity.y);
        }
        else if (Mathf.Abs(pVars.tfFollow.position.x - pVars.tfLead.position.x) < 0.25f)
        {
            pVars.rbFollow.velocity = new Vector2(0, pVars.rbFollow.velocity.y);
        }
    }

    public void GoToPosition(Transform tf, Vector3 goal, float speed)
    {
        tf.position = Vector3.MoveTowards(tf.position, goal, speed * Time.deltaTime);
    }

    private bool AtCliffEdge(Collider2D coll)
    {
        // The line ends a quarter of the half-height below the collider's bottom (extents.y 0.5 →
        // 0.625 below the centre). Being grounded with nothing under the centre means standing on
        // an edge.
        RaycastHit2D hit = Physics2D.Linecast(coll.bounds.center, new Vector3(coll.bounds.center.x, coll.bounds.center.y - 5*coll.bounds.extents.y/4), pVars.platformLayerMask);
        return pVars.IsGrounded(coll) && !hit;
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
    }
}
