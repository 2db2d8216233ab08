/*
 * Runs the swing-and-throw. A buffered press checks for open space around the lead, locks the lead
 * and brings the follower to a free point. It then ties the follower with the swing joint and
 * shoves it sideways. The throw ends after a full turn (AbortThrow), on the follower's collision
 * (CheckCollision), or on PressToNormal. isSwingAvailable allows one throw until the lead lands
 * again, and isThrown tells AbortThrow and CheckCollision that a throw is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerThrowing : MonoBehaviour
{
    public PlayerVars pVars;

    [SerializeField] public Transform throwingPos;

    public bool pressedSwing;
    [System.NonSerialized] public bool isThrown = false;
    public bool isSwingAvailable= true;

    public bool isTouchingPlatformAfterSwing;
    private float swingBufferTime = 0.1f;
    private float swingBufferCounter;

    public bool isReachingLeadAfterThrow = false;
    public bool canStillSwing = true; 

    private void Awake()
    {
        // This caps the frame rate for the whole application.
        Application.targetFrameRate = 60;
        pVars = GetComponent<PlayerVars>();
    }
    public void FixedUpdate()
    {
        if (pressedSwing)
        {
            // A press opens a 0.1 s window, so a press made slightly before the other conditions
            // hold still throws.
            swingBufferCounter = swingBufferTime;
            pressedSwing = false;
        }
        else
        {
            swingBufferCounter -= Time.deltaTime;
        }

        // Through short-circuiting, CheckPosition runs only when the earlier conditions pass, and
        // it moves throwingPos as a side effect.
        if(swingBufferCounter > 0 && !pVars.isSwinging && !pVars.isPulling && CheckPosition() && isSwingAvailable)
        {
            swingBufferCounter = 0;
            isSwingAvailable = false;
            pVars.isSwinging = true;
            pVars.LockPosition(ref pVars.rbLead);
            StartCoroutine(PrepareForLaunch(pVars.tfLead));
        }

        if (pVars.IsGrounded(pVars.collLead) && !isSwingAvailable && !pVars.isSwinging)
        {
            isSwingAvailable = true;
            isTouchingPlatformAfterSwing = false;
        }
    }

    public void Throw(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            pressedSwing = true;
        }
    }

    public void LockPosition()
    {
        pVars.rbLead.velocity = Vector2.zero;
        // A static body ignores forces and gravity, so the lead stays fixed as the pivot.
        pVars.rbLead.bodyType = RigidbodyType2D.Static;
    }


    public IEnumerator PrepareForLaunch(Transform thrower) //Centrage du joueur & disable de la corde
    {
        // The joints are turned off so the follower can reach throwingPos freely. With zero
        // gravity and a trigger collider, PlayerMovement carries it there without collisions.
        pVars.playerRope.JointDisable(pVars.jointLead, pVars.jointFollow);

        pVars.rbFollow.velocity = Vector2.zero;
        pVars.rbFollow.gravityScale = 0;
        pVars.rbFollow.bodyType = RigidbodyType2D.Dynamic;
        pVars.facingFollow = pVars.facingLead;
        pVars.srFollow.flipX = pVars.srLead.flipX;
        pVars.isReachingPos = true;
        pVars.collFollow.isTrigger = true;

        yield return new WaitUntil(() => !pVars.isReachingPos);
        // The collider is made solid again before the swing so that a hit can reach
        // CheckCollision, and the lead's joint then holds the pair at a fixed distance of 4.
        pVars.collFollow.isTrigger = false;
        pVars.playerRope.JointDuringSwing(pVars.jointLead, pVars.jointFollow);
        ThrowItself();
    }

    public void ThrowItself()
    {
        isThrown = true;
        StartCoroutine(AbortThrow());
        // The force is perpendicular to the follower-to-lead line, a quarter turn
        // counterclockwise, signed by facingLead's integer value. Lead at (0,0) and follower at
        // (-4,0) give (0,4) × 500 = (0,2000) times that value, while the follower's gravity is
        // still 0.
        pVars.rbFollow.AddForce((int)pVars.facingLead  * Vector2.Perpendicular(pVars.tfLead.position - pVars.tfFollow.position) * 500);
    }

    /// <summary>
    /// Resets one body to normal play: solid, dynamic, still, with gravity 5. It clears isThrown
    /// and isSwinging, optionally swaps the lead, and sets the rope taut with a 6-unit maximum.
    /// </summary>
    public void BackToNormal(ref Collider2D coll, ref Rigidbody2D rb, ref DistanceJoint2D joint, bool hasSwung)
    {
        coll.isTrigger = false;
        rb.bodyType = RigidbodyType2D.Dynamic; //On renable le fait que iel soit affecté par la gravité
        rb.velocity = Vector2.zero;
        rb.gravityScale = 5f;
        isThrown = false;
        if (hasSwung)
        {
            pVars.playerSwap.SwapLead(pVars.tfLead, pVars.tfFollow);
        }
        pVars.playerRope.JointTaut(pVars.jointLead, pVars.jointFollow);
        pVars.isSwinging = false;
    }

    public IEnumerator AbortThrow()
    {
        float traveledAngle = 0;
        Vector3 baseVector = pVars.tfLead.position - pVars.tfFollow.position;
        while (traveledAngle < 360)
        {
            yield return new WaitForEndOfFrame();
            // Vector3.Angle is unsigned, so back-and-forth motion also adds up. For example, 12°
            // per frame reaches 360 after 30 frames.
            traveledAngle += Vector3.Angle(pVars.tfLead.position - pVars.tfFollow.position, baseVector);
            baseVector = pVars.tfLead.position - pVars.tfFollow.position;
            // If the throw was already ended elsewhere (isThrown false), the coroutine stops
            // without resetting the bodies a second time.
            if (isThrown == false)
                yield break;
        }
        
        pVars.BackToNormal(ref pVars.collFollow, ref pVars.rbFollow, ref pVars.jointLead, ref pVars.jointFollow, false);
        pVars.BackToNormal(ref pVars.collLead, ref pVars.rbLead, ref pVars.jointLead, ref pVars.jointFollow, false);
    }

    private bool CheckPosition() // Vérifie s'il est pertinent d'essayer de détecter les plateformes
    {
        // Samples points every 30° on a radius-4 circle around the lead, shifted by the collider
        // offset and mirrored by -(int)facingLead. It returns at the first point with no platform
        // in the way. throwingPos stays at that point for PrepareForLaunch.
        for (float theta = 0f; theta < 2 * Mathf.PI; theta += Mathf.PI / 6f)
        {
            throwingPos.position = pVars.tfLead.position + new Vector3(-(int)pVars.facingLead *4*Mathf.Cos(theta) + pVars.collLead.offset.x, Mathf.Sin(theta) * 4 + pVars.collLead.offset.y, 0);
                                                              
            if(!IsPlatformInTheWay())
            {      
                return true;
            }
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
    }

    /// <summary>
    /// Linecasts run from the lead collider's four corners to the corners of a box at throwingPos
    /// sized by its localScale. Four lines go corner to matching corner, and four cross to the
    /// vertically opposite corner. Any platform hit blocks the throw.
    /// </summary>
    private bool IsPlatformInTheWay() //vérifie haut bas gauche droite diagonales
    {

        Vector2 rightUpCollBoundPoint = new Vector2(pVars.collLead.bounds.center.x + pVars.collLead.bounds.extents.x, pVars.collLead.bounds.center.y + pVars.collLead.bounds.extents.y);
        Vector2 leftUpCollBoundPoint = new Vector2(pVars.collLead.bounds.center.x - pVars.collLead.bounds.extents.x, pVars.collLead.bounds.center.y + pVars.collLead.bounds.extents.y);
        Vector2 rightDownCollBoundPoint = new Vector2(pVars.collLead.bounds.center.x + pVars.collLead.bounds.extents.x, pVars.collLead.bounds.center.y - pVars.collLead.bounds.extents.y);
        Vector2 leftDownCollBoundPoint = new Vector2(pVars.collLead.bounds.center.x - pVars.collLead.bounds.extents.x, pVars.collLead.bounds.center.y - pVars.collLead.bounds.extents.y);

        Vector2 rightUpThrowingPoint = new Vector2(throwingPos.position.x + throwingPos.localScale.x / 2, throwingPos.position.y + throwingPos.localScale.y / 2);
        Vector2 leftUpThrowingPoint = new Vector2(throwingPos.position.x - throwingPos.localScale.x / 2, throwingPos.position.y + throwingPos.localScale.y / 2);
        Vector2 rightDownThrowingPoint = new Vector2(throwingPos.position.x + throwingPos.localScale.x / 2, throwingPos.position.y - throwingPos.localScale.y / 2);
        Vector2 leftDownThrowingPoint = new Vector2(throwingPos.position.x - throwingPos.localScale.x / 2, throwingPos.position.y - throwingPos.localScale.y / 2);

        RaycastHit2D hitUp = Physics2D.Linecast(rightUpCollBoundPoint, rightUpThrowingPoint, pVars.platformLayerMask);
        RaycastHit2D hitLeft = Physics2D.Linecast(leftUpCollBoundPoint, leftUpThrowingPoint, pVars.platformLayerMask);
        RaycastHit2D hitRight = Physics2D.Linecast(rightDownCollBoundPoint, rightDownThrowingPoint, pVars.platformLayerMask);
        RaycastHit2D hitDown = Physics2D.Linecast(leftDownCollBoundPoint, leftDownThrowingPoint, pVars.platformLayerMask);

        RaycastHit2D hitDiagonalUp = Physics2D.Linecast(rightUpCollBoundPoint, rightDownThrowingPoint, pVars.platformLayerMask);
        RaycastHit2D hitDiagonalDown = Physics2D.Linecast(leftUpCollBoundPoint, leftDownThrowingPoint, pVars.platformLayerMask);
        RaycastHit2D hitDiagonalLeft = Physics2D.Linecast(rightDownCollBoundPoint, rightUpThrowingPoint, pVars.platformLayerMask);
        RaycastHit2D hitDiagonalRight = Physics2D.Linecast(leftDownCollBoundPoint, leftUpThrowingPoint, pVars.platformLayerMask);



        return hitUp || hitDown || hitLeft || hitRight || hitDiagonalUp || hitDiagonalLeft || hitDiagonalDown || hitDiagonalRight;
    }

    public bool CanGrabEdge(Collider2D coll)
    {
        // Both casts have zero distance, so they only test overlap. With size (1,2), the upper box
        // is 1.05 × 0.95 centred 0.5 up, covering 0.025 to 0.975 above the centre.
        RaycastHit2D hitArea = Physics2D.BoxCast(
            new Vector3(coll.bounds.center.x, coll.bounds.center.y + coll.bounds.size.y / 4),
            new Vector3(coll.bounds.size.x + 0.05f, coll.bounds.size.y/2 - 0.05f),
            0f,
            Vector3.forward,
            0f,
            pVars.platformLayerMask);
        RaycastHit2D hitEdge = Physics2D.BoxCast(
            coll.bounds.center,
            coll.bounds.size + new Vector3(0.05f, -0.05f, 0),
            0f,
            Vector3.forward,
            0f,
            pVars.platformLayerMask);

        // An edge grab means the slightly wider full box touches a platform while the upper box
        // does not, so the platform reaches only the lower half.
        return !hitArea && hitEdge;
    }

    public void PressToNormal(InputAction.CallbackContext context)
    {
        if(context.performed)
        {
            // Resets the lead, then the follower, through PlayerVars, passing false to both.
            pVars.BackToNormal(ref pVars.collLead, ref pVars.rbLead, ref pVars.jointLead, ref pVars.jointFollow, false);
            pVars.BackToNormal(ref pVars.collFollow, ref pVars.rbFollow, ref pVars.jointLead, ref pVars.jointFollow, false);
        }
    }
}
