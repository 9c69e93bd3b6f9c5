/*
 * Simulates a player against the demo scene for tests. Properties reach scene objects through
 * DemoScene.links. Each input helper sets Input System control state and then advances the engine
 * with EngineHost.Frame, so an input only takes effect once a frame has run. Tap, Drag and Turn
 * build on Frames, and Cell turns grid coordinates into screen points for Drag. The assembly
 * attribute runs tests one at a time, since they all share this static scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as a player would: device state, then frames.</summary>
public static class Play
{
    public static SO_ExternalLinks L => DemoScene.links;
    public static HAD_Creature Player => L.player;
    public static HAD_Creature Enemy => L.enemieS[0];
    public static Keyboard Keys => Keyboard.current;
    public static Mouse Mouse => Mouse.current;
    public static ATB_Inventory Grid => L.inventorySYS.inventory;
    /// <summary>
    /// First throws if no single-slot inventory exists, and the search includes inactive objects.
    /// </summary>
    public static ATB_Inventory Slot => UnityEngine.Object.FindObjectsByType<ATB_Inventory>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(i => i.isSingleSlot);
    public static ATB_Draggable Item(string name) => UnityEngine.Object.FindObjectsByType<ATB_Draggable>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(d => d.itemSO.itemName == name);

    public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

    public static void Tap(ButtonControl button, int framesAfter = 1)
    {
        // The press is held for one frame so the scene sees it, then released, and framesAfter
        // frames follow the release.
        button.Set(true);
        Frames(1);
        button.Set(false);
        Frames(framesAfter);
    }

    public static void Turn(float dx, float dy) { Mouse.delta.Set(new Vector2(dx, dy)); Frames(1); }

    public static Vector2 Screen(Vector3 world) => L.mainCam.WorldToScreenPoint(world);

    /// <summary>The screen point of a grid cell's centre.</summary>
    public static Vector2 Cell(int x, int y) => Screen(Grid.transform.TransformPoint(new Vector3(x + 0.5f, -y - 0.5f, 0)));

    public static void Drag(Vector2 from, Vector2 to)
    {
        // Press, move and release each get their own frame, so the scene sees the drag start, the
        // new position and the drop separately.
        Mouse.position.Set(from);
        Mouse.leftButton.Set(true);
        Frames(1);
        Mouse.position.Set(to);
        Frames(1);
        Mouse.leftButton.Set(false);
        Frames(1);
    }

    public static void OpenInventory() { Turn(0, -700); Tap(Keys.tabKey); }

    public static string Console(Action action)
    {
        StringWriter writer = new StringWriter();
        TextWriter old = System.Console.Out;
        System.Console.SetOut(writer);
        // The finally restores the previous writer even if action throws.
        try { action(); } finally { System.Console.SetOut(old); }
        return writer.ToString();
    }
}
