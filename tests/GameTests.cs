/*
 * Drives Game through the same text commands a player types, then checks its objects, the static
 * hit point h and shard count, and the rocks under the spawner. Each test builds a fresh Game
 * through Play, which asserts every command is accepted; "wait 11" first runs the intro so the
 * controls answer. One test calls Engine.Run directly for frames with two physics steps each.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One class: the tests share static fields, so they run one at a time.
public class GameTests {
    /// <summary>
    /// physicalShards is static, so it is zeroed before each game; the Game constructor clears the
    /// engine's roots.
    /// </summary>
    static Game Play(params string[] commands) {
        RockSpawnController.physicalShards = 0;
        Game game = new Game();
        foreach (string command in commands)
            Assert.True(game.Do(command));
        return game;
    }

    static Transform[] Rocks(Game game) => game.Spawner.transform.Cast<Transform>().ToArray();

    [Fact]
    public void IntroFlickersTheFizzingLightThenShowsTheControls() {
        Game game = Play();
        // A 2-second fizz clip whose first 1000 samples, one second at 1000 Hz, are 0.1 and the
        // rest silent.
        AudioClip fizz = game.Intro.GetComponent<AudioSource>().clip = AudioClip.Create("Fizz", 2000, 1, 1000, false);
        fizz.SetData(Enumerable.Repeat(0.1f, 1000).ToArray(), 0);
        game.Do("wait 1");
        Assert.Equal(0.5f, game.Lights[0].intensity, 3);
        game.Do("wait 10");
        Assert.All(game.Lights, light => Assert.Equal(1, light.intensity));
        Assert.True(game.MainUI.activeSelf && game.JawPieces.activeSelf && game.HeavyEquipment.GetComponent<Animation>().isPlaying);
        Assert.Single(Rocks(game));
        Assert.False(game.Intro || game.Details.Any(detail => detail));
    }

    [Fact]
    public void BoulderSizeScalesTheBoulderAndMovesTheCappedHitPoint() {
        Game game = Play("wait 11", "size 0.2");
        Assert.Equal(0.996f, Rocks(game)[0].localScale.x, 3);
        Assert.Equal(0.004f, JCSliderControl.h, 3);
        game.Do("size 1");
        Assert.Equal(6.17f - 3.41f, JCSliderControl.h, 3);
    }

    [Fact]
    public void GapMovesTheJawAndLowersTheHitPoint() {
        Game game = Play("wait 11", "gap 1");
        Assert.Equal(-1, game.Control.GapAnchor.localPosition.x);
        Assert.Equal(-1.302f, JCSliderControl.h, 3);
    }

    [Fact]
    public void HardnessSetsHowSoonARockCracks() {
        // Two children after 1.2 s means the rock cracked once into the prefab's two shards.
        Assert.Equal(2, Rocks(Play("wait 11", "hardness 0.5", "crush", "wait 1.2")).Length);
    }

    [Fact]
    public void HoverShowsThePanelsSliderAndLeaveHidesIt() {
        Game game = Play("wait 11", "leave", "hover 1"); // a leave with no hover is harmless
        Assert.True(game.Sliders[1].activeSelf && !game.Panels[1].activeSelf);
        game.Do("leave");
        Assert.True(game.Panels[1].activeSelf && !game.Sliders[1].activeSelf);
    }

    [Fact]
    public void CrushStartsTheRockAndTheJawThenShowsResetAfterFourSeconds() {
        // 3.9 s is just before, and 4.1 s just after, the four seconds when the reset button
        // appears.
        Game game = Play("wait 11", "crush", "wait 3.9");
        Assert.NotNull(Rocks(game)[0].GetComponent<LiveRock>());
        Assert.True(game.MovingJaw.GetComponent<Animation>().isPlaying && !game.ResetButton.activeSelf);
        game.Do("wait 0.2");
        Assert.True(game.ResetButton.activeSelf);
    }

    [Fact]
    public void RockCracksIntoTwoSmallerShardsWithTheSplitSound() {
        Game game = Play("wait 11", "crush");
        Engine.Run(2.2f, 2); // slow frames: the rock cracks once
        Assert.All(Rocks(game), rock => Assert.Equal(2.085f / 1.4f, rock.localScale.x, 3));
        Assert.Equal(2, RockSpawnController.physicalShards);
        Assert.Equal(0.287f * 2.085f, game.Spawner.GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void ResetStopsTheJawAndBringsAFreshBoulder() {
        // reset is only accepted once the button shows, here 4.3 s after the crush.
        Game game = Play("wait 11", "crush", "wait 4.3", "reset");
        Assert.Null(Rocks(game).Single().GetComponent<LiveRock>());
        Assert.False(RockSpawnController.physicalShards > 0 || game.MovingJaw.GetComponent<Animation>().isPlaying);
    }

    [Fact]
    public void QuitQuitsTheApplication() {
        bool quit = false;
        Application.quitting += () => quit = true;
        Play("wait 11", "quit");
        Assert.True(quit);
    }

    [Fact]
    public void RocksStopAtTheSizeFloorTheShardCapOrAFall() {
        // Three cases, each from its own game: a low spawner with the smallest size, the largest
        // size capped at 32 pieces, and a rock moved far down.
        Game game = Play("wait 11", "size 0", "hardness 0.01");
        game.Spawner.transform.position = new Vector3(0, -10, 0);
        game.Do("crush");
        game.Do("wait 1");
        Assert.Empty(Rocks(game));

        // A fresh Play clears the roots, so the first game's objects no longer run.
        Assert.Equal(32, Rocks(Play("wait 11", "size 1", "hardness 0.01", "crush", "wait 2")).Length);

        game = Play("wait 11", "hardness 100", "crush", "wait 0.1");
        // Moving the first rock to y=-16 leaves no rocks after one 0.02 s frame.
        Rocks(game)[0].position = new Vector3(0, -16, 0);
        game.Do("wait 0.02");
        Assert.Empty(Rocks(game));
    }
}
