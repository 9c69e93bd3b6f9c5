/*
 * Drives the demo from text commands. Main starts DemoScene, then reads standard input line by
 * line until input ends or EngineHost.quitRequested is set. Run splits each line into words and
 * does one of three things: it sets a key, mouse button, pointer position or pointer delta, it
 * advances a given number of frames, or it prints the scene through Show. After start-up, only the
 * frames command advances the engine.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the demo scene from commands on standard input, one a line (see the README):
/// press KEY, release KEY, mouse X Y, turn DX DY, frames N, show; '#' starts a comment.
/// </summary>
public static class Program
{
    public static void Main()
    {
        DemoScene.Start();
        string line;
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            // When input comes from a file, each non-blank command is echoed before its output, so
            // the transcript reads in order.
            if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line);
            // A missing word throws IndexOutOfRangeException, a bad number FormatException, and an
            // unknown key name ArgumentException from Enum.Parse; each prints an error and the
            // loop goes on.
            try { Run(line); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("Error: bad command: " + line); }
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same way on every locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// "left" and "right" name mouse buttons and "shift" means the left Shift key; any other word
    /// is a Key name matched without regard to case, such as "space" or "W".
    /// </summary>
    static ButtonControl Button(string key) =>
        key == "left" ? Mouse.current.leftButton :
        key == "right" ? Mouse.current.rightButton :
        Keyboard.current[key == "shift" ? Key.LeftShift : Enum.Parse<Key>(key, true)];

    static void Run(string line)
    {
        // Text after # is dropped before splitting, so "press w  # walk" gives the words press and
        // w; repeated spaces make no empty words.
        string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "press": Button(words[1]).Set(true); break;
            case "release": Button(words[1]).Set(false); break;
            case "mouse": Mouse.current.position.Set(new Vector2(Number(words[1]), Number(words[2]))); break;
            case "turn": Mouse.current.delta.Set(new Vector2(Number(words[1]), Number(words[2]))); break;
            case "frames":
                // The loop stops early once a frame sets quitRequested, and a count of 0 or less
                // runs no frame.
                for (int i = int.Parse(words[1]); i > 0 && !EngineHost.quitRequested; i--) EngineHost.Frame();
                break;
            case "show": Show(); break;
            default: Console.WriteLine("Error: unknown command: " + line); break;
        }
    }

    static string On(bool on) => on ? "on" : "off";

    /// <summary>Prints what the screen shows.</summary>
    static void Show()
    {
        SO_ExternalLinks links = DemoScene.links;
        Camera cam = Camera.main;
        Console.WriteLine($"--- scene {SceneManager.GetActiveScene().name} ({SceneManager.GetActiveScene().buildIndex}), time {Time.time:F2} s");
        // Only active objects are found here. With no player, the player block is skipped and
        // enemy distances print as 0.
        DFF_Player player = UnityEngine.Object.FindObjectsByType<DFF_Player>(FindObjectsSortMode.None).FirstOrDefault();
        if (player != null)
        {
            HAD_Creature c = player.creature;
            Vector3 look = player.mainTrans.eulerAngles;
            // eulerAngles.x runs from 0 to 360, so 350 is shown as a pitch of -10.
            Console.WriteLine($"player at {c.mainRB.position}, yaw {look.y:F1} (body {c.mainTrans.eulerAngles.y:F1}), pitch {(look.x > 180 ? look.x - 360 : look.x):F1}, {(player.legs.IsOnGround() ? "on ground" : "in air")}");
            Console.WriteLine($"HP {c.hp:F0}/{c.hpMax:F0} (bar {player.uiHPTrans.localScale.x:F2}), stamina {c.stamina:F1}/{c.staminaMax:F0} (bar {player.uiStaminaTrans.localScale.x:F2})");
            Console.WriteLine($"cursor {Cursor.lockState}, aim dot {On(player.uiAimDotGO.activeSelf)}, pickup prompt {On(player.uiPickupTextGO.activeSelf)}, inventory {(links.isInventorySYSActive ? "open" : "closed")}");
            ATB_InventorySYS inv = player.inventorySYS;
            Console.WriteLine($"weapon mesh {inv.weaponMainHandMesh.mesh?.name}, off hand {(inv.weaponOffHandGO.activeSelf ? inv.weaponOffHandMesh.mesh?.name : "hidden")}, block {c.blockSO?.itemName}, controller {c.anim.runtimeAnimatorController?.name}");
            Console.WriteLine($"hit effect alpha {player.hitEffectRendS[0].color.a:F2} + {player.hitEffectRendS[1].color.a:F2}");
        }
        // Inactive inventories are included, so the panel is listed whether it is open or not;
        // only grid inventories draw their cells.
        foreach (ATB_Inventory inventory in UnityEngine.Object.FindObjectsByType<ATB_Inventory>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            Vector3 at = cam.WorldToScreenPoint(inventory.transform.position);
            Console.WriteLine($"{inventory.name} ({inventory.itemType}{(inventory.isSingleSlot ? ", single slot: " + (inventory.singleSlot == null ? "empty" : inventory.singleSlot.name) : "")}) at screen ({at.x:F0}, {at.y:F0}):");
            if (!inventory.isSingleSlot) inventory.DrawInventory();
        }
        foreach (ATB_Button button in UnityEngine.Object.FindObjectsByType<ATB_Button>(FindObjectsSortMode.None))
        {
            Vector3 at = cam.WorldToScreenPoint(button.transform.position);
            Console.WriteLine($"button {button.name} at screen ({at.x:F0}, {at.y:F0})");
        }
        foreach (ATB_Draggable item in UnityEngine.Object.FindObjectsByType<ATB_Draggable>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            // An item is shown only while its parent holds an ATB_Inventory or while dragSYS is
            // dragging it, so a world item under a pickup is skipped.
            ATB_Inventory holder = item.mainTrans.parent?.GetComponent<ATB_Inventory>();
            bool dragged = links.dragSYS != null && links.dragSYS.currentDraggable == item;
            if (holder == null && !dragged) continue;
            Vector3 screen = cam.WorldToScreenPoint(item.mainTrans.position);
            // Equipped is read from whether the background material is
            // links.inventoryItemEquippedMaterial.
            Console.WriteLine($"item {item.name} {(dragged ? "dragged" : "in " + holder.name)} at screen ({screen.x:F0}, {screen.y:F0}){(item.bgRend.material == links.inventoryItemEquippedMaterial ? ", equipped" : "")}");
        }
        // The pool's active list may hold null entries, which are skipped.
        foreach (ATB_Text_Data text in DemoScene.texts.textDataFP.activeS.Where(t => t != null))
            Console.WriteLine($"text \"{text.text.text}\" at {text.trans.position}, scale {text.trans.localScale.x:F2}, life {text.lifeTime:F2}");
        // Every creature except the player counts as an enemy, and a dead one shows "dead" in
        // place of its move state.
        foreach (HAD_Creature enemy in UnityEngine.Object.FindObjectsByType<HAD_Creature>(FindObjectsSortMode.None).Where(e => !e.isPlayer))
            Console.WriteLine($"enemy {enemy.name}: hp {enemy.hp:F0}, {(enemy.isDead ? "dead" : enemy.enemyMove.moveState.ToString())}, at {enemy.mainRB.position}, distance {(player == null ? 0 : Vector3.Distance(enemy.mainRB.position, player.creature.mainRB.position)):F1}");
        foreach (ATB_Pickup pickup in UnityEngine.Object.FindObjectsByType<ATB_Pickup>(FindObjectsSortMode.None))
            Console.WriteLine($"pickup {pickup.name} at {pickup.mainTrans.position}");
        // cabAIGM is set only once a game manager has woken, so this line waits for it.
        if (links.cabAIGM != null)
            Console.WriteLine($"deaths {links.cabAIGM.deathCount}, ending screen {On(links.cabAIGM.endingScreenGO.activeSelf)}");
    }
}
