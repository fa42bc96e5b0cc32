/*
 * Exercises the robot's editor menu commands by typing them as input lines, with the arena already
 * set up by the constructor. It checks that seats are assigned and released, reads the battery
 * readout, and checks the aim marker scale and the ray geometry. The seat list built at the start
 * is reused throughout the test.
 */
using System.Linq;
using Robot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorMenuTests : Play
{
    public EditorMenuTests() => Arena();

    [Fact]
    public void The_editor_menu_seats_and_releases_players_and_sizes_the_aim_marker_and_the_ray()
    {
        // Index order matters below: 0 is the cockpit, 1 the legs, 2 and 3 the cannons.
        var seats = new[] { "CockpitBone", "Robot", "RightCannon", "LeftCannon" }.Select(name => Find(name).GetComponent<Seat>()).ToList();
        Type("menu Activate cockpit");
        Assert.Equal("HorizontalP1", seats[0].HorizontalAxis);
        Type("menu Activate legs");
        // Real-time paced frames let the scripts' Task.Delay waits finish before the legs seat is
        // read.
        Wait(0.4f);
        Assert.Equal("HorizontalP2", seats[1].HorizontalAxis);
        Assert.True(Find("RobotBody").GetComponent<Animator>().Parameters["IsFixed"]);
        // The battery text ends in '%', which is trimmed so int.Parse sees only digits.
        Assert.InRange(int.Parse(Find("BatteryText").GetComponent<Text>().text.TrimEnd('%')), 90, 100);
        Type("menu Delete driver");
        Assert.All(seats, seat => Assert.False(seat.IsSeatSet));
        Type("menu Activate all");
        Wait(0.4f);
        Assert.All(seats, seat => Assert.True(seat.IsSeatSet));
        // The command is logged with a run count, and here it ran once.
        Assert.Contains("menu Activate all: 1 run", Printed());

        Type("menu Modify radius");
        Assert.All(All("AimMarker(Clone)"), marker => Assert.Equal("(3.00, 3.00, 3.00)", marker.transform.localScale.ToString()));
        // Moving the robot gives the ray update new parent positions to follow.
        Find("Robot").transform.position += new Vector3(0, 0, 2);
        Type("menu Update line renderer parameters");
        Assert.All(All("Ray(Clone)"), ray =>
        {
            var positions = new Vector3[2];
            ray.GetComponent<LineRenderer>().GetPositions(positions);
            float originZ = ray.transform.parent.position.z;
            // The ray starts at its parent's z and ends 6 further along z, and all three values
            // are compared with exact float equality.
            Assert.Equal((8.5f, 14.5f, 0.2f), (originZ, positions[1].z, ray.GetComponent<LineRenderer>().widthMultiplier));
            Assert.Equal(originZ, positions[0].z);
        });
    }
}
