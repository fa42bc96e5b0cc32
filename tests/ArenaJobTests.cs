/*
 * Plays the arena scene through the Play base class's helpers and checks the scavengers' side of
 * the job: carrying robot pieces, seating players in the robot, driving and firing it, battery
 * drain, victory and restart. Each test feeds stick and button input with Type and Press, advances
 * game time with Wait, and reads state back through Find, Scavenger, Pieces and All. Printed()
 * gives the printed audio and scene lines, and a call whose result is dropped marks where the
 * output a test checks begins.
 */
using System.Linq;
using Animations;
using Robot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaJobTests : Play
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Arena() runs before each one.
    /// </summary>
    public ArenaJobTests() => Arena();

    /// <summary>
    /// These are looked up again on each read rather than cached in the constructor.
    /// </summary>
    private static PiecesCounterUI Hud => Find("HUD").GetComponent<PiecesCounterUI>();

    private static Animator Robot => Find("RobotBody").GetComponent<Animator>();

    private static Cannon RightCannon => Find("RightCannon").GetComponent<Cannon>();

    [Fact]
    public void The_stick_runs_the_scavenger_at_its_speed_with_animation_particles_and_steps()
    {
        var scavenger = Scavenger(PlayerNum.Player1);
        var particles = scavenger.GetComponent<ScavengerAnimatonController>().RunParticles;
        Printed();

        Type("HorizontalP1=1 x10");
        Assert.Equal("(-3.00, 0.00, 0.00)", scavenger.transform.position.ToString());
        Assert.Equal("(1.00, 0.00, 0.00)", scavenger.transform.forward.ToString());
        // The indicator's parent keeps facing -z while the scavenger turns to +x, so the label
        // does not turn with it.
        Assert.Equal("(0.00, 0.00, -1.00)", scavenger.GetComponent<Scavenger>().PlayerIndicator.transform.parent.forward.ToString());
        Assert.True(scavenger.GetComponent<Animator>().Parameters["IsRunning"] && particles.isPlaying);
        // The step sound must start exactly once over the ten frames of running, not once per
        // frame.
        Assert.Single(Printed().Split('\n'), line => line == "audio event:/Scavenger/Steps start");

        Type("");
        // Releasing the stick has to stop both the running flag and the particles, and cut the
        // steps without a fade.
        Assert.False(scavenger.GetComponent<Animator>().Parameters["IsRunning"] || particles.isPlaying);
        Assert.Contains("audio event:/Scavenger/Steps stop IMMEDIATE", Printed());
    }

    [Fact]
    public void Action_carries_a_piece_and_a_drop_counts_only_inside_the_robot_area()
    {
        var scavenger = Scavenger(PlayerNum.Player1).transform;
        var anchor = scavenger.GetComponent<PickObjectController>().AnchorReference;
        // Standing on the first piece puts it within reach of the pick.
        scavenger.position = Pieces().First().position;
        Printed();

        Press("ActionP1");
        // The pick reparents the piece under the anchor, which then has exactly that one child.
        var piece = anchor.Cast<Transform>().Single();
        Assert.True(piece.GetComponent<Animator>().Parameters["IsPicked"] && scavenger.GetComponent<Animator>().Parameters["IsCarry"]);
        Assert.Contains("audio event:/Scavenger/Pick start", Printed());
        Type("VerticalP1=-1 x5");
        // Walking backward for five frames leaves the carried piece at the anchor.
        Assert.Equal(anchor.position, piece.position);

        Press("ActionP1");
        Assert.Null(piece.parent);
        // Dropping frees the piece and sets it two units ahead of the scavenger along its facing.
        Assert.Equal((scavenger.position + scavenger.forward * 2).ToString(), piece.position.ToString());
        Assert.False(piece.GetComponent<Animator>().Parameters["IsPicked"]);
        // A drop outside the robot area leaves the counter at 0/3.
        Assert.Equal("0/3", Hud.P1Text.text);

        scavenger.position = piece.position;
        Press("ActionP1");
        Assert.Same(anchor, piece.parent);
        scavenger.position = Find("Robot").transform.position;
        Press("ActionP1");
        // The == operator is used instead of Assert.Null because the delivered piece is destroyed,
        // not set to null; only the overloaded operator treats a destroyed object as null.
        Assert.True(piece == null);
        Assert.Equal("1/3", Hud.P1Text.text);
        // One delivered piece does not seat the scavenger, which stays active.
        Assert.True(scavenger.gameObject.activeSelf);
        Assert.Contains("audio event:/Robot/Repair start", Printed());
    }

    [Fact]
    public void Three_pieces_seat_the_first_in_the_cockpit_and_cannons_and_the_second_in_the_legs()
    {
        Printed();
        Deliver(PlayerNum.Player1);
        // The delivery seats player 1, so its scavenger is hidden.
        Assert.False(Scavenger(PlayerNum.Player1).activeSelf);
        Assert.Equal("HorizontalP1", Find("CockpitBone").GetComponent<Seat>().HorizontalAxis);
        Assert.All(new[] { "RightCannon", "LeftCannon" }, name => Assert.Equal("ActionP1", Find(name).GetComponent<Seat>().ActionAxis));
        // The cannons take the seat at once but accept input only after a delay, checked again 0.6
        // s later.
        Assert.False(RightCannon.IsInputEnabled);
        var cockpitCopy = Find("CockpitSeat").transform.Cast<Transform>().Single().GetComponent<Scavenger>();
        Assert.True(cockpitCopy.gameObject.activeSelf);
        // The copy in the cockpit seat keeps player 1's label and red colour.
        Assert.Equal(("P1", new Color(1, 0, 0)), (cockpitCopy.PlayerIndicator.text, cockpitCopy.PlayerIndicator.color));
        Assert.Contains("audio event:/Music/Game RepairProgress=1", Printed());
        Wait(0.6f);
        Assert.True(RightCannon.IsInputEnabled && Find("LeftCannon").GetComponent<Cannon>().IsInputEnabled);

        Deliver(PlayerNum.Player2);
        // Player 2's delivery seats it in the legs only after a short wait, so the seat is still
        // empty here and set 0.4 s later.
        Assert.False(Find("Robot").GetComponent<Seat>().IsSeatSet);
        Wait(0.4f);
        Assert.Equal("VerticalP2", Find("Robot").GetComponent<Seat>().VerticalAxis);
        Assert.True(Robot.Parameters["IsFixed"]);
        Assert.Empty(Pieces());
        Assert.Equal(8 + 2, All("Particles(Clone)").Count);
        Assert.True(Hud.BatteryPanel.activeSelf);
        // The battery starts high, between 90 and 100 percent.
        Assert.InRange(int.Parse(Hud.BatteryText.text.TrimEnd('%')), 90, 100);
        // Five idle frames must not stop the robot's running sound.
        Type("x5");
        string printed = Printed();
        Assert.Contains("audio event:/Robot/On start", printed);
        Assert.DoesNotContain("audio event:/Robot/On stop", printed);
        Assert.Contains("audio event:/Music/Game KillerBotOn=1", printed);
    }

    [Fact]
    public void The_legs_stick_walks_the_robot_and_the_cockpit_stick_turns_the_aim()
    {
        Board();
        var robot = Find("Robot").transform;
        var bone = Find("CockpitBone").transform;
        // This is the shoot zone before any turn.
        Assert.Equal("(1.50, 0.00, 12.00)", RightCannon.ZoneOfShoot.ToString());
        Printed();

        // Thirty frames of player 2's stick move the robot to between 1 and 2 along x and turn it
        // to +x, while the cockpit bone keeps facing +z.
        Type("HorizontalP2=1 x30");
        Assert.InRange(robot.position.x, 1, 2);
        Assert.Equal("(1.00, 0.00, 0.00)", robot.forward.ToString());
        Assert.Equal("(0.00, 0.00, 1.00)", bone.forward.ToString());
        Assert.True(Robot.Parameters["IsRunning"]);
        Type("");
        Assert.False(Robot.Parameters["IsRunning"]);
        string printed = Printed();
        Assert.Contains("audio event:/Robot/Walk start", printed);
        Assert.Contains("audio event:/Robot/Walk stop IMMEDIATE", printed);

        // Player 1's stick then turns the cockpit bone to +x as well.
        Type("HorizontalP1=1 x30");
        Type("");
        Assert.Equal("(1.00, 0.00, 0.00)", bone.forward.ToString());
        Assert.Contains("audio event:/Robot/Cockpit start", Printed());
        // ZoneOfShoot is read again after the turn and must match the position of an active aim
        // marker.
        Assert.Contains(RightCannon.ZoneOfShoot, All("AimMarker(Clone)").Where(m => m.activeSelf).Select(m => m.transform.position));
    }

    [Fact]
    public void The_cockpit_action_fires_and_kills_the_scavengers_within_the_shoot_area()
    {
        Board();
        // Player 3 stands on the shoot zone and player 4 four units behind it along -z, so only
        // player 3 should die.
        Scavenger(PlayerNum.Player3).transform.position = RightCannon.ZoneOfShoot;
        Scavenger(PlayerNum.Player4).transform.position = RightCannon.ZoneOfShoot + new Vector3(0, 0, -4);
        var rays = All("Ray(Clone)");
        Printed();

        Type("ActionP1");
        Assert.True(Robot.Parameters["Shoot"]);
        // The rays stay hidden at the start of the shot, show at 0.3 s and hide again 0.4 s later.
        Assert.All(rays, ray => Assert.False(ray.activeSelf));
        Wait(0.3f);
        Assert.All(rays, ray => Assert.True(ray.activeSelf));
        Assert.Equal(2, All("Dust(Clone)").Count(dust => dust.GetComponent<ParticleSystem>().isPlaying));
        // The camera must have left its resting position by now.
        Assert.NotEqual(new Vector3(0, 12, -12), Find("Camera").transform.position);
        Assert.Null(GameplayManager.Instance.GetPlayerById(PlayerNum.Player3));
        Assert.NotNull(GameplayManager.Instance.GetPlayerById(PlayerNum.Player4));
        Assert.Contains("audio event:/Robot/Cannon start", Printed());
        Wait(0.4f);
        Assert.All(rays, ray => Assert.False(ray.activeSelf));
        Assert.All(All("AfterShot"), shot => Assert.True(shot.GetComponent<ParticleSystem>().isPlaying));
    }

    [Fact]
    public void A_killed_scavenger_drops_what_it_carries_only_and_is_removed_and_marked_on_the_HUD()
    {
        // Player 1 is seated, and the cannons are given time to accept input.
        Deliver(PlayerNum.Player1);
        Wait(0.6f);
        Type("VerticalP1=-1 x30");
        var scavenger = Scavenger(PlayerNum.Player3).transform;
        scavenger.position = Pieces().First().position;
        // Player 3 picks a piece and keeps it; player 4 picks one and drops it with a second
        // press, so it carries nothing when shot.
        Press("ActionP3");
        var piece = scavenger.GetComponent<PickObjectController>().AnchorReference.Cast<Transform>().Single();
        var other = Scavenger(PlayerNum.Player4).transform;
        other.position = Pieces().First().position;
        Press("ActionP4");
        var dropped = other.GetComponent<PickObjectController>().AnchorReference.Cast<Transform>().Single();
        Press("ActionP4");
        var droppedAt = dropped.position;
        // Both scavengers are moved into the shoot zone before the shot.
        scavenger.position = other.position = RightCannon.ZoneOfShoot;
        Printed();

        Type("ActionP1");
        Wait(0.3f);
        Assert.True(scavenger == null && other == null);
        // Player 3's piece survives its death and is left without a parent, while player 4's
        // earlier drop does not move.
        Assert.True(piece != null && piece.parent == null);
        Assert.Equal(droppedAt, dropped.position);
        Assert.Contains("audio event:/Scavenger/Death start", Printed());
        Assert.False(Hud.P3Avatar.enabled || Hud.P3Text.enabled);
        Assert.True(Hud.P3KilledAvatar.enabled);
    }

    [Fact]
    public void When_the_battery_runs_out_the_players_come_back_and_the_robot_shuts_down()
    {
        Board();
        // Two hundred idle frames must leave the battery between 50 and 70 percent.
        Type("x200");
        Assert.InRange(int.Parse(Hud.BatteryText.text.TrimEnd('%')), 50, 70);
        Printed();

        // Walking the legs for 300 more frames empties the battery; the shutdown then returns both
        // players, clears their counters and puts 8 pieces back.
        Type("HorizontalP2=1 x300");
        Assert.True(Scavenger(PlayerNum.Player1).activeSelf && Scavenger(PlayerNum.Player2).activeSelf);
        Assert.Equal(("0/3", "0/3"), (Hud.P1Text.text, Hud.P2Text.text));
        Assert.Equal(8, Pieces().Count);
        Assert.False(Hud.BatteryPanel.activeSelf);
        Assert.True(Hud.P1Avatar.enabled && !Hud.P1KilledAvatar.enabled);
        Assert.All(new[] { "CockpitBone", "Robot", "RightCannon", "LeftCannon" }, name => Assert.False(Find(name).GetComponent<Seat>().IsSeatSet));
        Assert.True(Robot.Parameters["Die"]);
        // After 0.4 s the Die and IsFixed flags are both cleared and the seated copies are hidden.
        Wait(0.4f);
        Assert.False(Robot.Parameters["Die"] || Robot.Parameters["IsFixed"]);
        Assert.All(All("SeatedScavenger(Clone)"), seated => Assert.False(seated.activeSelf));
        string printed = Printed();
        Assert.Contains("audio event:/Robot/Walk stop IMMEDIATE", printed);
        Assert.Contains("audio event:/Robot/Shutdown start", printed);
        // The newline in the expected text checks order: the RepairProgress reset must be printed
        // directly before the KillerBotOn reset.
        Assert.Contains("audio event:/Music/Game RepairProgress=0\naudio event:/Music/Game KillerBotOn=0", printed);
    }

    [Fact]
    public void Victory_names_the_players_left_driving_and_player_1_restarts_after_3_s()
    {
        Board();
        Scavenger(PlayerNum.Player3).transform.position = RightCannon.ZoneOfShoot;
        Scavenger(PlayerNum.Player4).transform.position = RightCannon.ZoneOfShoot;
        // Killing players 3 and 4 leaves only the drivers, but victory must not come within 0.4 s.
        Type("ActionP1");
        Wait(0.4f);
        Assert.DoesNotContain("scene Victory", Printed());

        // Fifty more frames bring the Victory scene, naming players 1 and 2.
        Type("x50");
        string printed = Printed();
        Assert.Contains("scene Victory", printed);
        Assert.Contains("audio event:/Music/Game Win=1", printed);
        Assert.Equal("PLAYER 1 AND PLAYER 2", Find("Winners").GetComponent<Text>().text);
        // A press before the restart prompt appears does nothing.
        Press("ActionP1");
        Assert.DoesNotContain("scene MainMenu", Printed());
        Assert.False(Find("PressToRestart").GetComponent<Text>().enabled);

        Type("x150");
        Assert.True(Find("PressToRestart").GetComponent<Text>().enabled);
        // The players and the manager are taken before the restart so they can be checked as
        // destroyed afterwards, while Instance read again then has no players.
        var players = GameplayManager.Instance.GetCurrentPlayers().Select(p => p.GO).ToList();
        var manager = GameplayManager.Instance;
        Press("ActionP1");
        printed = Printed();
        Assert.Contains("scene MainMenu", printed);
        Assert.Contains("audio event:/Music/Game stop ALLOWFADEOUT", printed);
        Assert.Contains("audio event:/Music/Game Win=0", printed);
        Assert.All(players, player => Assert.True(player == null));
        Assert.True(manager == null);
        Assert.Empty(GameplayManager.Instance.GetCurrentPlayers());

        // A new Arena call starts the game scene again with all four players.
        Arena();
        Assert.Contains("scene GameScene", Printed());
        Assert.Equal(4, GameplayManager.Instance.GetCurrentPlayers().Count);
    }
}
