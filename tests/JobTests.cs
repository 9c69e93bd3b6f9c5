/*
 * Tests the demo game through its scene: each test drives keys, the mouse and frame steps from the
 * statically imported Play helpers, then checks the player, the enemy, the inventory grid, the
 * equip slot, pools and UI. Console(...) returns what the action printed, so tests can assert on
 * logged text. Expected numbers are traced from earlier steps in the same test: 0.07 degrees per
 * look unit, an enemy that starts at 50 hp, and stamina counted out of 100.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>One short test a job of ../shared/jobs.md, through the example's scene.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit creates a new instance for each fact, so every test begins right after
    /// DemoScene.Start; the jump test's Peak helper calls Start again for each run.
    /// </summary>
    public JobTests() => DemoScene.Start();

    [Fact]
    public void SceneStartPublishesLinksAndPlacesItems()
    {
        // On a fresh scene, the sword takes column 0, rows 0 to 2, the shield takes columns 1 and
        // 2, rows 0 and 1, and cell [3,0] is still free, which is where the pickup test expects
        // the potion to land.
        Assert.True(Player.isPlayer);
        Assert.Same(Player.player.mainCam, L.mainCam);
        Assert.Same(Player.player.dragSYS, L.dragSYS);
        Assert.Same(Player.player.inventorySYS, L.inventorySYS);
        Assert.Single(L.enemieS);
        Assert.NotNull(Enemy.enemyMove.bodyLastHitColliderS);
        Assert.NotNull(L.cabAIGM);
        Assert.Empty(DemoScene.texts.textDataFP.activeS);
        ATB_Draggable sword = Item("Sword"), shield = Item("Shield");
        Assert.True(new[] { Grid.inventoryXY[0, 0], Grid.inventoryXY[0, 2] }.All(c => c == sword));
        Assert.True(new[] { Grid.inventoryXY[1, 0], Grid.inventoryXY[2, 1] }.All(c => c == shield));
        Assert.Null(Grid.inventoryXY[3, 0]);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Player.player.uiAimDotGO.activeSelf);
    }

    /// <summary>
    /// Look input turns at 0.07 degrees per unit: 100 units give a yaw of 7, and upward input gives
    /// a pitch of -7, which eulerAngles reports as 353. The legs take only the yaw, and -20000
    /// units of downward input are clamped to a pitch of 80.
    /// </summary>
    [Fact]
    public void LookTurnsCameraAndClampsPitchWhileLegsTakeYawOnly()
    {
        Turn(100, 100);
        Assert.Equal(7, L.mainCam.transform.eulerAngles.y, 2);
        Assert.Equal(353, L.mainCam.transform.eulerAngles.x, 2);
        Assert.Equal(7, Player.mainTrans.eulerAngles.y, 2);
        Assert.Equal(0, Player.mainTrans.eulerAngles.x, 2);
        Turn(0, -20000);
        Assert.Equal(80, L.mainCam.transform.eulerAngles.x, 2);
    }

    [Fact]
    public void WalkFollowsCameraYawAndSprintSpendsStamina()
    {
        // 90 / 0.07 units give a yaw of exactly 90 degrees, so walking forward should move along
        // +x and leave z near 0.
        Turn(90 / 0.07f, 0);
        Keys.wKey.Set(true);
        Frames(30);
        // Walking forward gives an input of 0.5, walking back gives -0.25 and sprinting gives 1.
        // After 50 frames of sprint, stamina must have dropped below 92 while the speed stays
        // within 6.01.
        Assert.Equal(0.5f, Player.player.legs.moveInput.x, 2);
        Assert.True(Player.mainRB.position.x > 1 && Mathf.Abs(Player.mainRB.position.z) < 0.05f);
        Keys.wKey.Set(false);
        Keys.sKey.Set(true);
        Frames(1);
        Assert.Equal(-0.25f, Player.player.legs.moveInput.x, 2);
        Keys.sKey.Set(false);
        Keys.wKey.Set(true);
        Keys.shiftKey.Set(true);
        Frames(50);
        Assert.Equal(1, Player.player.legs.moveInput.x, 2);
        Assert.True(Player.stamina < 92);
        Assert.True(Player.mainRB.linearVelocity.magnitude <= 6.01f);
    }

    /// <summary>
    /// The player first settles at y near 0. The platform is a kinematic box 0.4 high centred at
    /// the origin, so its top is at 0.2, and the player must step up onto it and pick up its
    /// linearVelocity as groundVelocity. The box tilted 15 degrees about z then checks that x
    /// velocity stays positive after ten frames on it.
    /// </summary>
    [Fact]
    public void StandsOnGroundStepsUpAndRidesMovingGround()
    {
        Frames(50);
        Assert.True(Mathf.Abs(Player.mainRB.position.y) < 0.05f);
        GameObject platform = new GameObject("Platform") { layer = DemoScene.GroundLayer };
        platform.transform.position = new Vector3(0, 0, 0);
        platform.AddComponent<BoxCollider>().size = new Vector3(4, 0.4f, 4);
        Rigidbody rb = platform.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.linearVelocity = new Vector3(1, 0, 0);
        Frames(60);
        Assert.Equal(0.2f, Player.mainRB.position.y, 1);
        Assert.Equal(new Vector3(1, 0, 0), Player.player.legs.groundVelocity);
        Assert.True(Player.mainRB.linearVelocity.x > 0.8f);
        GameObject slope = new GameObject("Slope") { layer = DemoScene.GroundLayer };
        slope.transform.position = Player.mainRB.position + new Vector3(0, 0, 4);
        slope.transform.rotation = Quaternion.Euler(0, 0, 15);
        slope.AddComponent<BoxCollider>().size = new Vector3(2, 0.1f, 2);
        Player.mainRB.position = slope.transform.position;
        Frames(10);
        Assert.True(Player.mainRB.linearVelocity.x > 0);
    }

    [Fact]
    public void JumpSpendsStaminaEarlyReleaseShortensAndLands()
    {
        // Peak restarts the scene, holds space until frame hold, and records the highest y over 80
        // frames. The body must be airborne by frame 2 and grounded again by the end.
        float Peak(int hold)
        {
            DemoScene.Start();
            Keys.spaceKey.Set(true);
            float peak = 0;
            for (int i = 0; i < 80; i++)
            {
                if (i == hold) Keys.spaceKey.Set(false);
                Frames(1);
                peak = Mathf.Max(peak, Player.mainRB.position.y);
                if (i == 2) Assert.False(Player.player.legs.IsOnGround());
            }
            Assert.True(Player.player.legs.IsOnGround());
            return peak;
        }
        // The full jump runs first, so the stamina check reads that scene, and only then does
        // Peak(2) restart for the short hop. The short hop must peak below 80 percent of the full
        // one.
        float full = Peak(60);
        Assert.True(Player.stamina < 100);
        Assert.True(full > 1 && Peak(2) < full * 0.8f);
    }

    [Fact]
    public void HardLandingBecomesImpactDamage()
    {
        // Holding F12 for 40 frames lifts the player; the cheat test shows it gives upward
        // velocity. HP is unchanged while rising, and the landing within the next 150 frames must
        // cost between 1 and 10 points.
        Keys.f12Key.Set(true);
        Frames(40);
        Keys.f12Key.Set(false);
        Assert.Equal(100, Player.hp);
        Frames(150);
        Assert.InRange(Player.hp, 90, 99);
    }

    [Fact]
    public void StaminaRegeneratesSlowerWhileBlockingAndScalesBarsAndAnimator()
    {
        // Spending 90 leaves stamina at 10, which slows the animator to 0.6 and scales the bar to
        // stamina / 100. Fifty frames in all bring stamina to 15, that is 0.1 a frame, while 50
        // frames of blocking add only 3.
        Player.SpendStamina(90);
        Frames(1);
        Assert.Equal(0.6f, Player.anim.speed, 1);
        Assert.Equal(Player.stamina / 100, Player.player.uiStaminaTrans.localScale.x, 3);
        Frames(49);
        Assert.Equal(15, Player.stamina, 0);
        Player.SetBlock(true);
        Frames(50);
        Assert.Equal(18, Player.stamina, 0);
    }

    [Fact]
    public void PickupShowsPromptAndFillsFirstFreeCell()
    {
        // The player stands at z 5.3 and looks down 49 degrees (700 × 0.07), which must show the
        // pickup prompt. Tapping F then puts the potion in the first free cell, [3,0], hides the
        // world pickup and clears the prompt.
        Player.mainRB.position = new Vector3(0, 0, 5.3f);
        Turn(0, -700);
        Frames(1);
        Assert.True(Player.player.uiPickupTextGO.activeSelf);
        Tap(Keys.fKey);
        Assert.Same(Item("Potion"), Grid.inventoryXY[3, 0]);
        Assert.False(Item("Potion").pickup.gameObject.activeSelf);
        Assert.False(Player.player.uiPickupTextGO.activeSelf);
    }

    [Fact]
    public void InventoryOpensAndClosesReturningTheDraggedItem()
    {
        // Opening the inventory frees the cursor and hides the aim dot. Clicking the sword's
        // centre cell (0,1) starts a drag, and the close button must end the drag and put the
        // sword back in its own cells under the grid.
        OpenInventory();
        Assert.True(L.isInventorySYSActive && Grid.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(Player.player.uiAimDotGO.activeSelf);
        ATB_Draggable sword = Item("Sword");
        Mouse.position.Set(Cell(0, 1));
        Tap(Mouse.leftButton, 0);
        Assert.Same(sword, L.dragSYS.currentDraggable);
        Mouse.position.Set(Screen(GameObject.FindObjectsByType<ATB_Button>(FindObjectsSortMode.None).First(b => b.name == "CloseButton").transform.position));
        Tap(Mouse.leftButton);
        Assert.False(L.isInventorySYSActive || Grid.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Player.player.uiAimDotGO.activeSelf);
        Assert.Null(L.dragSYS.currentDraggable);
        Assert.Same(Grid.transform, sword.mainTrans.parent);
        Assert.Same(sword, Grid.inventoryXY[0, 0]);
    }

    [Fact]
    public void DragLandsOnFreeSpotAndGoesBackFromTakenSpotOrWrongType()
    {
        OpenInventory();
        ATB_Draggable sword = Item("Sword"), shield = Item("Shield");
        // The sword's centre goes to (5,3), so it covers rows 2 to 4 of column 5 and frees [0,0].
        // The shield dropped on that same spot must return to its old position and cells.
        Drag(Cell(0, 1), Cell(5, 3));
        Assert.Same(sword, Grid.inventoryXY[5, 2]);
        Assert.Same(sword, Grid.inventoryXY[5, 4]);
        Assert.Null(Grid.inventoryXY[0, 0]);
        Vector3 before = shield.mainTrans.localPosition;
        Drag(Cell(1, 0), Cell(5, 3));
        Assert.Equal(before, shield.mainTrans.localPosition);
        Assert.Same(shield, Grid.inventoryXY[1, 0]);
        // The new potion fills the freed [0,0]. The slot rejects the potion and takes the sword,
        // and dropping the shield on the occupied slot swaps them, putting the sword in the
        // shield's old column 1 at rows 0 to 2.
        L.inventorySYS.CreateItem(DemoScene.potion);
        ATB_Draggable potion = Grid.inventoryXY[0, 0];
        Assert.Same(DemoScene.potion, potion.itemSO);
        Drag(Cell(0, 0), Screen(Slot.transform.position));
        Assert.Null(Slot.singleSlot);
        Assert.Same(potion, Grid.inventoryXY[0, 0]);
        Drag(Cell(5, 3), Screen(Slot.transform.position));
        Assert.Same(sword, Slot.singleSlot);
        Assert.Null(Grid.inventoryXY[5, 2]);
        Drag(Cell(1, 0), Screen(Slot.transform.position));
        Assert.Same(shield, Slot.singleSlot);
        Assert.Same(sword, Grid.inventoryXY[1, 0]);
        // Once 36 more potions fill the grid, dragging the sword onto the slot leaves the shield
        // in the slot and the sword in its cells.
        for (int i = 0; i < 36; i++) L.inventorySYS.CreateItem(DemoScene.potion);
        Drag(Cell(1, 1), Screen(Slot.transform.position));
        Assert.Same(shield, Slot.singleSlot);
        Assert.Same(sword, Grid.inventoryXY[1, 2]);
    }

    [Fact]
    public void ReleaseOutsideThrowsTheItemIntoTheWorldUnequipped()
    {
        OpenInventory();
        ATB_Draggable sword = Item("Sword");
        // Right-clicking equips the sword, and releasing it at screen point (960, 1000) drops it
        // into the world: the hand and the cell are emptied, the pickup is shown and launched
        // faster than 3, and the inventory item is hidden. With a corner marker set, a released
        // potion must also leave the grid and end the drag.
        Mouse.position.Set(Cell(0, 0));
        Tap(Mouse.rightButton);
        Assert.Same(sword, L.inventorySYS.mainHand);
        Drag(Cell(0, 0), new Vector2(960, 1000));
        Frames(1);
        Assert.Null(L.inventorySYS.mainHand);
        Assert.True(sword.pickup.gameObject.activeInHierarchy);
        Assert.False(sword.gameObject.activeSelf);
        Assert.Null(Grid.inventoryXY[0, 0]);
        Assert.True(sword.pickup.rb.linearVelocity.magnitude > 3);
        GameObject corner = new GameObject("Corner");
        corner.transform.SetParent(Grid.transform, false);
        Grid.cornerMarkerTrans = corner.transform;
        L.inventorySYS.CreateItem(DemoScene.potion);
        Drag(Cell(0, 0), new Vector2(960, 1000));
        Assert.Null(Grid.inventoryXY[0, 0]);
        Assert.Null(L.dragSYS.currentDraggable);
    }

    [Fact]
    public void RightClickEquipsThenUnequips()
    {
        // A first right-click swaps in the equipped material, the sword's mesh, its animator
        // controller and its block data, and keeps the off-hand hidden. A second right-click puts
        // back the plain material and the unarmed data.
        OpenInventory();
        ATB_Draggable sword = Item("Sword");
        Mouse.position.Set(Cell(0, 0));
        Tap(Mouse.rightButton);
        Assert.Same(L.inventoryItemEquippedMaterial, sword.bgRend.material);
        Assert.Same(DemoScene.sword.worldMesh, L.inventorySYS.weaponMainHandMesh.mesh);
        Assert.Same(DemoScene.sword.animController, Player.anim.runtimeAnimatorController);
        Assert.Same(DemoScene.sword, Player.blockSO);
        Assert.False(L.inventorySYS.weaponOffHandGO.activeSelf);
        Tap(Mouse.rightButton);
        Assert.Null(L.inventorySYS.mainHand);
        Assert.Same(L.inventoryItemBGMaterial, sword.bgRend.material);
        Assert.Same(DemoScene.unarmed.worldMesh, L.inventorySYS.weaponMainHandMesh.mesh);
        Assert.Same(DemoScene.unarmed, Player.blockSO);
    }

    [Fact]
    public void GunDamagesAndPushesTheCreatureHit()
    {
        // One shot takes the enemy from 50 to 25, pushes it toward +z on the next frame and leaves
        // a 0.28 cooldown with the Attack flag set.
        Tap(Mouse.leftButton, 0);
        Assert.Equal(25, Enemy.hp);
        Frames(1);
        Assert.True(Enemy.mainRB.linearVelocity.z > 1);
        Assert.Equal(0.28f, Player.playerAttack.attackCooldown, 2);
        Assert.True(Player.anim.GetBool("Attack"));
    }

    [Fact]
    public void EnemyWakesWandersFightsAndGoesBack()
    {
        // The enemy stays idle with the player 3 away at spawn, and has left z 16 after 150
        // frames. It enters combat when the player comes within 3, damages the player within 200
        // frames, and goes back to idle once the player is 20 away.
        HAD_Enemy_Move move = Enemy.enemyMove;
        Player.mainRB.position = new Vector3(0, 0, 3);
        Frames(1);
        Assert.Equal(HAD_Enemy_Move.MoveState.Idle, move.moveState);
        Frames(150);
        Assert.NotEqual(new Vector3(0, 0, 16), Enemy.mainRB.position);
        Player.mainRB.position = Enemy.mainRB.position - new Vector3(0, 0, 3);
        Frames(1);
        Assert.Equal(HAD_Enemy_Move.MoveState.Combat, move.moveState);
        Frames(200);
        Assert.True(Player.hp < 100);
        Assert.True(Vector3.Distance(Enemy.mainRB.position, Player.mainRB.position) < 3);
        Player.mainRB.position = Enemy.mainRB.position - new Vector3(0, 0, 20);
        Frames(1);
        Assert.Equal(HAD_Enemy_Move.MoveState.Idle, move.moveState);
    }

    [Fact]
    public void MeleeEventHitsTheTargetInFrontAndPushesIt()
    {
        // Placed 2 ahead of the player and facing back, the enemy's Attack trigger fires its
        // animation event within two frames, costing 20 HP and pushing the player toward -z. An
        // attack made with no stamina left deals only 2, written as 50 - 2.
        Enemy.mainRB.position = new Vector3(0, 0, 2);
        Enemy.mainRB.rotation = Quaternion.LookRotation(Vector3.back);
        Enemy.anim.SetTrigger("Attack");
        Frames(2);
        Assert.Equal(80, Player.hp);
        Assert.True(Player.mainRB.linearVelocity.z < -2);
        Player.SpendStamina(100);
        Enemy.mainRB.position = Player.mainRB.position + new Vector3(0.2f, 0, 1);
        Player.Attack(null);
        Assert.Equal(50 - 2, Enemy.hp);
    }

    [Fact]
    public void TakeDamageTakesWholePointsAndBlockAbsorbs()
    {
        // 30.7 damage takes whole points: HP falls to 70, the bar scales to 0.7 and the red popup
        // reads "30". The pushback along +x shows one frame later. The later hits while blocking
        // check the HP that remains and the BlockHit flag, and the enemy's popup is white.
        Player.TakeDamage(30.7f, 0.1f, Vector3.right);
        Assert.Equal(70, Player.hp);
        Assert.Equal(0.7f, Player.player.uiHPTrans.localScale.x, 3);
        Assert.True(Player.player.isHitEffectOn);
        Assert.Equal(Color.red, DemoScene.texts.textDataFP.activeS.Single().text.color);
        Assert.Equal("30", DemoScene.texts.textDataFP.activeS.Single().text.text);
        Frames(1);
        Assert.True(Player.mainRB.linearVelocity.x > 2);
        Player.SetBlock(true);
        Player.TakeDamage(25, 0, Vector3.zero);
        Assert.Equal(50, Player.hp);
        Assert.True(Player.anim.GetBool("BlockHit"));
        Enemy.SetBlock(true);
        Enemy.TakeDamage(30, 0, Vector3.zero);
        Assert.Equal(40, Enemy.hp);
        Assert.True(Enemy.anim.GetBool("BlockHit"));
        Assert.Equal(Color.white, DemoScene.texts.textDataFP.activeS.Last().text.color);
    }

    [Fact]
    public void EnemyDeathSwapsCollidersCountsAndDrops()
    {
        // Two shots of 25 kill the 50-HP enemy. Death must hide the main and creature colliders
        // and the listed objects, show the dead collider, count one death, and drop a potion
        // pickup that is not a world item beyond z 15.
        Tap(Mouse.leftButton, 20);
        Tap(Mouse.leftButton, 1);
        Assert.True(Enemy.isDead);
        Assert.True(Enemy.anim.GetBool("Death"));
        Assert.False(Enemy.colMain.gameObject.activeSelf || Enemy.colCreature.gameObject.activeSelf || Enemy.disableOnDeathS[0].activeSelf);
        Assert.True(Enemy.colDead.gameObject.activeSelf);
        Assert.Equal(1, L.cabAIGM.deathCount);
        ATB_Pickup drop = GameObject.FindObjectsByType<ATB_Pickup>(FindObjectsSortMode.None).Single(p => p.draggable.itemSO == DemoScene.potion && !p.isWorldItem);
        Assert.True(drop.mainTrans.position.z > 15);
    }

    [Fact]
    public void PlayerDeathClearsEnemiesAndRestartsTheScene()
    {
        // The dead player is kept through 99 frames, and no exception may be logged in that time.
        // Two frames later a new scene has replaced it with a 100-HP player and one enemy.
        HAD_Creature first = Player;
        Player.TakeDamage(1000, 0, Vector3.zero);
        Assert.True(first.isDead);
        Assert.Empty(L.enemieS);
        Assert.DoesNotContain("Exception:", Console(() => Frames(99)));
        Assert.True(first.isDead);
        Frames(2);
        Assert.NotSame(first, Player);
        Assert.Equal(100, Player.hp);
        Assert.Single(L.enemieS);
    }

    [Fact]
    public void MeleeComboCallsFollowStageLockAndBlockRules()
    {
        // A first input plays Attack0, and a second is refused while stage 0 is unfinished. A lock
        // also refuses input, and releasing it resets the playing stage to -1 so that Attack1 can
        // start. Blocking resets the stage to 0 and refuses input, as does a mandatory cost with
        // only 4 stamina left.
        Assert.True(Player.AttackInput());
        Assert.Equal("Attack0", Player.anim.state);
        Assert.False(Player.AttackInput());
        Player.AttackStageSet(1);
        Player.AttackLockSet(1);
        Assert.False(Player.AttackInput());
        Player.AttackLockSet(0);
        Assert.Equal(-1, Player.attackStagePlayingID);
        Assert.True(Player.AttackInput());
        Assert.Equal("Attack1", Player.anim.state);
        Player.AttackLockSet(0);
        Player.SetBlock(true);
        Assert.Equal(0, Player.attackStageID);
        Assert.False(Player.AttackInput());
        Player.SetBlock(false);
        DemoScene.unarmed.isAttackStaminaMandatory = true;
        Player.SpendStamina(96);
        Assert.False(Player.AttackInput());
        // Animation event data with a speed multiplier must reach both the player's legs and the
        // enemy's movement.
        HAD_SO_AnimEventData data = ScriptableObject.CreateInstance<HAD_SO_AnimEventData>();
        data.isSetSpeedMultiplier = true;
        data.speedMultiplier = 0.3f;
        Player.SetAnimationData(data);
        Enemy.SetAnimationData(data);
        Assert.Equal(0.3f, Player.player.legs.speedMultiplierFromAnimationEvent);
        Assert.Equal(0.3f, Enemy.enemyMove.speedMultiplierFromAnimationEvent);
        // The mandatory flag is set back to false before the test ends.
        DemoScene.unarmed.isAttackStaminaMandatory = false;
    }

    [Fact]
    public void EndButtonShowsTheEnding()
    {
        // The end button shows the ending screen and logs the death count, which is still 0 on a
        // fresh scene.
        OpenInventory();
        Mouse.position.Set(Screen(GameObject.FindObjectsByType<ATB_Button>(FindObjectsSortMode.None).First(b => b.name == "EndButton").transform.position));
        string log = Console(() => Tap(Mouse.leftButton));
        Assert.True(L.cabAIGM.endingScreenGO.activeSelf);
        Assert.Contains("ENEMY DEATHS: 0", log);
    }

    [Fact]
    public void DevCheatsSpawnPushLoadAndQuit()
    {
        // F5 spawns an enemy at (0, 0, 5) and F6 spawns one at a height of about 4. F12 lifts the
        // player and F11 pushes it down. F2 logs that build index 1 cannot be loaded, F1 reloads
        // the scene with a new player, and Escape requests quit.
        Tap(Keys.f5Key);
        Assert.Equal(new Vector3(0, 0, 5), L.enemieS[1].mainRB.position);
        Tap(Keys.f6Key, 0);
        Assert.Equal(4, L.enemieS[2].mainRB.position.y, 1);
        Keys.f12Key.Set(true);
        Frames(5);
        Assert.True(Player.mainRB.linearVelocity.y > 1);
        Keys.f12Key.Set(false);
        Keys.f11Key.Set(true);
        Frames(10);
        Assert.True(Player.mainRB.linearVelocity.y < 0);
        Keys.f11Key.Set(false);
        HAD_Creature first = Player;
        Assert.Contains("build index: 1 couldn't be loaded", Console(() => Tap(Keys.f2Key)));
        Tap(Keys.f1Key);
        Assert.NotSame(first, Player);
        Tap(Keys.escapeKey);
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void DamageTextRisesScalesAndReturnsToThePool()
    {
        ATB_SO_Text texts = DemoScene.texts;
        // The popup starts at scale 0.1, rises, and faces along the line from the camera to it. It
        // shrinks below its size multiplier after 55 frames, and by frame 65 it is back in the
        // inactive list and hidden.
        texts.Create("12", new Vector3(0, 2, 5), Color.white, Vector3.zero);
        ATB_Text_Data text = texts.textDataFP.activeS.Single();
        Assert.True(text.go.activeSelf);
        Assert.Equal(0.1f, text.trans.localScale.x, 1);
        Frames(10);
        Assert.True(Vector3.Distance(text.trans.position, new Vector3(0, 2, 5)) > 0.01f);
        Assert.True(Vector3.Angle(text.trans.position - L.mainCam.transform.position, text.trans.forward) < 0.1f);
        Frames(45);
        Assert.True(text.trans.localScale.x < text.sizeMultiplier);
        Frames(10);
        Assert.Empty(texts.textDataFP.activeS);
        Assert.Same(text, texts.textDataFP.inactiveS.Single());
        Assert.False(text.go.activeSelf);
    }

    [Fact]
    public void HitEffectSplitsAlphaThenFadesOff()
    {
        DFF_Player player = Player.player;
        // The two hit-effect powers must add up to 1, their alphas add up to 0.96 after one frame,
        // and after 56 frames the effect is off with both alphas at 0.
        player.SetupHitEffect();
        Assert.Equal(1, player.hitEffectPowerS[0] + player.hitEffectPowerS[1], 3);
        Frames(1);
        Assert.Equal(0.96f, player.hitEffectRendS[0].color.a + player.hitEffectRendS[1].color.a, 3);
        Frames(55);
        Assert.False(player.isHitEffectOn);
        Assert.Equal(0, player.hitEffectRendS[0].color.a + player.hitEffectRendS[1].color.a);
    }

    [Fact]
    public void PoolReusesRemovesAndForgetsDestroyedEntries()
    {
        ATB_FOXPool<ATB_Text_Data> pool = new ATB_FOXPool<ATB_Text_Data> { prefab = DemoScene.texts.textDataFP.prefab, activeS = new(), inactiveS = new() };
        // Returning a leaves c and b, the order you get when the last active entry fills the freed
        // place. Take then reuses a. Cleanup drops the destroyed b, and Empty destroys the rest,
        // so a then compares equal to null.
        ATB_Text_Data a = pool.Take(), b = pool.Take(), c = pool.Take();
        pool.Return(a, 0);
        Assert.Equal(new[] { c, b }, pool.activeS);
        Assert.Same(a, pool.Take());
        Object.Destroy(b.gameObject);
        Frames(1);
        pool.Cleanup();
        Assert.Equal(new[] { c, a }, pool.activeS);
        Assert.Contains("0/2 ACTIVES: 2 INACTIVES: 0", Console(() => pool.LogDebug("POOL")));
        pool.Empty();
        Frames(1);
        Assert.Empty(pool.activeS);
        Assert.True(a == null);
    }

    [Fact]
    public void UtilitiesGiveTheDocumentedValues()
    {
        // RelativeMultiplier gives 0.4 and its inverse 2.5 for swapped inputs, and LogLerp halfway
        // from 100 to 1 gives 10, the geometric middle. With seed 3, 200 rolls of a six-sided die
        // cover 1 to 6. FOX.Log wraps the text in a hex colour tag, Error prints the same through
        // LogError, and DrawInventory marks taken cells X and free ones O in rows of 8.
        Assert.Equal(0.4f, FOX.RelativeMultiplier(1, 4, 0.5f), 4);
        Assert.Equal(2.5f, FOX.RelativeMultiplier(4, 1, 0.5f), 4);
        Assert.Equal(10, FOX.LogLerp(100, 1, 0.5f), 3);
        Random.InitState(3);
        int[] rolls = Enumerable.Range(0, 200).Select(_ => FOX.RollDice(6)).ToArray();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, rolls.Distinct().OrderBy(r => r));
        Assert.Equal("<color=#FF0000>X</color>\n", Console(() => FOX.Log("X", Color.red)).Replace("\r", ""));
        Assert.StartsWith("Error: <color=#00FF00>E", Console(() => FOX.Error("E", Color.green)));
        string grid = Console(() => Grid.DrawInventory());
        Assert.Contains("XXXOOOOO\nXXXOOOOO\nXOOOOOOO\nOOOOOOOO\n", grid.Replace("\r", ""));
    }

    [Fact]
    public void GearSetupShowsItsSprites()
    {
        // Setup must copy the gear's two sprites onto its two renderers.
        ATB_Gear gear = new GameObject("Gear").AddComponent<ATB_Gear>();
        gear.rend = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        gear.bgRend = new GameObject("BG").AddComponent<SpriteRenderer>();
        gear.sprite = new Sprite { name = "Helm" };
        gear.bgSprite = new Sprite { name = "Frame" };
        gear.Setup();
        Assert.Same(gear.sprite, gear.rend.sprite);
        Assert.Same(gear.bgSprite, gear.bgRend.sprite);
    }
}
