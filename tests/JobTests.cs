/*
 * Loads a fresh scene in each test, drives it through Scene's Press, Release and Wait as the
 * example host does, and checks the player's state afterwards. Frame timing follows the stub
 * world. With the frame rate at 60, which Start asserts, each waited frame is 1/60 s, so Wait(30)
 * covers 0.5 s and 25 fixed steps of 0.02 s.
 */
using System;
using UnityEngine;
using Xunit;

// The stand-in's world is one, so the tests run one at a time, each on a freshly loaded scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, driven as the example drives it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Runs frames until done holds, at most the given number; tells whether it came to hold.
    /// </summary>
    internal static bool RunUntil(Scene scene, Func<bool> done, int frames = 120)
    {
        // done is tested before every frame, so a condition that already holds costs no frame. The
        // final call decides the result, so it also reads true when the condition first holds on
        // the last allowed frame.
        for (int i = 0; i < frames && !done(); i++)
        {
            scene.Wait(1);
        }
        return done();
    }

    [Fact]
    public void Start()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;

        Assert.Equal("Blue", pVars.tfLead.gameObject.name);
        Assert.Same(pVars.tfFollow.GetComponent<Collider2D>(), pVars.collFollow);
        Assert.False(pVars.jointLead.enabled || pVars.jointFollow.enabled);
        Assert.Same(pVars.tfLead, scene.mainCamera.GetComponent<CameraFollow>().following);
        // Vector3's == allows a gap below 1e-5, so these float sums compare without exact
        // equality.
        Assert.True(scene.throwingPos.position == pVars.tfLead.position + new Vector3(-0.03125f, -0.21875f));
        Assert.True(scene.trajectory.position == pVars.tfLead.position);
        // The stub's default is -1, so a script woken in Load's first frame has set it.
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void Walk()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;

        scene.Press("Move", new Vector2(-1, 0));
        scene.Wait(30);
        // After 0.5 s of holding left, the lead moves left at 7 to 8 units per second, and the
        // animator's Speed lies in the matching positive range.
        Assert.InRange(pVars.rbLead.velocity.x, -8f, -7f);
        Assert.True(pVars.rbFollow.velocity.x < -5f);
        Assert.True(pVars.srLead.flipX);
        Assert.Equal(PlayerVars.Facing.LEFT, pVars.facingLead);
        Assert.InRange(pVars.animLead.GetFloat("Speed"), 7f, 8f);

        scene.Release("Move");
        scene.Wait(30);
        // Exactly zero, so the release has to stop both bodies outright rather than let them slow
        // down.
        Assert.Equal(0, pVars.rbLead.velocity.x);
        Assert.Equal(0, pVars.rbFollow.velocity.x);
        Assert.InRange(pVars.tfFollow.position.x - pVars.tfLead.position.x, 0, 0.25f);
    }

    [Fact]
    public void Jump()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;

        scene.Press("Jump", 1f);
        double leadAt = -1, followAt = -1;
        float leadSpeed = 0;
        bool animated = false;
        for (int i = 0; i < 30; i++)
        {
            scene.Wait(1);
            animated |= pVars.animLead.GetBool("IsJumping");
            if (leadAt < 0 && pVars.rbLead.velocity.y > 0)
            {
                // World.time is read after each frame, so these are frame ends. With 1/60 s
                // frames, a gap of 0.09 to 0.12 s means the follower starts rising six or seven
                // frames after the lead.
                leadAt = World.time;
                leadSpeed = pVars.rbLead.velocity.y;
            }
            if (followAt < 0 && pVars.rbFollow.velocity.y > 0)
            {
                followAt = World.time;
            }
        }
        Assert.Equal(20, leadSpeed);
        Assert.InRange(followAt - leadAt, 0.09, 0.12);
        Assert.True(animated);
    }

    [Fact]
    public void Swap()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform blue = pVars.tfLead, red = pVars.tfFollow;

        // Handlers run synchronously inside Press, so the swap is checked without running a frame.
        scene.Press("Swap", 1f);
        Assert.Same(red, pVars.tfLead);
        Assert.Same(blue.GetComponent<Rigidbody2D>(), pVars.rbFollow);
        Assert.Equal(2, pVars.srLead.sortingOrder);
        Assert.Equal(1, pVars.srFollow.sortingOrder);
        Assert.True(scene.throwingPos.position == red.position + new Vector3(-0.03125f, -0.21875f));
        Assert.True(scene.trajectory.position == red.position);
    }

    [Fact]
    public void Pull()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform blue = pVars.tfLead;
        // Under the floor: the follower is carried up through it.
        pVars.tfFollow.position = new Vector3(0, -4);

        scene.Press("Pull", 1f);
        Assert.True(pVars.isPulling);
        Assert.Equal(RigidbodyType2D.Static, pVars.rbLead.bodyType);
        // Gives the pull at most 30 frames, half a second, to end.
        Assert.True(RunUntil(scene, () => !pVars.isPulling, 30));
        Assert.True(pVars.tfFollow.position == blue.position);
        Assert.Same(blue, pVars.tfLead);
        Assert.Equal(RigidbodyType2D.Dynamic, pVars.rbLead.bodyType);
        Assert.Equal(5, pVars.rbFollow.gravityScale);
        Assert.False(pVars.collFollow.isTrigger);
    }

    [Fact]
    public void SwingAndThrow()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform red = pVars.tfFollow;

        scene.Press("Throw", 1f);
        Assert.True(RunUntil(scene, () => pVars.playerThrowing.isThrown));
        Assert.True(pVars.jointLead.enabled);
        Assert.True(RunUntil(scene, () => !pVars.isSwinging));
        Assert.Same(red, pVars.tfLead);
        Assert.True(pVars.IsGrounded(pVars.collLead));
        // An x beyond 3 means Red landed well to the right of Blue's start at 0.
        Assert.True(red.position.x > 3);
        Assert.True(pVars.playerThrowing.isSwingAvailable);
        Assert.False(pVars.jointLead.enabled);
    }

    [Fact]
    public void Reset()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform blue = pVars.tfLead;
        scene.Press("Throw", 1f);
        Assert.True(RunUntil(scene, () => pVars.playerThrowing.isThrown));

        scene.Press("Normal", 1f);
        Assert.False(pVars.isSwinging || pVars.isPulling || pVars.playerThrowing.isThrown);
        Assert.Same(blue, pVars.tfLead);
        Assert.Equal(RigidbodyType2D.Dynamic, pVars.rbLead.bodyType);
        Assert.Equal(5, pVars.rbFollow.gravityScale);
        Assert.False(pVars.jointLead.enabled);
    }

    [Fact]
    public void CameraFollow()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;

        scene.Press("Move", new Vector2(1, 0));
        scene.Wait(30);
        Assert.True(pVars.tfLead.position.x > 2);
        Assert.True(scene.mainCamera.position == new Vector3(pVars.tfLead.position.x, pVars.tfLead.position.y, -10));

        scene.Press("Swap", 1f);
        // One frame is needed because the camera moves only in LateUpdate, which World.Frame runs
        // after the fixed steps.
        scene.Wait(1);
        Assert.True(scene.mainCamera.position == new Vector3(pVars.tfLead.position.x, pVars.tfLead.position.y, -10));
    }
}
