/*
 * Tests the NPC in a small town built by Town: walking between points, sleeping in a house with
 * limited slots, fleeing and dying when hit, and talking with the player. Nights and days are
 * started directly through WorldManager.Instance, and talks by sending trigger messages with the
 * player's collider.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class NpcTests : SceneTest
{
    PlayerMovement player;
    GameObject social;
    NightHouse house;

    // Points near the NPC on either side and one far off, a house, the player at the origin
    NPC Town(int capacity = 1)
    {
        // Every point has a fixed 1 s wait; with the NPC at x 2, the points at z 4 and z -4 lie
        // about 4.5 away.
        var world = MainScene.Make("World");
        world.With<WorldManager>();
        world.With<PlayerStats>();
        world.With<ScoreManager>();
        world.With<PointManager>();
        social = MainScene.Make("Social");
        world.With<UIManager>(("socialPanel", social));
        foreach (var z in new[] { 4, -4, 40 })
            MainScene.Make("Point", 0, z).With<Point>(("minWaitTime", 1f), ("maxWaitTime", 1f));
        house = MainScene.Make("House", 10, 0).With<NightHouse>(("capacity", capacity));
        var go = MainScene.Make("Player");
        go.tag = "Player";
        player = go.With<PlayerMovement>();
        var npc = MainScene.Make("NPC", 2, 0).With<NPC>();
        MainScene.Activate();
        // The social panel is hidden only after activation, so a talk shows by turning it on; the
        // short run plays a first frame.
        social.SetActive(false);
        MainScene.Run(0.1f);
        return npc;
    }

    /// <summary>
    /// After 2 s the NPC stands at a near point, |z| 4, and once its 1 s wait is over it has moved
    /// on.
    /// </summary>
    [Fact]
    public void NpcWalksToANearPointWaitsThereAndGoesOn()
    {
        var npc = Town();
        MainScene.Run(2f);
        var at = npc.transform.position;
        Assert.Equal(4f, Math.Abs(at.z), 3);
        MainScene.Run(1f);
        Assert.NotEqual(at, npc.transform.position);
    }

    /// <summary>
    /// The house holds one, so it must be free again after the day for the NPC to return the next
    /// night.
    /// </summary>
    [Fact]
    public void NpcSleepsInAFreeHouseAndTheHouseIsFreeAgainNextNight()
    {
        var npc = Town();
        WorldManager.Instance.StartNight();
        MainScene.Run(4f);
        Assert.Equal(house.transform.position, npc.transform.position);
        WorldManager.Instance.StartDay();
        MainScene.Run(1f);
        Assert.NotEqual(house.transform.position, npc.transform.position);
        WorldManager.Instance.StartNight();
        MainScene.Run(5f);
        Assert.Equal(house.transform.position, npc.transform.position);
    }

    /// <summary>
    /// With capacity 0, the NPC logs that it found no free house and is not at the house after 4 s.
    /// </summary>
    [Fact]
    public void NpcFindingNoFreeHouseSaysSoAndStaysOut()
    {
        var npc = Town(capacity: 0);
        string log = Log(() =>
        {
            WorldManager.Instance.StartNight();
            MainScene.Run(4f);
        });
        Assert.Contains("NPC didn't find a free house.", log);
        Assert.NotEqual(house.transform.position, npc.transform.position);
    }

    /// <summary>
    /// Four hits of 1 bring hp 4 to zero. With dangerDuration set to 1 s, the first hit makes the
    /// NPC flee more than 1 unit further from the player, and it is back to Classic by 1.5 s. A
    /// talk follows the second hit and a night the third. The fourth hit destroys the NPC in the
    /// house, frees the slot and counts one kill.
    /// </summary>
    [Fact]
    public void HitNpcRunsAwayThenWalksAgainAndDiesAtZeroHp()
    {
        var npc = Town();
        npc.hp = 4;
        Engine.Set(npc, "dangerDuration", 1f);
        float before = Vector3.Distance(npc.transform.position, player.transform.position);
        npc.GetDamage(player.transform, 1);
        MainScene.Run(0.5f);
        Assert.Equal(NPCState.Danger, npc.state);
        Assert.True(Vector3.Distance(npc.transform.position, player.transform.position) > before + 1);
        MainScene.Run(1f);
        Assert.Equal(NPCState.Classic, npc.state);
        // A talk or the night stopped the danger timer, and the NPC fled for ever
        var collider = player.GetComponent<Collider>();
        npc.GetDamage(player.transform, 1);
        npc.gameObject.SendMessage("OnTriggerEnter", collider);
        npc.gameObject.SendMessage("OnTriggerExit", collider);
        MainScene.Run(1.5f);
        Assert.Equal(NPCState.Classic, npc.state);
        npc.GetDamage(player.transform, 1);
        WorldManager.Instance.StartNight();
        MainScene.Run(8f);
        Assert.Equal(house.transform.position, npc.transform.position);
        Assert.False(house.HasFreeSlot);
        npc.GetDamage(player.transform, 1);
        Assert.True(npc == null);
        Assert.True(house.HasFreeSlot);
        Assert.Equal(1, PlayerStats.Instance.Kills);
    }

    /// <summary>
    /// A daytime meeting shows the social panel and stops both the player and the NavMeshAgent; the
    /// exit undoes all three.
    /// </summary>
    [Fact]
    public void PlayerMeetingNpcByDayTalksAndBothGoOnAfter()
    {
        var npc = Town();
        var collider = player.GetComponent<Collider>();
        npc.gameObject.SendMessage("OnTriggerEnter", collider);
        Assert.True(social.activeSelf);
        Assert.False(player.canMove);
        Assert.True(npc.GetComponent<NavMeshAgent>().isStopped);
        var at = npc.transform.position;
        MainScene.Run(0.5f);
        Assert.Equal(at, npc.transform.position);
        npc.gameObject.SendMessage("OnTriggerExit", collider);
        Assert.False(social.activeSelf);
        Assert.True(player.canMove);
        MainScene.Run(0.5f);
        Assert.NotEqual(at, npc.transform.position);
    }

    /// <summary>
    /// At night the trigger starts no talk: the panel stays hidden and the player can still move.
    /// </summary>
    [Fact]
    public void NpcDoesNotTalkAtNight()
    {
        var npc = Town();
        WorldManager.Instance.StartNight();
        npc.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.False(social.activeSelf);
        Assert.True(player.canMove);
    }

    // Both slips left waitCoroutine or isWaiting set, and the NPC stood still for ever
    [Fact]
    public void NpcWaitingAtNightfallWalksItsRouteAgainAfterDawn()
    {
        // Night falls 1.6 s in; the 13 s of day let any leftover wait run out, so no movement over
        // the next 1.5 s would mean the NPC is stuck.
        var npc = Town();
        MainScene.Run(1.5f);
        WorldManager.Instance.StartNight();
        MainScene.Run(4f);
        WorldManager.Instance.StartDay();
        MainScene.Run(13f);
        var at = npc.transform.position;
        MainScene.Run(1.5f);
        Assert.NotEqual(at, npc.transform.position);
    }

    /// <summary>
    /// The talk comes 1.6 s in and ends at once; within the next 1.5 s, longer than the 1 s wait,
    /// the NPC must walk again.
    /// </summary>
    [Fact]
    public void NpcMetWhileWaitingGoesOnAfterTheTalk()
    {
        var npc = Town();
        MainScene.Run(1.5f);
        var collider = player.GetComponent<Collider>();
        npc.gameObject.SendMessage("OnTriggerEnter", collider);
        npc.gameObject.SendMessage("OnTriggerExit", collider);
        var at = npc.transform.position;
        MainScene.Run(1.5f);
        Assert.NotEqual(at, npc.transform.position);
    }
}
