/*
 * Runs the Lobby scene against the per-test database under new_game/<id>. A player who finds no
 * open game creates one and waits until it is full. A player who finds one marks it full and waits
 * for its time to change, and one whose game never changes gives up and makes its own. OpenGame
 * writes entries with the lobby's own upload structs, and Games and Full read them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests : SceneTest
{
    static void OpenGame(string id, bool full, DateTime time)
    {
        // The time is written with the invariant culture, the same form the regional-settings test
        // depends on.
        Root.Child($"new_game/{id}/time").SetRawJsonValueAsync(JsonUtility.ToJson(new Lobby_manager.upload_struct_time(time.ToString(CultureInfo.InvariantCulture))));
        Root.Child($"new_game/{id}/full").SetRawJsonValueAsync(JsonUtility.ToJson(new Lobby_manager.upload_struct_full(full)));
    }

    static List<string> Games() => Root.Child("new_game").GetValueAsync().Result.Children.Select(c => c.Key).ToList();

    /// <summary>
    /// Each struct is stored as a JSON object at .../full, so the flag itself is read one level
    /// deeper.
    /// </summary>
    static object Full(string id) => Stored($"new_game/{id}/full/full");

    [Fact]
    public void LobbyThatFindsNoOpenGameMakesOneAndHostsItOnceItIsFull()
    {
        Engine.Load("Lobby");
        Click("Start");
        // 1.1 s is 55 frames of 0.02 s.
        Run(1.1f);
        var id = Assert.Single(Games());
        Assert.Equal(false, Full(id));

        // This stands in for a joiner marking the game full. About 2 s later the creator moves to
        // AI_Playground with local_settings 0, while the joiner in the next test gets 1.
        OpenGame(id, true, DateTime.UtcNow);
        Run(2.1f);
        Assert.Equal("AI_Playground", Engine.scene);
        Assert.Equal(id, PlayerPrefs.GetString("ID"));
        Assert.Equal(0, PlayerPrefs.GetInt("local_settings"));
    }

    [Fact]
    public void LobbyThatFindsAnOpenGameJoinsItWhenItsTimeChanges()
    {
        OpenGame("ID7", false, DateTime.UtcNow);
        Engine.Load("Lobby");
        Click("Start");
        Run(1.1f);
        Assert.Equal(true, Full("ID7"));
        Assert.Equal("Lobby", Engine.scene);

        // A time 3 s later than the first is the change the joiner waits for, and five frames are
        // enough for it to react.
        OpenGame("ID7", true, DateTime.UtcNow.AddSeconds(3));
        Run(0.1f);
        Assert.Equal("AI_Playground", Engine.scene);
        Assert.Equal("ID7", PlayerPrefs.GetString("ID"));
        Assert.Equal(1, PlayerPrefs.GetInt("local_settings"));
    }

    [Fact]
    public void JoinerReadsTheTimeOfAHostWithOtherRegionalSettings()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // The creator runs under ko-KR and the joiner under en-US in the same process. The
            // finally block restores the culture so later tests see the original one.
            CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
            Engine.Load("Lobby");
            Click("Start");
            Run(1.1f);
            var id = Assert.Single(Games());

            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Engine.Load("Lobby");
            Click("Start");
            Run(1.1f);
            Assert.Equal(true, Full(id));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void JoinerWhoseGameStaysStillStartsOverAndMakesItsOwn()
    {
        OpenGame("ID8", false, DateTime.UtcNow);
        Engine.Load("Lobby");
        Click("Start");
        // After 12.5 s (625 frames), the joiner is still in the Lobby and has written a second,
        // not-full game beside ID8.
        Run(12.5f);
        Assert.Equal("Lobby", Engine.scene);
        var own = Assert.Single(Games(), id => id != "ID8");
        Assert.Equal(false, Full(own));
    }
}
