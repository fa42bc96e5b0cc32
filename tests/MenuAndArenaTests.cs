/*
 * Covers the join menu and the arena that follows it. The first test checks that a join readies
 * its slot and that pressing again adds no player. It then checks that the fourth join plays the
 * all-ready cue and fades out the menu music, and that GameScene starts only after enough frames.
 * Printed() returns only the output since its last call, so each check sees one step's output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndArenaTests : Play
{
    [Fact]
    public void A_join_readies_its_slot_once_and_the_fourth_starts_the_game_3_s_later()
    {
        // Host.Start in the base constructor has already printed the menu music start.
        Assert.Contains("audio event:/Music/Menu start", Printed());

        Type("ActionP1");
        var slot = Find("Player1").GetComponent<CreateNewPlayer>();
        var player = Assert.Single(GameplayManager.Instance.GetCurrentPlayers());
        var scavenger = player.GO.GetComponent<Scavenger>();
        Assert.Equal(("READY!!", Color.green), (slot.PlayerReadyText.text, slot.PlayerReadyText.color));
        Assert.Equal(PlayerNum.Player1, player.PlayerId);
        // The player's material must be the same instance as the slot's, taken from the only child
        // with a SkinnedMeshRenderer; Single fails on zero or several.
        Assert.Same(slot.PlayerColor, player.GO.transform.Cast<Transform>().Select(t => t.GetComponent<SkinnedMeshRenderer>()).Single(r => r != null).material);
        // The indicator stays disabled in the menu and is enabled once the arena starts.
        Assert.Equal(("P1", slot.PlayerIndicatorColor, false), (scavenger.PlayerIndicator.text, scavenger.PlayerIndicator.color, scavenger.PlayerIndicator.enabled));
        Assert.Contains("audio event:/UI/Join start", Printed());

        // The empty line releases the button, so the next ActionP1 is a fresh press.
        Type("");
        Type("ActionP1");
        Assert.Single(GameplayManager.Instance.GetCurrentPlayers());

        Type("ActionP2");
        Type("ActionP3");
        // This discards output from the earlier joins so that the next read holds only the fourth
        // join's output.
        Printed();
        Type("ActionP4");
        string fourth = Printed();
        Assert.Contains("audio event:/UI/AllReady start", fourth);
        Assert.Contains("audio event:/Music/Menu stop ALLOWFADEOUT", fourth);

        // Running 149 frames is one short: the scene must not load yet.
        Type("x149");
        Assert.DoesNotContain("scene GameScene", Printed());
        // One more input line is enough to load the scene and start the game music.
        Type("");
        Assert.Contains("scene GameScene\naudio event:/Music/Game start", Printed());
        // All four players now have live objects in the loaded scene.
        Assert.Equal(4, GameplayManager.Instance.GetCurrentPlayers().Count(p => p.GO != null));
    }

    [Fact]
    public void The_arena_places_each_player_at_its_spawn_point_and_scatters_the_pieces()
    {
        // This class has no constructor, so the arena is built here.
        Arena();

        foreach (PlayerNum player in new[] { PlayerNum.Player1, PlayerNum.Player2, PlayerNum.Player3, PlayerNum.Player4 })
        {
            Assert.Equal(Find("Spawn" + (int)player).transform.position, Scavenger(player).transform.position);
            Assert.True(Scavenger(player).GetComponent<Scavenger>().PlayerIndicator.enabled);
        }
        var pieces = Pieces();
        Assert.Equal(8, pieces.Count);
        // Every piece lies within 4 of x = 0 and between z = -6 and z = 2.
        Assert.All(pieces, p => Assert.True(Mathf.Abs(p.position.x) <= 4 && p.position.z >= -6 && p.position.z <= 2));
        // There is one playing particle effect for each of the eight pieces.
        Assert.Equal(8, Object.FindObjectsOfType<ParticleSystem>().Count(p => p.gameObject.name == "Particles(Clone)" && p.isPlaying));
        Assert.Equal(2, All("SeatedScavenger(Clone)").Count(s => !s.activeSelf));
    }
}
