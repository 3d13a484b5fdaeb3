/*
 * Drives the AI_Playground scene through GameManager, with the ID and local_settings prefs
 * choosing the role. The host (0) plays player 1 from the keys, moves the AIs and writes the world
 * and players under <ID>. The joiner (1) reads that round, plays player 2 and writes it under
 * player-non-local. The other tests check the VisualConnect board and the timer's hand-off to
 * Questionair, MapManager's tilemap layering, seeds gained by harvesting, moves at the edge, and
 * the host's handling of an off-grid joiner position.
 */
using System.Linq;
using finished2;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class PlaygroundTests : SceneTest
{
    static GameManager Start(string id, int localSettings)
    {
        PlayerPrefs.SetString("ID", id);
        PlayerPrefs.SetInt("local_settings", localSettings);
        Engine.Load("AI_Playground");
        // Five frames are needed so the scene's start-up has run before the test reads
        // GameManager.
        Run(0.1f);
        return Find<GameManager>();
    }

    [Fact]
    public void HostPlaysPlayer1FromTheKeysAndWritesTheRound()
    {
        var game = Start("ID1", 0);
        Hold("p");
        Hold("w");
        Run(1.5f);

        // Player 1 starts on (1, 1). After planting there with "p", that cell reads between 2 and
        // 4 when the asserts run.
        Assert.InRange(game.Grid[1, 1], 2, 4);
        Assert.InRange(game.player1.posx, 2, 3);
        // "p" is held for 15 frames, yet seeds drop only from 5 to 4, so exactly one plant took
        // place.
        Assert.Equal(4, game.player1.nr_seeds);
        Assert.NotEqual((19, 19, 5), (game.player3.posx, game.player3.posy, game.player3.nr_seeds));
        Assert.NotEqual((19, 1, 5), (game.player4.posx, game.player4.posy, game.player4.nr_seeds));
        // The world is stored row by row, so cell [1, 1] is index 1 * 20 + 1 = 21, read back as
        // long.
        Assert.Equal((long)game.Grid[1, 1], Stored("ID1/game/world/21"));
        // Player slots are zero-based, so slot 0 is player 1 and slot 2 is player 3.
        Assert.Equal((long)game.player1.posx, Stored("ID1/players/0/posx"));
        Assert.Equal((long)game.player3.posy, Stored("ID1/players/2/posy"));
    }

    [Fact]
    public void JoinerReadsTheRoundReplaysItsActionsAndWritesPlayer2()
    {
        var world = new int[20, 20];
        for (int i = 0; i < 400; i++)
            world[i / 20, i % 20] = 1;
        world[3, 4] = 7;
        Root.Child("ID2/game").SetRawJsonValueAsync(JsonUtility.ToJson(new Firebase_connector.world_struct(world)));
        for (int i = 0; i < 4; i++)
            Root.Child($"ID2/players/{i}").SetRawJsonValueAsync(JsonUtility.ToJson(new Player_struct(i + 1, "AI", 5 + i, 6, 9, 0, null)));
        var game = Start("ID2", 1);
        Assert.Equal(7, game.Grid2[3, 4]);
        Assert.Equal((5, 6, 9), (game.player1.posx, game.player1.posy, game.player1.nr_seeds));
        Assert.Equal((8, 6), (game.player4.posx, game.player4.posy));
        // Player 4 takes the stored (8, 6), but player 2 stays at (1, 19) instead of the stored
        // (6, 6).
        Assert.Equal((1, 19), (game.player2.posx, game.player2.posy));

        Hold("p");
        Run(0.3f);
        // The joiner's plant shows in its own Grid2 at [1, 19], while stored cell 39 (1 * 20 + 19)
        // still holds 1.
        Assert.Equal(5, game.Grid2[1, 19]);
        Assert.Equal(1L, Stored("ID2/game/world/39"));
        Hold("d");
        Run(0.3f);
        // Holding "d" lowers posy, so after 15 frames player 2 is one or two cells below 19. The
        // record stored under player-non-local/1 carries player number 2 and the 4 seeds left
        // after the plant.
        Assert.InRange(game.player2.posy, 17, 18);
        Assert.Equal(2L, Stored("ID2/player-non-local/1/_player_nr"));
        Assert.Equal((long)game.player2.posy, Stored("ID2/player-non-local/1/posy"));
        Assert.Equal(4L, Stored("ID2/player-non-local/1/nr_seeds"));
    }

    [Fact]
    public void BoardShowsTheGridThePlayersAndTheTimerThenLoadsQuestionair()
    {
        var game = Start("ID3", 0);
        Hold("p");
        Run(0.1f);
        var visual = Find<VisualConnect>();
        var map = MapManager.Instance.map;

        // 20 by 20 cells give 400 tiles, and each tile's sprite is named after its grid value.
        Assert.Equal(400, map.Count);
        Assert.Equal(game.Grid2[1, 1].ToString(), map[new Vector2Int(1, 1)].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("1", map[new Vector2Int(5, 5)].GetComponent<SpriteRenderer>().sprite.name);
        var players = new[] { game.player1, game.player2, game.player3, game.player4 };
        var characters = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CharacterInfo>()).Where(c => c != null).ToList();
        Assert.Equal(4, characters.Count);
        foreach (var player in players)
            Assert.Equal(new Vector3Int(player.posx, player.posy, 0), characters.Single(c => c.name == "Character" + player._player_nr).standingOnTile.gridLocation);
        Assert.Equal("Seeds:4", visual.seed1.text);
        Assert.Equal("Seeds:" + game.player3.nr_seeds, visual.seed3.text);
        // 0.4 s have run since loading, so the clock reads 4:59.
        Assert.Equal("Time Remaining = 4:59", visual.timeremaining_Text.text);

        // With the remaining time set just above zero, the scene has switched to Questionair two
        // frames later.
        visual.timeremaining = 0.01f;
        Run(0.04f);
        Assert.Equal("Questionair", Engine.scene);
    }

    [Fact]
    public void MapThatIgnoresBottomTilesStillLaysTheTilemapsBelow()
    {
        // The Layers scene is built in code with two tilemaps: order 1 holds cell (2, 3, 0) and
        // order 0 holds cell (4, 5, 1). Only (4, 5) from the order-0 layer ends up as a map key,
        // with its z dropped.
        Engine.Register("Layers", () =>
        {
            var map = new GameObject("MapManager").AddComponent<MapManager>();
            map.ignoreBottomTiles = true;
            map.overlayPrefab = new GameObject("OverlayTile");
            map.overlayPrefab.AddComponent<SpriteRenderer>();
            map.overlayPrefab.AddComponent<OverlayTile>();
            map.overlayContainer = new GameObject("OverlayContainer");
            foreach (var (order, cell) in new[] { (1, new Vector3Int(2, 3, 0)), (0, new Vector3Int(4, 5, 1)) })
            {
                var layer = new GameObject("Tilemap" + order);
                layer.transform.parent = map.transform;
                layer.AddComponent<TilemapRenderer>().sortingOrder = order;
                layer.AddComponent<Tilemap>().SetTile(cell, new TileBase());
            }
        });
        Engine.Load("Layers");
        Run(0.02f);
        Assert.Equal(new Vector2Int(4, 5), Assert.Single(MapManager.Instance.map.Keys));
    }

    [Theory]
    [InlineData(4, 2)]
    [InlineData(7, 1)]
    [InlineData(3, 0)]
    public void HarvestingGivesTwoSeedsForOwnRipeCropOneForAnothers(int crop, int seeds)
    {
        var game = Start("ID4", 0);
        game.Grid[1, 1] = crop;
        Hold("h");
        // "h" is held for 15 frames, but the seeds go up only once.
        Assert.Equal(5 + seeds, game.player1.nr_seeds);
        Assert.Equal(seeds > 0 ? 1 : crop, game.Grid[1, 1]);
    }

    [Fact]
    public void MovesStopAtTheEdge()
    {
        var game = Start("ID5", 0);
        (game.player1.posx, game.player1.posy) = (0, 19);
        Hold("s");
        Hold("a");
        Assert.Equal((0, 19), (game.player1.posx, game.player1.posy));
        (game.player1.posx, game.player1.posy) = (19, 0);
        Hold("w");
        Hold("d");
        Assert.Equal((19, 0), (game.player1.posx, game.player1.posy));
    }

    [Fact]
    public void HostIgnoresANonLocalPositionOutsideTheGrid()
    {
        var game = Start("ID6", 0);
        // posx 20 lies outside 0 to 19. The host keeps player 2 at (1, 19) and does not act on the
        // "plant" in that record, leaving Grid[1, 19] at 5. The valid (6, 4) written next is
        // applied, showing the record is still being read.
        Root.Child("ID6/player-non-local/1").SetRawJsonValueAsync(JsonUtility.ToJson(new Player_struct(2, "local", 20, 4, 5, 0, "plant")));
        Run(0.3f);
        Assert.Equal((1, 19), (game.player2.posx, game.player2.posy));
        Assert.Equal(5, game.Grid[1, 19]);
        Root.Child("ID6/player-non-local/1").SetRawJsonValueAsync(JsonUtility.ToJson(new Player_struct(2, "local", 6, 4, 5, 0, null)));
        Run(0.3f);
        Assert.Equal((6, 4), (game.player2.posx, game.player2.posy));
    }
}
