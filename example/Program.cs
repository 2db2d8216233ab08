/*
 * Reads commands from standard input until it ends and turns each one into presses, releases or
 * waited frames on one loaded scene. After every accepted command it prints the time, the lead's
 * name, both characters' positions and velocities, the camera position and three state flags. A
 * rejected line prints the command list and changes nothing.
 */
using System;
using System.Globalization;
using UnityEngine;

// The host: loads the scene, then reads one command a line and prints the duo's state after each.
Scene scene = Scene.Load();
const string Commands = "commands: move X (-1 to 1, 0 releases), jump, jump up, swap, pull, throw, normal, wait N (frames)";
string line;
while ((line = Console.ReadLine()) != null)
{
    // Splitting with empty entries removed and rejoining with single spaces lets "jump   up" match
    // the two-word commands below.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = string.Join(' ', words);
    // NaN fails the range test, so "move NaN" is rejected, while "move 0.5" presses Move with
    // (0.5, 0).
    if (words.Length == 2 && words[0] == "move" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && Math.Abs(x) <= 1)
    {
        if (x == 0)
        {
            scene.Release("Move");
        }
        else
        {
            scene.Press("Move", new Vector2(x, 0));
        }
    }
    else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out int frames) && frames >= 0)
    {
        scene.Wait(frames);
    }
    else if (command == "jump up")
    {
        scene.Release("Jump");
    }
    else if (command == "jump" || command == "swap" || command == "pull" || command == "throw" || command == "normal")
    {
        // Handler keys are the capitalized command, so "swap" becomes "Swap".
        scene.Press(command == "normal" ? "Normal" : char.ToUpper(command[0]) + command.Substring(1), 1f);
    }
    else
    {
        Console.WriteLine(Commands);
        continue;
    }
    PlayerVars pVars = scene.pVars;
    Console.WriteLine(FormattableString.Invariant(
        $"t={World.time:0.000} lead={pVars.tfLead.gameObject.name} {Body(pVars.tfLead)} {Body(pVars.tfFollow)} camera={Point(scene.mainCamera.position)} isSwinging={pVars.isSwinging} isPulling={pVars.isPulling} isThrown={pVars.playerThrowing.isThrown}"));
}

static string Body(Transform tf) => $"{tf.gameObject.name}={Point(tf.position)} v={Point(tf.GetComponent<Rigidbody2D>().velocity)}";

static string Point(Vector2 p) => FormattableString.Invariant($"({p.x:0.00},{p.y:0.00})");
