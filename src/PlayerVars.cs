/*
 * Keeps shared state and component references for a two-character player, a lead and a follow, so
 * the other player scripts on this GameObject can reach each other and both bodies through one
 * place. Awake finds the sibling scripts and fills each character's body, collider, sprite,
 * animator and joint from tfLead and tfFollow, which must already be assigned before Awake runs.
 * Ground checks box-cast a collider a short way down against the Platform and BounceableEnnemy
 * layers. BackToNormal returns a character to a dynamic, solid body and clears the throw, swing
 * and pull flags.
 */
using UnityEngine;

public class PlayerVars : MonoBehaviour
{
    public PlayerSwap playerSwap;
    public PlayerRope playerRope;
    public PlayerThrowing playerThrowing;
    public PlayerMovement playerMovement;
    public PlayerJump playerJump;
    public PlayerPull playerPull;

    public LayerMask platformLayerMask;

    public bool isSwinging;
    public bool isPulling;

    public bool isReachingPos;

    public Transform tfLead;
    public Transform tfFollow;

    public Rigidbody2D rbLead;
    public Rigidbody2D rbFollow;

    public Collider2D collLead;
    public Collider2D collFollow;

    public SpriteRenderer srLead;
    public SpriteRenderer srFollow;

    public Animator animLead;
    public Animator animFollow;

    public DistanceJoint2D jointLead;
    public DistanceJoint2D jointFollow;

    public bool isBouncing;

    /// <summary>
    /// LEFT and RIGHT hold -1 and 1, so casting a Facing to int gives a horizontal sign.
    /// </summary>
    public enum Facing
    {
        LEFT = -1,
        RIGHT = 1
    }

    public Facing facingLead;
    public Facing facingFollow;

    void Awake()
    {
        playerSwap = GetComponent<PlayerSwap>();
        playerRope = GetComponent<PlayerRope>();
        playerThrowing = GetComponent<PlayerThrowing>();
        playerMovement = GetComponent<PlayerMovement>();
        playerJump = GetComponent<PlayerJump>();
        playerPull = GetComponent<PlayerPull>();
        // Each transform is both the source and a ref target, so the rest of its components come
        // from the object set in the Inspector.
        FindComponentsForDuo(tfLead, ref tfLead, ref rbLead, ref collLead, ref srLead, ref animLead, ref jointLead);
        FindComponentsForDuo(tfFollow, ref tfFollow, ref rbFollow, ref collFollow, ref srFollow, ref animFollow, ref jointFollow);
        platformLayerMask = LayerMask.GetMask("Platform", "BounceableEnnemy"); // combined platformLayerMask for geo

        facingLead = Facing.RIGHT;
        facingFollow = Facing.RIGHT;
    }

    public bool IsGrounded(Collider2D coll)
    {
        float extraHeightTest = .05f;
        // The cast box is the collider's full bounds, moved 0.05 units down; a hit converts to
        // true.
        return Physics2D.BoxCast(coll.bounds.center, coll.bounds.size, 0f, Vector2.down, extraHeightTest, platformLayerMask);
    }

    public LayerMask CheckWhatsBeneath(Collider2D coll)
    {
        float extraHeightTest = .05f;

        if (IsGrounded(coll))
        {
            // Repeats the same cast to reach the hit collider and returns its GameObject's layer.
            return Physics2D.BoxCast(coll.bounds.center, coll.bounds.size, 0f, Vector2.down, extraHeightTest, platformLayerMask).collider
            .gameObject.layer;
        }
        return LayerMask.GetMask("Default"); // means that no collider was found, player free in the air somewhere in the level.
    }

    public void LockPosition(ref Rigidbody2D rb)
    {
        rb.velocity = Vector2.zero;
        // Velocity is cleared first, then the body is made Static so physics no longer moves it.
        rb.bodyType = RigidbodyType2D.Static;
    }

    public void BackToNormal(ref Collider2D coll, ref Rigidbody2D rb, ref DistanceJoint2D jointLead, ref DistanceJoint2D jointFollow, bool hasSwung)
    {
        coll.isTrigger = false;
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.velocity = Vector2.zero;
        rb.gravityScale = 5f;
        playerThrowing.isThrown = false;
        // After a swing, the lead and follow roles are exchanged through PlayerSwap before the
        // joints are turned off.
        if (hasSwung) playerSwap.SwapLead(tfLead, tfFollow);
        playerRope.JointDisable(jointLead, jointFollow);
        isSwinging = false;
        isPulling = false;
    }

    public void FindComponentsForDuo(Transform tfCharacter, ref Transform tf, ref Rigidbody2D rb, ref Collider2D coll, ref SpriteRenderer sr, ref Animator anim, ref DistanceJoint2D joint)
    {
        tf = tfCharacter;
        rb = tfCharacter.GetComponent<Rigidbody2D>();
        coll = tfCharacter.GetComponent<Collider2D>();
        sr = tfCharacter.GetComponent<SpriteRenderer>();
        anim = tfCharacter.GetComponent<Animator>();
        joint = tfCharacter.GetComponent<DistanceJoint2D>();
        // Both joints start disabled.
        joint.enabled = false;
    }
}
