/*
 * Covers two scenes. In SimpleAI, the first mouse click spawns a character on the clicked tile and
 * later clicks fade tiles. In Questionair, each answer is stored under
 * Questionnaire/<local>/<time_now>/Q<n> together with the number of the player it concerns, and
 * the panels advance question by question.
 */
using System.Linq;
using finished2;
using UnityEngine;
using Xunit;

public class TilePickerTests : SceneTest
{
    static void ClickAt(float x, float y)
    {
        // The button is down for exactly one 0.02 s frame, so each call is seen as one click.
        Input.mousePosition = new Vector3(x, y, 0);
        Input.mouseButtonPressed = true;
        Engine.Frame(0.02f);
        Input.mouseButtonPressed = false;
    }

    [Fact]
    public void FirstClickSpawnsADriftingCharacterOnTheTileLaterClicksHideTiles()
    {
        Engine.Load("SimpleAI");
        // Two frames run before the click so the scene can set up its map first.
        Run(0.04f);
        // A point in the middle of tile (3, 4) picks that tile.
        ClickAt(3.5f, 4.5f);
        var character = Assert.Single(Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CharacterInfo>()).Where(c => c != null));
        Assert.Equal(new Vector3Int(3, 4, 0), character.standingOnTile.gridLocation);
        var start = character.transform.position;
        // Ten frames later the character must have moved from where it spawned.
        Run(0.2f);
        Assert.NotEqual(start, character.transform.position);

        ClickAt(6.5f, 7.5f);
        // Only the clicked tile's alpha drops to 0, and neighbour (6, 8) keeps 1. The next
        // assertion shows the second click adds no character.
        Assert.Equal(0, MapManager.Instance.map[new Vector2Int(6, 7)].GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, MapManager.Instance.map[new Vector2Int(6, 8)].GetComponent<SpriteRenderer>().color.a);
        Assert.Single(Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<CharacterInfo>() != null));
    }
}

public class QuestionnaireTests : SceneTest
{
    static DBManager Start(int local)
    {
        // These counters are static and outlive a scene, so each test resets them before loading.
        AnswerScript.current_question_pointer = 0;
        AnswerScript.current_question_index = 1;
        AnswerScript.current_question = 1;
        // "local" chooses whose questionnaire this is and becomes the first path segment under
        // Questionnaire.
        PlayerPrefs.SetInt("local", local);
        Engine.Load("Questionair");
        Run(0.04f);
        Click("Begin");
        return Find<DBManager>();
    }

    static bool Shown(string name) => Named(name).activeInHierarchy;

    [Fact]
    public void AnswersAreWrittenQuestionByQuestionUntilTheEndPanel()
    {
        var database = Start(1);
        Assert.True(Shown("Selection1") && !Shown("Scale0") && !Shown("EndPanel"));
        Assert.Equal("A", Named("Selection1").transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Click("Selection2");
        // Exactly one entry exists under Questionnaire/1, and its key is the DBManager's time_now.
        Assert.Equal(database.time_now, Assert.Single((System.Collections.Generic.IDictionary<string, object>)Stored("Questionnaire/1")).Key);
        // The database returns integers as long, hence 0L. Selection1 is labelled "A", so clicking
        // Selection2 stores "B".
        Assert.Equal(new[] { ("_player_nr_question", (object)0L), ("result", "B") },
            ((System.Collections.Generic.IDictionary<string, object>)Stored($"Questionnaire/1/{database.time_now}/Q1")).Select(p => (p.Key, p.Value)));
        Assert.True(Shown("Scale5") && !Shown("Selection2"));
        Assert.True(Shown("Character2Panel") && Shown("BLUE") && !Shown("Character1Panel"));

        // Questions 2 to 7 are answered with Scale0 to Scale5, so their results are "0" to "5".
        for (int q = 2; q <= 7; q++)
            Click("Scale" + (q - 2));
        Assert.True(Shown("EndPanel") && !Shown("QuestionPanel"));
        // For player 1, each other player is the subject of two questions in turn: players 2, 3
        // and then 4.
        var players = new long[] { 2, 2, 3, 3, 4, 4 };
        for (int q = 2; q <= 7; q++)
        {
            Assert.Equal(players[q - 2], Stored($"Questionnaire/1/{database.time_now}/Q{q}/_player_nr_question"));
            Assert.Equal((q - 2).ToString(), Stored($"Questionnaire/1/{database.time_now}/Q{q}/result"));
        }
    }

    [Fact]
    public void PlayerTwoIsAskedAboutPlayerOne()
    {
        // For player 2, the first scale question is about player 1, and the panels then move to
        // player 3.
        var database = Start(2);
        Click("Selection1");
        Assert.True(Shown("Character1Panel") && Shown("YELLOW") && !Shown("Character2Panel") && !Shown("BLUE"));
        Click("Scale4");
        Assert.Equal(1L, Stored($"Questionnaire/2/{database.time_now}/Q2/_player_nr_question"));
        Click("Scale4");
        Assert.True(Shown("Character3Panel") && Shown("PINK") && !Shown("Character1Panel"));
    }
}
