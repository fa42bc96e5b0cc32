/*
 * Checks gameplay rules in an arena that the constructor builds. The rules covered are the piece
 * count needed to board the robot, which players must be left for victory, and the cannon's fire
 * rate when the trigger is held.
 */
using System.Linq;
using Robot;
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    public RuleTests() => Arena();

    [Fact]
    public void SumPieceToPlayer_hides_and_seats_a_player_only_at_the_target()
    {
        // Two direct calls leave Player4 one piece short of the target of 3.
        GameplayManager.Instance.SumPieceToPlayer(PlayerNum.Player4);
        GameplayManager.Instance.SumPieceToPlayer(PlayerNum.Player4);
        var player = GameplayManager.Instance.GetPlayerById(PlayerNum.Player4);
        Assert.Equal("2/3", Find("HUD").GetComponent<PiecesCounterUI>().P4Text.text);
        Assert.True(player.GO.activeSelf && !player.IsDrivingMachine);

        // The third piece comes through a real pick-up and drop, which reaches the target.
        Deliver(PlayerNum.Player4, 1);
        Assert.False(player.GO.activeSelf);
        Assert.True(player.IsDrivingMachine);
        // Player4 is the first to board, so it takes the cockpit seat.
        Assert.Equal("ActionP4", Find("CockpitBone").GetComponent<Seat>().ActionAxis);
    }

    [Fact]
    public void Victory_needs_every_player_left_to_drive_and_a_kill_outside_the_list_is_ignored()
    {
        // Player1 delivers three pieces and starts driving.
        Deliver(PlayerNum.Player1);
        GameplayManager.Instance.KillPlayer(PlayerNum.Player3);
        GameplayManager.Instance.KillPlayer(PlayerNum.Player4);
        // Player4 is no longer in the list, so this second kill has no effect.
        GameplayManager.Instance.KillPlayer(PlayerNum.Player4);
        Assert.Equal(new[] { PlayerNum.Player1, PlayerNum.Player2 }, GameplayManager.Instance.GetCurrentPlayers().Select(p => p.PlayerId));
        // Player2 is still on foot, so no victory follows after 60 frames.
        Type("x60");
        Assert.DoesNotContain("scene Victory", Printed());

        GameplayManager.Instance.KillPlayer(PlayerNum.Player2);
        // Only Player1 is left, and it is driving, so victory loads.
        Type("x51");
        Assert.Contains("scene Victory", Printed());
    }

    [Fact]
    public void A_held_trigger_fires_again_only_after_the_cannon_cooldown()
    {
        Board();
        int shots = 0;
        // The cannon's event counts each shot.
        Find("RightCannon").GetComponent<Cannon>().OnShootOnDust += () => shots++;
        // The trigger is held for 1.5 s and then released for 0.3 s, so the cooldown allows
        // exactly two shots.
        Wait(1.5f, "ActionP1");
        Wait(0.3f);
        Assert.Equal(2, shots);
    }
}
