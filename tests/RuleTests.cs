/*
 * Each test loads a scene, drives it with presses, releases and frame waits, then asserts on the
 * lead and follower bodies exposed through PlayerVars. Movement, jump, swap/pull and throw rules
 * are grouped by class. Two private helpers run one timed scenario and return a single reading, so
 * a test can compare a timing inside a window with one outside it. JobTests.RunUntil is used to
 * advance the scene until a condition holds, and its result is asserted directly.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and refusals that the jobs rest on, a test a path.
/// </summary>
public class MovementRules
{
    [Fact]
    public void WeakStickReadingIsIgnored()
    {
        Scene scene = Scene.Load();
        scene.Press("Move", new Vector2(0.5f, 0));
        scene.Wait(30);
        // A half-strength horizontal reading held for 30 frames leaves the lead's horizontal
        // velocity at exactly zero.
        Assert.Equal(0, scene.pVars.rbLead.velocity.x);
    }

    [Fact]
    public void LeadHaltsOnlyAfterStopTime()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        scene.Press("Move", new Vector2(1, 0));
        scene.Wait(30);
        scene.Release("Move");
        // Six frames after release the lead must still be moving, and twelve more frames later it
        // must be stopped, so the halt falls between 6 and 18 frames after release.
        scene.Wait(6);
        Assert.True(pVars.rbLead.velocity.x > 1);
        scene.Wait(12);
        Assert.Equal(0, pVars.rbLead.velocity.x);
    }

    [Fact]
    public void FollowerCatchesUpBeyondTwoUnitsThenStopsClose()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        pVars.tfFollow.position = new Vector3(8, 0.5f);
        scene.Wait(30);
        // A velocity below -9 means the follower, placed 8 units right, is moving left at speed
        // toward the lead.
        Assert.True(pVars.rbFollow.velocity.x < -9);
        scene.Wait(60);
        // After the catch-up, the follower must be stopped and within 0.25 units of the lead in x.
        Assert.Equal(0, pVars.rbFollow.velocity.x);
        Assert.True(Mathf.Abs(pVars.tfFollow.position.x - pVars.tfLead.position.x) < 0.25f);
    }

    [Fact]
    public void FollowerStaysAtCliffEdgeWhileLeadStandsStill()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        pVars.tfLead.position = new Vector3(11, -2.5f);
        // The lead is below and beyond the follower, which stands near the floor's end; exact
        // equality below means the follower did not move at all over 30 frames.
        pVars.tfFollow.position = new Vector3(10.2f, 0.5f);
        scene.Wait(30);
        Assert.Equal(10.2f, pVars.tfFollow.position.x);
        Assert.True(pVars.IsGrounded(pVars.collFollow));
    }
}

public class JumpRules
{
    // The lead steps off the floor's end, and jump is pressed after the given frames in the air.
    private static float RiseAfterLeavingTheFloor(int frames)
    {
        Scene scene = Scene.Load();
        scene.Wait(5);
        scene.pVars.tfLead.position = new Vector3(10.6f, 0.5f);
        scene.Wait(frames);
        scene.Press("Jump", 1f);
        scene.Wait(3);
        // A positive vertical velocity three frames after the press means the jump was taken.
        return scene.pVars.rbLead.velocity.y;
    }

    [Fact]
    public void CoyoteTimeLetsTheLeadJumpJustAfterLeavingTheFloor()
    {
        Assert.True(RiseAfterLeavingTheFloor(3) > 15);
        // Pressing 3 frames after leaving the floor still jumps, while 15 frames later the lead is
        // only falling, so the window closes between them.
        Assert.True(RiseAfterLeavingTheFloor(15) < 0);
    }

    // The lead falls from 6 units above the floor, landing after about 0.5 s, and jump is
    // pressed after the given frames.
    private static bool JumpsOnLanding(int frames)
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        pVars.tfLead.position = new Vector3(0, 6.5f);
        scene.Wait(frames);
        scene.Press("Jump", 1f);
        return JobTests.RunUntil(scene, () => pVars.rbLead.velocity.y > 0, 30);
    }

    [Fact]
    public void BufferedPressJumpsOnLandingWithin015s()
    {
        Assert.True(JumpsOnLanding(24));
        // The lead lands about 0.5 s after the drop, so a press after 24 frames is close enough to
        // landing to be buffered, while a press after 12 frames comes too early.
        Assert.False(JumpsOnLanding(12));
    }

    [Fact]
    public void FollowerJumpsOnlyIfStillGroundedAfterDelay()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        scene.Press("Jump", 1f);
        scene.Wait(1);
        // One frame after the jump press the follower is lifted into the air, so its delayed jump
        // must not fire even though the lead does jump.
        pVars.tfFollow.position = new Vector3(-1, 3);
        Assert.False(JobTests.RunUntil(scene, () => pVars.rbFollow.velocity.y > 0, 20));
        Assert.True(pVars.tfLead.position.y > 2);
    }

    [Fact]
    public void ReleaseHalvesTheRiseButNotWhileSwinging()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        scene.Press("Jump", 1f);
        JobTests.RunUntil(scene, () => pVars.rbLead.velocity.y > 0);
        float rise = pVars.rbLead.velocity.y;
        scene.Release("Jump");
        // The halving is checked with no frame waited, so it happens on the release itself.
        Assert.Equal(rise / 2, pVars.rbLead.velocity.y);

        pVars.isSwinging = true;
        scene.Release("Jump");
        // With swinging forced on, a second release leaves the velocity at half instead of halving
        // it again to a quarter.
        Assert.Equal(rise / 2, pVars.rbLead.velocity.y);
    }

    [Fact]
    public void BounceableEnnemyLaunchesTheLeadAt32()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        pVars.tfLead.position = new Vector3(-6, 2);
        float top = 0;
        for (int i = 0; i < 60; i++)
        {
            scene.Wait(1);
            // The highest y reached over 60 frames is kept, since a single reading could miss the
            // top of the launch.
            top = System.Math.Max(top, pVars.tfLead.position.y);
        }
        Assert.True(top > 11);
    }
}

public class SwapAndPullRules
{
    [Fact]
    public void SwapAndPullAreRefusedWhileSwinging()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform blue = pVars.tfLead;
        scene.Press("Throw", 1f);
        scene.Wait(1);
        Assert.True(pVars.isSwinging);
        scene.Press("Swap", 1f);
        // Swap and Pull are pressed in the same frame while the swing is on; neither may replace
        // the lead or start a pull.
        scene.Press("Pull", 1f);
        Assert.Same(blue, pVars.tfLead);
        Assert.False(pVars.isPulling);
    }

    [Fact]
    public void SwapIsRefusedWhilePulling()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform blue = pVars.tfLead;
        scene.Press("Pull", 1f);
        scene.Press("Swap", 1f);
        Assert.Same(blue, pVars.tfLead);
    }

    [Fact]
    public void PullIsRefusedWithTheLeadInTheAir()
    {
        Scene scene = Scene.Load();
        // Raising the lead to y = 3 puts it in the air before Pull is pressed.
        scene.pVars.tfLead.position = new Vector3(0, 3);
        scene.Press("Pull", 1f);
        Assert.False(scene.pVars.isPulling);
    }
}

public class ThrowRules
{
    [Fact]
    public void FullTurnRestoresWithoutSwapAndOneSwingPerAirtime()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        Transform blue = pVars.tfLead;
        pVars.tfLead.position = new Vector3(0, 12);
        scene.Press("Throw", 1f);
        Assert.True(JobTests.RunUntil(scene, () => pVars.playerThrowing.isThrown));
        Assert.True(JobTests.RunUntil(scene, () => !pVars.isSwinging));
        Assert.Same(blue, pVars.tfLead);
        // After a full turn, the same transform is still the lead and the follower's gravity scale
        // is back at 5.
        Assert.Equal(5, pVars.rbFollow.gravityScale);

        scene.Press("Throw", 1f);
        scene.Wait(10);
        Assert.False(pVars.isSwinging);
        // A second throw in the same airtime must not start a swing, and the lead is still above y
        // = 5.
        Assert.True(pVars.tfLead.position.y > 5);
    }

    [Fact]
    public void NoSwingWhenEverySpotIsBlocked()
    {
        Scene scene = Scene.Load();
        Scene.Box("Wall", new Vector2(-2.5f, 2), new Vector2(1, 4), "Platform");
        Scene.Box("Wall", new Vector2(2.5f, 2), new Vector2(1, 4), "Platform");
        // Two walls and a ceiling box in the space around the origin, so no spot is left for the
        // swing.
        Scene.Box("Ceiling", new Vector2(0, 3), new Vector2(6, 1), "Platform");
        scene.Press("Throw", 1f);
        scene.Wait(10);
        Assert.False(scene.pVars.isSwinging);
        Assert.Equal(RigidbodyType2D.Dynamic, scene.pVars.rbLead.bodyType);
    }

    [Fact]
    public void EdgeIsGrabbedBesideTheLowerHalfNotTheUpperHalf()
    {
        Scene scene = Scene.Load();
        PlayerVars pVars = scene.pVars;
        // The floor ends at x = 10 with its top at y = 0.
        pVars.tfFollow.position = new Vector3(10.5f, 0.3f);
        Assert.True(pVars.playerThrowing.CanGrabEdge(pVars.collFollow));
        pVars.tfFollow.position = new Vector3(10.5f, -0.3f);
        // Only the follower's height changes between the two checks: 0.3 above the floor's top can
        // grab, 0.3 below cannot.
        Assert.False(pVars.playerThrowing.CanGrabEdge(pVars.collFollow));
    }
}
