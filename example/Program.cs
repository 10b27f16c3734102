// Plays Unity's part for InputController: builds the scene, calls Awake and Start, then reads one
// frame of input a line from standard input, calls Update and prints what the listener receives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Core.Input;
using UnityEngine;

// The pad's area is given in fractions of the screen, so this size sets its pixel scale.
// "--mobile" makes the shared handler a MobileInput when the controller creates it.
Screen.width = 800;
Screen.height = 600;
Application.isMobilePlatform = Array.IndexOf(args, "--mobile") >= 0;

var ui = new GameObject("VirtualPad", typeof(RectTransform));
ui.transform.position = new Vector2(100, 100);
var stick = new GameObject("VirtualStick").transform;
// The area is the lower left quarter, 0..400 by 0..300 pixels here, and the pad UI rests at (100,
// 100).
var pad = new VirtualPad(ui, stick, new Rect(0, 0, .5f, .5f), false);

var controller = new InputController();
const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
// virtualPad is private and filled by reflection, standing in for Unity's scene serialization.
typeof(InputController).GetField("virtualPad", flags).SetValue(controller, pad);
InputController.InputData received = null;
// Subscribing before Awake and Start catches every update; received keeps only the latest data.
InputController.VirtualPadUpdate += data => received = data;
// Awake runs before Start, the order Unity uses.
typeof(InputController).GetMethod("Awake", flags).Invoke(controller, null);
typeof(InputController).GetMethod("Start", flags).Invoke(controller, null);
var update = typeof(InputController).GetMethod("Update", flags);

// Invariant culture makes "0.5" parse the same under any locale.
float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

var frame = 0;
for (string line; (line = Console.ReadLine()) != null;)
{
    // Clearing first means only what this line names is active in this frame.
    UnityEngine.Input.Clear();
    var touches = new List<Touch>();
    // Each word is a name, optionally followed by "=" and comma-separated values:
    // "touch=300,200,Began" gives name touch and values 300, 200 and Began, while a bare "down"
    // gives one empty value. Unknown names are ignored.
    foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        var name = word.Split('=')[0];
        var values = word.Substring(name.Length).TrimStart('=').Split(',');
        switch (name)
        {
            case "Horizontal": case "Vertical": case "Ultimate":
                UnityEngine.Input.axes[name] = Number(values[0]);
                break;
            case "Space": case "P":
                UnityEngine.Input.keysDown.Add(Enum.Parse<KeyCode>(name));
                break;
            case "Pause":
                UnityEngine.Input.buttonsDown.Add(name);
                break;
            case "mouse":
                UnityEngine.Input.mousePosition = new Vector2(Number(values[0]), Number(values[1]));
                break;
            case "down": UnityEngine.Input.mouseButtonDown = true; break;
            case "held": UnityEngine.Input.mouseButtonHeld = true; break;
            case "up": UnityEngine.Input.mouseButtonUp = true; break;
            case "touch":
                touches.Add(new Touch
                {
                    position = new Vector2(Number(values[0]), Number(values[1])),
                    phase = Enum.Parse<TouchPhase>(values[2]),
                    fingerId = touches.Count
                });
                break;
        }
    }
    UnityEngine.Input.touches = touches.ToArray();

    update.Invoke(controller, null);
    // The pad's position and stick offset are read after Update, so they show this frame's result.
    Console.WriteLine($"frame {++frame}: direction {received.direction} down {received.isTouchDown} up {received.isTouchUp} " +
        $"ultimate {received.isUltimate} pause {received.isPause} | pad {(ui.activeSelf ? "active" : "hidden")} " +
        $"at {(Vector2)ui.transform.position} stick {(Vector2)stick.localPosition} distance {pad.Distance:F2}");
}
