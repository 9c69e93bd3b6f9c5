/*
 * Checks the game rules through the Play helpers. Each test either calls component methods
 * directly or drives input and frames, then asserts on grid cells, slot contents, hit points,
 * stamina or movement values. xUnit builds a new instance per test, so the constructor restarts
 * the demo scene before every test. The worked numbers below rely on its starting values, 100
 * player hp and 50 enemy hp.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    public RuleTests() => DemoScene.Start();

    [Fact]
    public void GridFitRejectsEdgesAndTakenCellsButNotTheItemsOwnCells()
    {
        ATB_Draggable sword = Item("Sword");
        // The sword starts at (0,0), and (8,0), (3,3) and (1,0) are refused. (7,1) is accepted
        // right after (7,2), the case where the new placement overlaps the sword's own cells.
        Assert.False(Grid.DropItemTo(8, 0, sword));
        Assert.False(Grid.DropItemTo(3, 3, sword));
        Assert.False(Grid.DropItemTo(1, 0, sword));
        Assert.True(Grid.DropItemTo(7, 2, sword));
        Assert.True(Grid.DropItemTo(7, 1, sword));
        Assert.Same(sword, Grid.inventoryXY[7, 1]);
        // These asserts check that cells outside the final placement are empty, including the
        // sword's start cell.
        Assert.Null(Grid.inventoryXY[7, 4]);
        Assert.Null(Grid.inventoryXY[0, 0]);
    }

    [Fact]
    public void SingleSlotSwapsItsItemBackIntoTheOtherSlot()
    {
        OpenInventory();
        // Builds a second single slot by hand: a child of the existing slot's parent, on the
        // inventory layer, with a collider. Its non-public externalLinks field is set through
        // reflection.
        GameObject go = new GameObject("Slot2") { layer = DemoScene.InventoryLayer };
        go.transform.SetParent(Slot.transform.parent, false);
        go.transform.localPosition = new Vector3(13, -1.5f, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(2, 3, 0.1f);
        ATB_Inventory slot2 = go.AddComponent<ATB_Inventory>();
        slot2.isSingleSlot = true;
        slot2.cornerMarkerTrans = go.transform;
        typeof(ATB_Inventory).GetField("externalLinks", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(slot2, L);
        ATB_Draggable sword = Item("Sword"), shield = Item("Shield");
        // The sword comes from cell (0,0) and the shield from (1,0).
        Drag(Cell(0, 0), Screen(Slot.transform.position));
        Drag(Cell(1, 0), Screen(slot2.transform.position));
        Assert.Same(sword, Slot.singleSlot);
        Assert.Same(shield, slot2.singleSlot);
        // Dropping onto an occupied slot swaps the items: the shield goes back to the first slot
        // and is reparented under it.
        Drag(Screen(Slot.transform.position), Screen(slot2.transform.position));
        Assert.Same(sword, slot2.singleSlot);
        Assert.Same(shield, Slot.singleSlot);
        Assert.Same(Slot.transform, shield.mainTrans.parent);
    }

    [Fact]
    public void FullInventoryThrowsThePickupBackOut()
    {
        // 33 potions leave no grid cell empty, which the next assert confirms.
        for (int i = 0; i < 33; i++) L.inventorySYS.CreateItem(DemoScene.potion);
        Assert.DoesNotContain(null, Grid.inventoryXY.Cast<ATB_Draggable>());
        ATB_Pickup world = GameObject.FindObjectsByType<ATB_Pickup>(FindObjectsSortMode.None).Single();
        // With no room, the pickup stays active in the world, and its draggable stays inactive and
        // out of the grid. A speed above 1 shows it was thrown out.
        L.inventorySYS.Pickup(world);
        Frames(1);
        Assert.True(world.gameObject.activeInHierarchy);
        Assert.False(world.draggable.gameObject.activeSelf);
        Assert.DoesNotContain(world.draggable, Grid.inventoryXY.Cast<ATB_Draggable>());
        Assert.True(world.rb.linearVelocity.magnitude > 1);
    }

    [Fact]
    public void GunFiresOnlyOnceTheCooldownHasSnappedToZero()
    {
        HAD_Player_Attack gun = Player.playerAttack;
        // The second tap lands while the cooldown remains, and enemy hp of 25 from 50 shows that
        // only one shot hit.
        Tap(Mouse.leftButton, 5);
        Tap(Mouse.leftButton);
        Assert.Equal(25, Enemy.hp);
        int frames = 0;
        while (gun.attackCooldown != 0 && frames++ < 30) Frames(1);
        Assert.False(Player.anim.GetBool("Attack"));
        Tap(Mouse.leftButton);
        Assert.Equal(0, Enemy.hp);
    }

    [Fact]
    public void BlockAbsorbsOnlyWhatStaminaPaysFor()
    {
        // Worked case: 50 stamina remains, and the block could take up to 30 of a 20 hit. At 10
        // stamina per point, 50 stamina buys only 5, so hp drops 15 to 85 and stamina reaches 0.
        DemoScene.unarmed.blockMax = 30;
        DemoScene.unarmed.blockStaminaCostMultiplier = 10;
        Player.playerAttack.blockChargedTime = 1;
        Player.SpendStamina(50);
        Player.SetBlock(true);
        Player.TakeDamage(20, 0, Vector3.zero);
        Assert.Equal(85, Player.hp);
        Assert.Equal(0, Player.stamina);
        Player.TakeDamage(20, 0, Vector3.zero, false);
        Assert.Equal(65, Player.hp);
    }

    [Fact]
    public void DamageUnderOneWholePointIsDropped()
    {
        // 0.9 is below one whole point, so hp, the hit effect and the damage text all stay
        // untouched.
        Player.TakeDamage(0.9f, 0, Vector3.zero);
        Assert.Equal(100, Player.hp);
        Assert.False(Player.player.isHitEffectOn);
        Assert.Empty(DemoScene.texts.textDataFP.activeS);
    }

    [Fact]
    public void KnockbackIgnoresOneVelocityChangeInsideTheWindow()
    {
        // The hit opens a window in which one velocity change, here 20 upward, is ignored and the
        // flag cleared. The following drop of 20 then costs 19 hp.
        Enemy.TakeDamage(1, 1, Vector3.up);
        Enemy.mainRB.linearVelocity = new Vector3(0, 20, 0);
        Enemy.FixedVelocityChange();
        Assert.Equal(49, Enemy.hp);
        Assert.False(Enemy.isVelocityChangeIgnoreNext);
        Enemy.mainRB.linearVelocity = Vector3.zero;
        Enemy.FixedVelocityChange();
        Assert.Equal(49 - 19, Enemy.hp);
        // After 30 frames the window has closed, so a fresh change counts again.
        Enemy.TakeDamage(1, 1, Vector3.up);
        Frames(30);
        Enemy.mainRB.linearVelocity = new Vector3(0, 20, 0);
        Enemy.FixedVelocityChange();
        Assert.True(Enemy.hp < 29);
        Assert.False(Enemy.isVelocityChangeIgnoreNext);
    }

    [Fact]
    public void MeleeTakesTheBestScoredLivingTargetInRangeAndAngle()
    {
        L.inventorySYS.Equip(Item("Sword"));
        HAD_Creature Spawn(Vector3 at) => Object.Instantiate(DemoScene.enemyPrefab, at, Quaternion.identity);
        // Only best is alive and within both range and angle, so it goes from 50 to 20 hp. The
        // swing costs 10 of 100 stamina.
        HAD_Creature far = Spawn(new Vector3(0, 0, 2)), best = Spawn(new Vector3(0.3f, 0, 1)), dead = Spawn(new Vector3(0, 0, 0.6f)), wide = Spawn(new Vector3(-1.5f, 0, 0.5f));
        dead.isDead = true;
        Player.Attack(null);
        Assert.Equal(20, best.hp);
        Assert.True(new[] { far, dead, wide, Enemy }.All(e => e.hp == 50));
        Assert.Equal(90, Player.stamina);
    }

    [Fact]
    public void LowStaminaSlowsSprintButNotWalk()
    {
        // With 10 stamina left, walking still gives 0.5 forward input, while sprinting reaches
        // only about 0.52.
        Player.SpendStamina(90);
        Keys.wKey.Set(true);
        Frames(1);
        Assert.Equal(0.5f, Player.player.legs.moveInput.z, 2);
        Keys.shiftKey.Set(true);
        Frames(1);
        Assert.Equal(0.52f, Player.player.legs.moveInput.z, 1);
    }

    [Fact]
    public void DropTableRollsEachItemsChance()
    {
        SO_DropTable table = ScriptableObject.CreateInstance<SO_DropTable>();
        table.externalLinks = L;
        // Chance 0 never drops and chance 1 always does. Filtering out world items leaves just
        // this drop, placed at the given point.
        table.dropS.Add(new SO_DropTable.DropItem { item = DemoScene.sword, chance = 0 });
        table.dropS.Add(new SO_DropTable.DropItem { item = DemoScene.shield, chance = 1 });
        table.Drop(new Vector3(2, 1, 2));
        ATB_Pickup[] drops = GameObject.FindObjectsByType<ATB_Pickup>(FindObjectsSortMode.None).Where(p => !p.isWorldItem).ToArray();
        Assert.Equal(DemoScene.shield, drops.Single().draggable.itemSO);
        Assert.Equal(new Vector3(2, 1, 2), drops.Single().mainTrans.position);
    }

    [Fact]
    public void CombatTurnsToThePlayerBacksOffWhenCloseAndAvoidsOtherEnemies()
    {
        HAD_Enemy_Move move = Enemy.enemyMove;
        // Zero randomness and a fixed 1.5 avoidance range make the stick values predictable enough
        // to assert.
        move.moveRandomness = move.moveRandomStop = 0;
        move.enemyAvoidanceRangeMinMax = new Vector2(1.5f, 1.5f);
        move.Initialize();
        Player.mainRB.position = new Vector3(0, 0, 15);
        Frames(3);
        Assert.Equal(HAD_Enemy_Move.MoveState.Combat, move.moveState);
        Assert.True(move.movementStick.z > 0.1f);
        Frames(30);
        Vector3 toPlayer = Player.mainRB.position - Enemy.mainRB.position;
        toPlayer.y = 0;
        Assert.True(Vector3.Angle(Enemy.mainTrans.forward, toPlayer) < 10);
        // A neighbour spawned nearby gives negative x avoidance. Once moved 1.8 away along x,
        // beyond the 1.5 range, it gives none.
        HAD_Creature other = Object.Instantiate(DemoScene.enemyPrefab, new Vector3(0.5f, 0, 16), Quaternion.identity);
        Frames(1);
        Assert.True(move.movementEnemyAvoidance.x < -0.1f);
        other.mainRB.position = Enemy.mainRB.position + new Vector3(1.8f, 0, 0);
        Frames(1);
        Assert.Equal(Vector3.zero, move.movementEnemyAvoidance);
    }
}
