/*
 * Builds the demo's assets and its single scene in code, then loads that scene and runs one frame.
 * Start fills the shared SO_ExternalLinks settings, makes the item templates, the damage-text
 * asset, the input actions and a drop table, and makes a draggable-item template and an enemy
 * template that it hands to EngineHost.MarkAsset. It then registers Build as the scene's builder.
 * Build creates the scene's objects and wires each component to its neighbours and to the shared
 * links, as inspector references would be. Fields that the scene's scripts keep private are filled
 * through reflection by name.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using ItemType = SO_ItemTemplate.ItemType;
using GearType = SO_ItemTemplate.GearType;

/// <summary>
/// The host's part: the assets and the one scene (build index 0) built in code and linked as the
/// inspector would link them. No game logic lives here.
/// </summary>
public static class DemoScene
{
    /// <summary>
    /// Layer indices are used both as GameObject.layer values and as bit positions in masks, so 1
    /// &lt;&lt; ItemLayer is 1 &lt;&lt; 15 = 32768.
    /// </summary>
    public const int GroundLayer = 8, PlayerLayer = 9, EnemyLayer = 10, PickupLayer = 11, InventoryLayer = 13, ButtonLayer = 14, ItemLayer = 15;

    /// <summary>
    /// Start fills these and Build and Program.Show read them; being static, they stay reachable
    /// each time Build runs.
    /// </summary>
    public static SO_ExternalLinks links;
    public static SO_ItemTemplate sword, shield, potion, unarmed, claws;
    public static ATB_SO_Text texts;
    public static HAD_Creature enemyPrefab;
    /// <summary>
    /// Start fills these and Build passes them on: jump goes to the player's legs, and enemyHit and
    /// drops go to each enemy that Enemy makes.
    /// </summary>
    static InputActionReference jump;
    static HAD_SO_AnimEventData enemyHit;
    static SO_DropTable drops;

    /// <summary>Makes the assets, registers the scene and loads it through one frame.</summary>
    public static void Start(int seed = 1)
    {
        EngineHost.Reset();
        // A fixed seed makes every Random draw repeat from run to run, including the rolls in
        // SO_DropTable.Drop.
        Random.InitState(seed);
        // The inventory, button and item layers ignore all 32 layers, themselves included, so
        // their colliders take part in no physical contact; raycasts with inventoryMask or
        // uiClickMask still hit them.
        foreach (int layer in new[] { InventoryLayer, ButtonLayer, ItemLayer })
            for (int other = 0; other < 32; other++) Physics.IgnoreLayerCollision(layer, other);
        // Pickups and the player never collide, so walking into a dropped item does not shove it.
        Physics.IgnoreLayerCollision(PickupLayer, PlayerLayer);

        links = ScriptableObject.CreateInstance<SO_ExternalLinks>();
        links.inventoryItemBGMaterial = new Material { name = "ItemBG" };
        links.inventoryItemEquippedMaterial = new Material { name = "ItemEquipped" };
        links.draggableDistanceFromCamera = 0.9f;
        links.draggableZDepthMinMax = new Vector2(-0.5f, -1);
        links.inventoryItemDepthOffset = -0.1f;
        links.inventoryRayDistance = 5;
        // inventoryMask is 1 << 13 = 8192; uiClickMask adds the button and item bits, 16384 +
        // 32768 = 49152.
        links.inventoryMask = 1 << InventoryLayer;
        links.uiClickMask = (1 << ButtonLayer) | (1 << ItemLayer);
        links.inventoryCameraRotMultiplier = 0.2f;
        links.pickupRayRadius = 0.2f;
        links.pickupRayDistance = 4;
        links.pickupLayerMask = 1 << PickupLayer;
        links.pickupDistance = 3;
        links.pickupDropForceMinMax = new Vector2(1, 4);
        links.dropTorqueMax = new Vector3(2, 2, 2);
        links.inventoryFullDropDirectionLerp = 0.3f;
        links.inventoryFullDropForceMinMax = new Vector2(2, 4);
        links.inventoryFullDropTorqueMax = new Vector3(2, 2, 2);
        links.enemyAnimationSpeedMultiplier = 1;
        links.enemyMoveStateActivationDistance = 14;
        links.enemyAvoidanceOffsetMultiplier = 1;
        links.velocityChangeIgnoreTimeMax = 0.5f;
        // Keyframe(time, value) gives flat tangents, so the curve eases from 1 at 0 to 2 at 20,
        // passes 1.5 at 10 and holds 2 past 20.
        links.velocityChangeVelocityMultiplierCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(20, 2));

        // The arguments after the gear type are the inventory width and height in cells, the
        // attack damage and the attack range. Sword fills a 1 x 3 column and, because Item copies
        // damage into blockMax, it blocks up to 30.
        sword = Item("Sword", ItemType.Gear, GearType.MainHand, 1, 3, 30, 2.5f);
        shield = Item("Shield", ItemType.Gear, GearType.OffHand, 2, 2, 10, 1.5f);
        potion = Item("Potion", ItemType.Consumable, GearType.None, 1, 1, 0, 0);
        // Unarmed and Claws have ItemType.None, which every inventory accepts; Unarmed is the
        // player's bare-hand template and Claws the enemy's.
        unarmed = Item("Unarmed", ItemType.None, GearType.Hand, 1, 1, 5, 1.5f);
        claws = Item("Claws", ItemType.None, GearType.None, 1, 1, 20, 2.2f);
        // These override Item's defaults of 60 degrees, 10 stamina and 0.1 force for the enemy's
        // attack.
        claws.attackAngleMax = 90;
        claws.attackStaminaCost = 0;
        claws.attackForceMultiplier = 0.2f;

        texts = ScriptableObject.CreateInstance<ATB_SO_Text>();
        texts.gravity = new Vector3(0, -2, 0);
        texts.sizeByLifeTimeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1));
        texts.sizeRandomness = new Vector2(0.9f, 1.1f);
        texts.sizeMultiplier = 0.02f;
        texts.lifeTimeMax = 1;
        texts.velocityUP = new Vector2(1, 2);
        texts.velocitySideways = new Vector2(-1, 1);
        texts.velocityForward = new Vector2(-0.5f, 0.5f);
        texts.targetVelocityMultiplier = 0.5f;
        texts.velocityDrag = 0.5f;
        // The text prefab is built inactive and marked as an asset; texts.textDataFP takes it as
        // its prefab, and Program.Show lists that pool's activeS entries.
        GameObject textGO = Make("DamageText", null, Vector3.zero);
        ATB_Text_Data textData = textGO.AddComponent<ATB_Text_Data>();
        textData.go = textGO;
        textData.text = textGO.AddComponent<TextMeshPro>();
        textData.trans = textGO.transform;
        textGO.SetActive(false);
        EngineHost.MarkAsset(textGO);
        texts.textDataFP.prefab = textData;

        // Space drives jumping through the legs' inputActionJump field, which Build sets.
        jump = InputActionReference.Create(new InputAction("Jump", "<Keyboard>/space"));
        // Tab opens the inventory, as a PlayerInput event wired to Setup(true) would.
        InputAction tab = new InputAction("Inventory", "<Keyboard>/tab");
        // links is read when Tab fires rather than captured here, so the call reaches whichever
        // inventory system the running scene has published; the ?. leaves Tab doing nothing while
        // none is set.
        tab.started += _ => links.inventorySYS?.Setup(true);
        tab.Enable();

        enemyHit = ScriptableObject.CreateInstance<HAD_SO_AnimEventData>();
        enemyHit.direction = Vector3.forward;
        drops = ScriptableObject.CreateInstance<SO_DropTable>();
        // The potion's chance of 1 is the top of DropItem's 0-to-1 range; Drop skips an entry only
        // when Random.value is at or above its chance.
        drops.dropS.Add(new SO_DropTable.DropItem { item = potion, chance = 1 });
        // Drop instantiates externalLinks.draggablePrefab and throws it through
        // externalLinks.inventorySYS, so the table needs these links.
        drops.externalLinks = links;

        // Both templates are made before the scene exists: SO_DropTable.Drop copies the draggable
        // one, and HAD_DevCheats gets enemyPrefab to spawn from. Build makes its own enemy and
        // world item separately.
        links.draggablePrefab = Draggable(null);
        EngineHost.MarkAsset(links.draggablePrefab.gameObject);
        enemyPrefab = Enemy(Vector3.zero);
        EngineHost.MarkAsset(enemyPrefab.gameObject);

        // Build is registered as the builder of the scene named Main; loading build index 0 then
        // asks for it, and Frame advances one frame.
        EngineHost.AddScene("Main", Build);
        SceneManager.LoadScene(0);
        EngineHost.Frame();
    }

    /// <summary>
    /// Builds the scene: only objects made here belong to it, while every asset comes from the
    /// static fields that Start filled.
    /// </summary>
    static void Build()
    {
        GameObject manager = Make("GameManager", null, Vector3.zero);
        CAB_AIGM aigm = manager.AddComponent<CAB_AIGM>();
        aigm.deathTimeLenth = 2;
        aigm.externalLinks = links;
        // The ending screen starts hidden; CAB_AIGM.EndingStart switches it on.
        aigm.endingScreenGO = Make("EndingScreen", manager.transform, Vector3.zero);
        aigm.endingScreenGO.SetActive(false);
        CAB_Ending ending = manager.AddComponent<CAB_Ending>();
        ending.aigm = aigm;

        // The ground box is centered half a metre down, so its top face is at y = 0. The step's
        // 0.3 m box rests on it, the same height as legs.heightToesOffset below.
        Box(Make("Ground", null, Vector3.zero, GroundLayer), new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
        Box(Make("Step", null, new Vector3(-3, 0, 3), GroundLayer), new Vector3(0, 0.15f, 0), new Vector3(2, 0.3f, 2));

        // PLAYER
        GameObject body = Make("Player", null, Vector3.zero, PlayerLayer);
        Rigidbody rb = body.AddComponent<Rigidbody>();
        // The body's box spans y 0.6 to 1.6 above its origin, leaving the lowest 0.6 m without a
        // collider. Foot rays cast from the body's transform with feetRayMask, which holds only
        // the ground layer.
        Box(body, new Vector3(0, 1.1f, 0), new Vector3(0.5f, 1, 0.5f));
        HAD_Creature creature = body.AddComponent<HAD_Creature>();
        DFF_Creature_Legs legs = body.AddComponent<DFF_Creature_Legs>();
        DFF_Player player = body.AddComponent<DFF_Player>();
        HAD_Player_Attack gun = body.AddComponent<HAD_Player_Attack>();
        ATB_DragSYS dragSYS = body.AddComponent<ATB_DragSYS>();
        ATB_InventorySYS inventorySYS = body.AddComponent<ATB_InventorySYS>();
        Animator anim = body.AddComponent<Animator>();
        // The animator starts on the unarmed template's controller; Show prints the current
        // controller's name.
        anim.runtimeAnimatorController = unarmed.animController;
        anim.AddEvent("Attack0", "Attack");
        Transform eye = Make("Eye", body.transform, new Vector3(0, 1.6f, 0)).transform;
        // dragSYS keeps externalLinks private, so it goes through the reflective Set, while the
        // other components expose the field publicly.
        Set(dragSYS, "externalLinks", links);

        creature.isPlayer = true;
        creature.hpMax = 100;
        creature.staminaMax = 100;
        creature.staminaRegen = 5;
        creature.height = 1.8f;
        creature.velocityChangeVelocityThreshold = 8;
        creature.attackSO = unarmed;
        creature.blockSO = unarmed;
        creature.anim = anim;
        creature.attackIDS = new[] { "Attack0", "Attack1", "Attack2" };
        // creature.player and creature.playerAttack point back at components on the same body, so
        // creature, legs, player and gun can all reach one another.
        creature.player = player;
        creature.playerAttack = gun;
        creature.mainTrans = body.transform;
        creature.mainRB = rb;
        creature.externalLinks = links;
        creature.damageTextSO = texts;

        legs.staminaCostWalk = 1;
        legs.staminaCostSprint = 15;
        legs.staminaCostJump = 10;
        // Each curve runs from its first value at 0 to 1 at 0.5 and holds 1 past that; the move
        // curve, for example, gives 0.4 at 0 and 1 at 0.5 and above.
        legs.staminaReducedMoveCurve = new AnimationCurve(new Keyframe(0, 0.4f), new Keyframe(0.5f, 1));
        legs.staminaReducedAnimSpeedCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.5f, 1));
        legs.staminaReducedDamageCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.5f, 1));
        legs.staminaReducedJumpLerp = 0.5f;
        legs.speedWalkMultiplier = 0.5f;
        legs.speedBackwardsMultiplier = 0.5f;
        legs.moveVelocityMax = 6;
        legs.fullMass = 1;
        legs.gravity = Physics.gravity;
        legs.groundFriction = 1.5f;
        legs.airFriction = 0.2f;
        legs.jumpMaxVelocity = 5;
        legs.jumpVelocity = 5;
        legs.jumpNegationMultiplier = 2;
        legs.jumpButtonTimeLimit = 0.2f;
        legs.feetRaycastTrans = body.transform;
        legs.feetRayMask = 1 << GroundLayer;
        legs.heightToesOffset = 0.3f;
        legs.heightForceMultiplier = 0.5f;
        legs.inputActionJump = jump;
        legs.mainRB = rb;
        legs.mainTrans = body.transform;
        legs.eyeCenter = eye;
        legs.creature = creature;
        legs.externalLinks = links;

        gun.attackTime = 0.3f;
        // Shots hit only enemies and ground: (1 << 10) | (1 << 8) = 1280.
        gun.bulletRayMask = (1 << EnemyLayer) | (1 << GroundLayer);
        gun.gunDamage = 25;
        gun.gunForce = 0.2f;
        gun.attackChargeMinMax = new Vector2(0, 1);
        gun.creature = creature;
        gun.externalLinks = links;

        // CAMERA: a rig under a holder that does not turn with the body
        Transform rig = Make("CameraRig", Make("CameraHolder", null, Vector3.zero).transform, new Vector3(0, 1.6f, 0)).transform;
        // player.mainTrans is the rig, not the body, so Show reports the rig's yaw and pitch next
        // to the body's own yaw.
        player.mainTrans = rig;
        player.mainCam = rig.gameObject.AddComponent<Camera>();
        player.headTargetTrans = eye;
        player.cameraDeltaMultiplierXY = new Vector2(10, 10);
        player.cameraRotDirMultiplierXY = new Vector2(1, -1);
        player.cameraRotYMinMax = new Vector2(-80, 80);
        // The UI pieces hang under the rig one metre ahead (z = 1), so they move with the view;
        // Show reads each bar's localScale.x as its fill.
        player.uiHPTrans = Make("HPBar", rig, new Vector3(-0.6f, -0.5f, 1)).transform;
        player.uiStaminaTrans = Make("StaminaBar", rig, new Vector3(-0.6f, -0.55f, 1)).transform;
        player.uiAimDotGO = Make("AimDot", rig, new Vector3(0, 0, 1));
        player.uiPickupTextGO = Make("PickupPrompt", rig, new Vector3(0, -0.1f, 1));
        player.uiPickupTextGO.SetActive(false);
        // The overlays start as fully transparent red (alpha 0), and hitEffectPowerS holds one
        // entry per renderer.
        player.hitEffectRendS = new[] { Overlay("HitEffectA", rig), Overlay("HitEffectB", rig) };
        player.hitEffectPowerS = new float[2];
        player.creature = creature;
        player.dragSYS = dragSYS;
        player.inventorySYS = inventorySYS;
        player.externalLinks = links;
        player.legs = legs;
        gun.rayStartTrans = rig;

        inventorySYS.weaponMainHandGO = Make("WeaponMainHand", rig, new Vector3(0.3f, -0.3f, 0.5f));
        inventorySYS.weaponMainHandMesh = inventorySYS.weaponMainHandGO.AddComponent<MeshFilter>();
        inventorySYS.weaponOffHandGO = Make("WeaponOffHand", rig, new Vector3(-0.3f, -0.3f, 0.5f));
        inventorySYS.weaponOffHandMesh = inventorySYS.weaponOffHandGO.AddComponent<MeshFilter>();
        // The chained assignment starts both hands on the unarmed template's world mesh.
        inventorySYS.weaponMainHandMesh.mesh = inventorySYS.weaponOffHandMesh.mesh = unarmed.worldMesh;
        inventorySYS.unarmedSO = unarmed;
        inventorySYS.externalLinks = links;
        inventorySYS.createItemS = new[] { sword, shield };

        // INVENTORY PANEL: 8 x 5 cells of one unit, a tenth of a metre each, one metre ahead
        GameObject panel = Make("Inventory", rig, new Vector3(-0.4f, 0.3f, 1), InventoryLayer);
        // With a scale of 0.1, each local unit is 0.1 m, so the 8 x 5 collider below measures 0.8
        // m by 0.5 m.
        panel.transform.localScale = Vector3.one * 0.1f;
        // Centered at (4, -2.5), the box spans local x 0 to 8 and y 0 to -5. The panel's origin,
        // which Inventory uses as the corner marker, is therefore its top-left corner.
        Box(panel, new Vector3(4, -2.5f, 0), new Vector3(8, 5, 0.1f));
        inventorySYS.inventory = Inventory(panel, ItemType.None, 8, 5);
        // The single slot sits to the right of the grid, spanning the panel's local x 9 to 11 and
        // y 0 to -3; its own origin is the center of its box, not a corner.
        GameObject slot = Make("Slot", panel.transform, new Vector3(10, -1.5f, 0), InventoryLayer);
        Box(slot, Vector3.zero, new Vector3(2, 3, 0.1f));
        // With zero width and height, this inventory works as a single slot, limited to Gear of
        // GearType.MainHand.
        ATB_Inventory single = Inventory(slot, ItemType.Gear, 0, 0);
        single.isSingleSlot = true;
        single.singleSlotGearType = GearType.MainHand;
        // Both buttons sit below the slot in the panel's local units; Close calls Setup(false),
        // the counterpart of Tab's Setup(true).
        Button(panel.transform, "CloseButton", new Vector3(10, -4, 0), () => inventorySYS.Setup(false));
        Button(panel.transform, "EndButton", new Vector3(11.5f, -4, 0), ending.StartEnd);

        // WORLD ITEM: a pickup a few metres ahead, its draggable riding under it
        ATB_Draggable worldItem = Draggable(potion);
        ATB_Pickup pickup = worldItem.pickup;
        pickup.isWorldItem = true;
        // The pickup leaves the draggable's hierarchy and takes the draggable under it instead, so
        // in the world the pickup carries the inventory item rather than the reverse.
        pickup.mainTrans.parent = null;
        // A height of y = 0.15 is half the pickup's 0.3 m box, so the pickup rests on the ground
        // at y = 0. From the eye at (0, 1.6, 0) it lies about 6.5 m away, beyond pickupRayDistance
        // 4.
        pickup.mainTrans.position = new Vector3(0, 0.15f, 6.3f);
        worldItem.mainTrans.parent = pickup.mainTrans;
        // Only the pickup is active. Show lists a draggable only while it is in an inventory or
        // being dragged, so this one does not appear there.
        worldItem.gameObject.SetActive(false);
        pickup.gameObject.SetActive(true);

        // The enemy starts 16 m from the player, beyond both
        // links.enemyMoveStateActivationDistance (14) and its moveAggroDistanceEnter (8).
        Enemy(new Vector3(0, 0, 16));

        HAD_DevCheats cheats = manager.AddComponent<HAD_DevCheats>();
        // The cheats get the enemy template to spawn copies from, and they get the player's legs.
        cheats.enemyPrefabs = new[] { enemyPrefab };
        cheats.spawnDistance = 5;
        cheats.spawnHeight = 4;
        cheats.flightForce = 20;
        cheats.playerLegs = legs;
        cheats.externalLinks = links;
    }

    /// <summary>
    /// Builds one item template. Fields not passed in get the same values for every item, and
    /// blockMax takes the attack damage.
    /// </summary>
    static SO_ItemTemplate Item(string name, ItemType type, GearType gear, int width, int height, float damage, float range)
    {
        SO_ItemTemplate item = ScriptableObject.CreateInstance<SO_ItemTemplate>();
        item.name = item.itemName = name;
        item.itemType = type;
        item.gearType = gear;
        item.inventoryMesh = new Mesh { name = name + "Icon" };
        item.worldMesh = new Mesh { name = name + "Mesh" };
        item.inventoryWidth = width;
        item.inventoryHeight = height;
        item.inventoryScale = Vector3.one * 0.8f;
        item.animController = new RuntimeAnimatorController { name = name + "Controller" };
        item.attackStaminaCost = 10;
        item.attackDistanceMax = range;
        item.attackAngleMax = 60;
        item.attackDamage = damage;
        item.attackForceMultiplier = 0.1f;
        item.blockHoldStaminaCost = 2;
        item.blockMax = damage;
        item.blockMaxMultiplier = 1;
        item.blockStaminaCostMultiplier = 1;
        return item;
    }

    /// <summary>An inventory item (layer 15) with its background, icon and, switched off, its world pickup.</summary>
    static ATB_Draggable Draggable(SO_ItemTemplate item)
    {
        // The root is on the item layer so UI clicks can reach it. The pickup child is on the
        // pickup layer and stays inactive until a caller such as Build switches it on.
        GameObject root = Make("Draggable", null, Vector3.zero, ItemLayer);
        BoxCollider col = Box(root, Vector3.zero, new Vector3(1, 1, 0.2f));
        GameObject bg = Make("BG", root.transform, Vector3.zero);
        GameObject icon = Make("Item", root.transform, Vector3.zero);
        GameObject pickupGO = Make("Pickup", root.transform, Vector3.zero, PickupLayer);
        Box(pickupGO, Vector3.zero, Vector3.one * 0.3f);
        ATB_Pickup pickup = pickupGO.AddComponent<ATB_Pickup>();
        pickup.rb = pickupGO.AddComponent<Rigidbody>();
        pickup.mainTrans = pickupGO.transform;
        pickup.centerMarker = Make("Center", pickupGO.transform, Vector3.zero).transform;
        pickup.meshFilter = pickupGO.AddComponent<MeshFilter>();
        pickup.externalLinks = links;
        pickupGO.SetActive(false);

        ATB_Draggable draggable = root.AddComponent<ATB_Draggable>();
        draggable.itemSO = item;
        draggable.pickup = pickup;
        draggable.mainTrans = root.transform;
        draggable.col = col;
        draggable.bgTrans = bg.transform;
        draggable.bgRend = bg.AddComponent<MeshRenderer>();
        draggable.bgRend.material = links.inventoryItemBGMaterial;
        draggable.itemTrans = icon.transform;
        draggable.meshFilter = icon.AddComponent<MeshFilter>();
        Set(draggable, "externalLinks", links);
        // Pickup and draggable refer to each other, so each can reach the other.
        pickup.draggable = draggable;
        return draggable;
    }

    /// <summary>
    /// Builds one enemy at a world position; Start calls it once for the template and Build once
    /// for the scene's enemy.
    /// </summary>
    static HAD_Creature Enemy(Vector3 position)
    {
        GameObject body = Make("Enemy", null, position, EnemyLayer);
        Rigidbody rb = body.AddComponent<Rigidbody>();
        rb.mass = 2;
        HAD_Creature creature = body.AddComponent<HAD_Creature>();
        HAD_Enemy_Move move = body.AddComponent<HAD_Enemy_Move>();
        Animator anim = body.AddComponent<Animator>();
        anim.AddEvent("Attack", "Attack", enemyHit);
        anim.AddEvent("Death", "FinalDeath");

        creature.hpMax = 50;
        creature.staminaMax = 50;
        creature.staminaRegen = 5;
        creature.height = 1.8f;
        creature.velocityChangeVelocityThreshold = 8;
        creature.attackSO = claws;
        creature.blockSO = claws;
        creature.anim = anim;
        creature.attackIDS = new[] { "Attack" };
        creature.enemyMove = move;
        creature.dropTable = drops;
        creature.mainTrans = body.transform;
        creature.mainRB = rb;
        // Three boxes sit on child objects. colMain stands 1.8 m tall from the feet, colCreature
        // is a 0.4 m cube at head height slightly forward, and colDead lies flat, 1.8 m long on z,
        // and is switched off.
        creature.colMain = Box(Make("ColMain", body.transform, Vector3.zero, EnemyLayer), new Vector3(0, 0.9f, 0), new Vector3(0.6f, 1.8f, 0.6f));
        creature.colCreature = Box(Make("ColCreature", body.transform, Vector3.zero, EnemyLayer), new Vector3(0, 1.5f, 0.2f), Vector3.one * 0.4f);
        creature.colDead = Box(Make("ColDead", body.transform, Vector3.zero, EnemyLayer), new Vector3(0, 0.2f, 0), new Vector3(0.6f, 0.4f, 1.8f));
        creature.colDead.gameObject.SetActive(false);
        // The only object in disableOnDeathS is the empty Claws child.
        creature.disableOnDeathS = new[] { Make("Claws", body.transform, Vector3.zero) };
        creature.externalLinks = links;
        creature.damageTextSO = texts;

        move.moveState = HAD_Enemy_Move.MoveState.Off;
        move.moveStateStored = HAD_Enemy_Move.MoveState.Idle;
        move.moveAggroDistanceEnter = 8;
        move.moveAggroDistanceExit = 14;
        move.attackTimerMinMax = new Vector2(0.5f, 1);
        move.speedWalk = 2;
        move.speedSprint = 4;
        move.frictionLerp = 0.2f;
        move.rotationLerp = 6;
        move.fightDistanceMinMax = new Vector2(1.2f, 1.8f);
        move.enemyAvoidanceRangeMinMax = new Vector2(1, 1.5f);
        move.moveRandomness = 0.5f;
        move.moveTypeChangeCooldownMinMax = new Vector2(1, 3);
        move.moveRandomDirectionMultiplier = 0.5f;
        move.moveRandomStop = 0.3f;
        move.smoothedMovementStickLerp = 5;
        move.moveAnimationSpeedMultiplier = 1;
        move.creature = creature;
        move.rb = rb;
        move.mainTrans = body.transform;
        move.anim = anim;
        move.externalLinks = links;
        return creature;
    }

    /// <summary>
    /// Adds an inventory to go, using go's own transform as the corner; width and height count
    /// cells of slotSize 1 in go's local units.
    /// </summary>
    static ATB_Inventory Inventory(GameObject go, ItemType type, int width, int height)
    {
        ATB_Inventory inventory = go.AddComponent<ATB_Inventory>();
        inventory.itemType = type;
        // The corner marker is the inventory's own transform.
        inventory.cornerMarkerTrans = go.transform;
        Set(inventory, "inventoryWidth", width);
        Set(inventory, "inventoryHeight", height);
        Set(inventory, "slotSize", 1f);
        Set(inventory, "externalLinks", links);
        return inventory;
    }

    /// <summary>
    /// Makes a 1 x 1 clickable box on the button layer and adds onPress as a listener to the
    /// button's private onPress UnityEvent, which it reaches through reflection.
    /// </summary>
    static void Button(Transform parent, string name, Vector3 position, UnityAction onPress)
    {
        GameObject go = Make(name, parent, position, ButtonLayer);
        Box(go, Vector3.zero, new Vector3(1, 1, 0.1f));
        ATB_Button button = go.AddComponent<ATB_Button>();
        ((UnityEvent)typeof(ATB_Button).GetField("onPress", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button)).AddListener(onPress);
    }

    static SpriteRenderer Overlay(string name, Transform parent)
    {
        // The overlay sits half a metre ahead of the rig, nearer than the UI pieces at one metre.
        SpriteRenderer rend = Make(name, parent, new Vector3(0, 0, 0.5f)).AddComponent<SpriteRenderer>();
        rend.color = new Color(1, 0, 0, 0);
        return rend;
    }

    /// <summary>
    /// Creates a named object on the given layer. With a parent, SetParent(parent, false) keeps
    /// local values, so localPosition is in the parent's space; without one, it is the world
    /// position.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer = 0)
    {
        GameObject go = new GameObject(name) { layer = layer };
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Returns the collider so that callers such as Enemy and Draggable can keep it.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
