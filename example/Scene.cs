/*
 * Builds the level and the two-character player in the static world, then acts as PlayerInput by
 * routing named actions to the scripts' handlers. Load must come first: it empties the world,
 * names the layers before any box looks its layer up, wires the joints and scene objects into the
 * scripts, and runs one frame so every script has woken before input. Press, Release and Wait then
 * all act on that single world.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The engine's part of the scene: the project's layer names, one small level, the duo with its
/// Inspector fields, and the actions wired to the scripts' handlers as PlayerInput does.
/// </summary>
public class Scene
{
    public PlayerVars pVars;
    public Transform mainCamera;
    public Transform throwingPos;
    public Transform trajectory;

    /// <summary>
    /// Send looks action names up here, so an action not registered in Load throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, Action<InputAction.CallbackContext>> handlers = new Dictionary<string, Action<InputAction.CallbackContext>>();

    /// <summary>
    /// A floor ending in a drop to a lower floor, an enemy block on the floor, and the duo standing
    /// on the floor, Blue leading and Red following. The first frame runs, so every script is awake.
    /// </summary>
    public static Scene Load()
    {
        // The world is static, so without this a second Load would keep the previous scene's
        // objects, contacts and time.
        World.Clear();
        // Must precede Box, because NameToLayer searches these names and a name not yet set gives
        // layer -1.
        LayerMask.layerNames[6] = "Platform";
        LayerMask.layerNames[7] = "BounceableEnnemy";
        // The floor spans x -10 to 10 with its top at y 0. The lower floor spans 10 to 30 with its
        // top at -3, so walking right past x 10 drops three units.
        Box("Floor", new Vector2(0, -0.5f), new Vector2(20, 1), "Platform");
        Box("Lower floor", new Vector2(20, -3.5f), new Vector2(20, 1), "Platform");
        Box("Ennemy", new Vector2(-6, 0.5f), new Vector2(1, 1), "BounceableEnnemy");

        Scene scene = new Scene();
        GameObject player = new GameObject("Player");
        scene.pVars = player.AddComponent<PlayerVars>();
        PlayerSwap swap = player.AddComponent<PlayerSwap>();
        player.AddComponent<PlayerRope>();
        PlayerThrowing throwing = player.AddComponent<PlayerThrowing>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        PlayerJump jump = player.AddComponent<PlayerJump>();
        PlayerPull pull = player.AddComponent<PlayerPull>();
        player.AddComponent<PlayerAttack>();

        // Default one-unit boxes centred at y 0.5 rest exactly on the floor's top at 0. Blue at x
        // 0 and Red at x -1 start one unit apart, the joints' default distance.
        Transform blue = Character("Blue", player.transform, new Vector2(0, 0.5f));
        Transform red = Character("Red", player.transform, new Vector2(-1, 0.5f));
        blue.GetComponent<DistanceJoint2D>().connectedBody = red.GetComponent<Rigidbody2D>();
        red.GetComponent<DistanceJoint2D>().connectedBody = blue.GetComponent<Rigidbody2D>();

        scene.mainCamera = new GameObject("Main Camera").transform;
        scene.mainCamera.position = new Vector3(0, 0, -10);
        scene.mainCamera.gameObject.AddComponent<CameraFollow>();
        scene.mainCamera.gameObject.AddComponent<LimitFPS>();
        scene.throwingPos = new GameObject("ThrowingPos").transform;
        scene.trajectory = new GameObject("Trajectory").transform;

        scene.pVars.tfLead = blue;
        scene.pVars.tfFollow = red;
        throwing.throwingPos = scene.throwingPos;
        // PlayerSwap keeps these fields private, so reflection sets them. If a field is renamed
        // there, GetField returns null and this call throws.
        SetSerialized(swap, "mainCamera", scene.mainCamera);
        SetSerialized(swap, "throwingPos", scene.throwingPos);
        SetSerialized(swap, "trajectory", scene.trajectory);

        scene.handlers["Move"] = movement.Move;
        scene.handlers["Jump"] = jump.JumpAction;
        scene.handlers["Swap"] = swap.SwapAction;
        scene.handlers["Pull"] = pull.PullAction;
        scene.handlers["Throw"] = throwing.Throw;
        scene.handlers["Normal"] = throwing.PressToNormal;

        // Awake and Start run only inside World.Frame, so without this frame no script would have
        // woken before the first input.
        World.Frame();
        return scene;
    }

    public static Transform Box(string name, Vector2 center, Vector2 size, string layer)
    {
        GameObject box = new GameObject(name);
        box.layer = LayerMask.NameToLayer(layer);
        box.transform.position = center;
        box.AddComponent<BoxCollider2D>().size = size;
        return box.transform;
    }

    private static Transform Character(string name, Transform parent, Vector2 position)
    {
        GameObject character = new GameObject(name);
        character.transform.SetParent(parent);
        character.transform.position = position;
        character.AddComponent<BoxCollider2D>();
        character.AddComponent<Rigidbody2D>().gravityScale = 5;
        character.AddComponent<SpriteRenderer>();
        character.AddComponent<Animator>();
        character.AddComponent<DistanceJoint2D>();
        character.AddComponent<CheckCollision>();
        return character.transform;
    }

    private static void SetSerialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// A press sends started, then performed, with its value.
    /// </summary>
    public void Press(string action, object value)
    {
        // ReadValue gives the default when the boxed type differs from the one asked for, so
        // callers pass a Vector2 for Move and a float otherwise.
        Send(action, InputActionPhase.Started, value);
        Send(action, InputActionPhase.Performed, value);
    }

    /// <summary>
    /// A release sends canceled with a zero value.
    /// </summary>
    public void Release(string action)
    {
        Send(action, InputActionPhase.Canceled, action == "Move" ? Vector2.zero : 0f);
    }

    private void Send(string action, InputActionPhase phase, object value)
    {
        // Each call builds a new InputAction carrying only the name. The handler runs
        // synchronously, so its effects show as soon as Press or Release returns.
        handlers[action](new InputAction.CallbackContext(new InputAction(action), phase, value));
    }

    public void Wait(int frames)
    {
        // Each frame advances World.time by one frame length, and Wait(0) runs none.
        for (int i = 0; i < frames; i++)
        {
            World.Frame();
        }
    }
}
