// Builds each scene of the game in code, in place of the engine's scene files, and wires the
// scripts' fields as the scenes do; sprites are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using finished2;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>A UI button; its first child holds its label.</summary>
public class Button : MonoBehaviour
{
    /// <summary>
    /// Screen.Click invokes this delegate and prints any exception it throws, so a failing handler
    /// does not end the frame loop.
    /// </summary>
    public Action onClick;
}

/// <summary>
/// Each builder creates its objects through GameObject, which adds them to the engine's object
/// list. Engine.Load calls the builder after removing the previous scene's objects, and the
/// components' Awake and Start run only at the next Engine.Frame, so every field set here is
/// already in place when those run.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Engine.Load looks a name up with the dictionary indexer, so a scene name on the command
        // line other than these four throws.
        Engine.Register("Lobby", Lobby);
        Engine.Register("AI_Playground", Playground);
        Engine.Register("SimpleAI", TilePicker);
        Engine.Register("Questionair", Questionair);
    }

    static void Lobby()
    {
        var manager = Make("Lobby_manager");
        manager.AddComponent<Lobby_manager>();
        var button = MakeButton("Start", "Start");
        var lobbyButton = button.AddComponent<Lobby_button>();
        // The Lobby_button gets the manager's object and not its component; its click handler is
        // the button's onClick.
        lobbyButton.myobject = manager;
        button.GetComponent<Button>().onClick = lobbyButton.ButtonClicked;
    }

    static void Playground()
    {
        var connector = Make("Firebase_connector");
        connector.AddComponent<Firebase_connector>();
        var game = Make("GameManager");
        // GameManager gets the connector's GameObject, which is created first so that it can be
        // assigned here.
        game.AddComponent<GameManager>().FB_connection_script = connector;
        // The prefab holder is built before TileMap, which parents the overlay prefab under it.
        var prefabs = Prefabs();
        TileMap(prefabs);
        var visual = Make("VisualConnect").AddComponent<VisualConnect>();
        visual.GameManager = game;
        visual.seed1 = Label<TextMeshProUGUI>("Seeds1");
        visual.seed2 = Label<TextMeshProUGUI>("Seeds2");
        visual.seed3 = Label<TextMeshProUGUI>("Seeds3");
        visual.seed4 = Label<TextMeshProUGUI>("Seeds4");
        visual.timeremaining_Text = Label<TextMeshProUGUI>("TimeRemaining");
        // The four character prefabs go under the same inactive holder as the overlay prefab.
        visual.characterPrefab1 = Character("Character1", prefabs);
        visual.characterPrefab2 = Character("Character2", prefabs);
        visual.characterPrefab3 = Character("Character3", prefabs);
        visual.characterPrefab4 = Character("Character4", prefabs);
    }

    static void TilePicker()
    {
        var prefabs = Prefabs();
        TileMap(prefabs);
        var picker = Make("SimpleAI").AddComponent<SimpleAI>();
        picker.cursor = Make("Cursor");
        picker.cursor.AddComponent<SpriteRenderer>();
        picker.characterPrefab = Character("Character", prefabs);
        // speed is left unset by default, so this scene sets it explicitly to 2.
        picker.speed = 2;
    }

    static void Questionair()
    {
        var database = Make("DBManager").AddComponent<DBManager>();
        var questions = Make("QuestionManager").AddComponent<QuestionManager>();
        questions.Prequestionnaire = Panel("Prequestionnaire");
        // Acknowledgement is a child of Prequestionnaire, so deactivating Prequestionnaire also
        // hides Acknowledgement from Look and Buttons through activeInHierarchy.
        questions.Acknowledgement = Panel("Acknowledgement", questions.Prequestionnaire.transform);
        // The Begin button is also under Prequestionnaire, so it can only be clicked while that
        // panel is active.
        MakeButton("Begin", "Begin", questions.Prequestionnaire.transform).GetComponent<Button>().onClick = questions.StartQuestionnaire;
        questions.QuestionPanel = Panel("QuestionPanel");
        // Starting inactive keeps the question label, all nine answer buttons and the character
        // panels out of Look and Buttons until something activates the panel.
        questions.QuestionPanel.SetActive(false);
        var panel = questions.QuestionPanel.transform;
        questions.QuestionTxt = Label<Text>("QuestionTxt", panel);
        questions.Ground = Make("Ground", panel);
        questions.RED = Make("RED", panel);
        questions.BLUE = Make("BLUE", panel);
        questions.PINK = Make("PINK", panel);
        questions.YELLOW = Make("YELLOW", panel);
        questions.Character1Panel = Panel("Character1Panel", panel);
        questions.Character2Panel = Panel("Character2Panel", panel);
        questions.Character3Panel = Panel("Character3Panel", panel);
        questions.Character4Panel = Panel("Character4Panel", panel);
        // The three selection buttons and the six scale buttons all share one QuestionManager and
        // one DBManager.
        questions.options = new[] { "Selection1", "Selection2", "Selection3" }.Select(n => AnswerButton(n, panel, questions, database)).ToArray();
        // Range(0, 6) yields 0 to 5, which gives buttons Scale0 through Scale5.
        questions.scale0to5 = Enumerable.Range(0, 6).Select(i => AnswerButton("Scale" + i, panel, questions, database)).ToArray();
        (questions.Selection1, questions.Selection2, questions.Selection3) = (questions.options[0], questions.options[1], questions.options[2]);
        (questions.Scale0, questions.Scale1, questions.Scale2) = (questions.scale0to5[0], questions.scale0to5[1], questions.scale0to5[2]);
        (questions.Scale3, questions.Scale4, questions.Scale5) = (questions.scale0to5[3], questions.scale0to5[4], questions.scale0to5[5]);
        questions.EndPanel = Panel("EndPanel");
        // There are seven questions. For example, n = 1 gets the three answers A, B and C, one for
        // each Selection button, while n = 2 to 7 get "0" to "5", one for each Scale button.
        questions.QnA = Enumerable.Range(1, 7).Select(n => new QandA
        {
            Question = "Question " + n,
            Answers = n == 1 ? new[] { "A", "B", "C" } : new[] { "0", "1", "2", "3", "4", "5" }
        }).ToList();
    }

    /// <summary>
    /// With the default null parent the object stays at the root and is active unless
    /// SetActive(false) is called.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent;
        return obj;
    }

    static T Label<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    /// <summary>A panel that shows its own name.</summary>
    static GameObject Panel(string name, Transform parent = null)
    {
        var panel = Make(name, parent);
        // The Text component makes Look print the panel's name whenever the panel is active.
        panel.AddComponent<Text>().text = name;
        return panel;
    }

    static GameObject MakeButton(string name, string label, Transform parent = null)
    {
        var button = Make(name, parent);
        button.AddComponent<Button>();
        // The label must be the button's first child, because Look reads it with GetChild(0). For
        // answer buttons it starts empty, so Look shows "[Selection1] " until something sets the
        // text.
        Label<Text>(name + "Label", button.transform).text = label;
        return button;
    }

    static GameObject AnswerButton(string name, Transform parent, QuestionManager questions, DBManager database)
    {
        var button = MakeButton(name, "", parent);
        var answer = button.AddComponent<AnswerScript>();
        answer.qsmanager = questions;
        answer.update = database;
        button.GetComponent<Button>().onClick = answer.Answer;
        return button;
    }

    /// <summary>Holds the prefabs: inactive, so that they stay out of the game.</summary>
    static Transform Prefabs()
    {
        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    static GameObject Character(string name, Transform prefabs)
    {
        var character = Make(name, prefabs);
        // Each character's sprite is named after the character.
        character.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        character.AddComponent<CharacterInfo>();
        return character;
    }

    /// <summary>A MapManager over a 20x20 tilemap, with the overlay prefab and its container.</summary>
    static void TileMap(Transform prefabs)
    {
        var map = Make("MapManager").AddComponent<MapManager>();
        var cells = Make("Tilemap", map.transform);
        var tilemap = cells.AddComponent<Tilemap>();
        cells.AddComponent<TilemapRenderer>().sortingOrder = 0;
        // One shared TileBase fills the 400 cells with x and y from 0 to 19, the same range that
        // Look prints.
        var tile = new TileBase { name = "Grass" };
        for (int x = 0; x < 20; x++)
            for (int y = 0; y < 20; y++)
                tilemap.SetTile(new Vector3Int(x, y, 0), tile);
        // The list holds the largest OverlayType value plus one sprites. RipePlayer4 is 13, so
        // there are 14 sprites named "0" to "13". That keeps SetSprite's index equal to the enum
        // value, and Look prints that name, so a ripe tile of player 4 shows as "13".
        var sprites = Enumerable.Range(0, Enum.GetValues<OverlayTile.OverlayType>().Cast<int>().Max() + 1)
            .Select(value => new Sprite { name = value.ToString() }).ToList();
        var overlay = Make("OverlayTile", prefabs);
        // The prefab starts with the Grass sprite, which is named "1".
        overlay.AddComponent<SpriteRenderer>().sprite = sprites[(int)OverlayTile.OverlayType.Grass];
        // The BoxCollider2D is what makes Physics2D.RaycastAll find an overlay tile.
        overlay.AddComponent<BoxCollider2D>();
        // Instantiate clones components with MemberwiseClone, so every overlay copy shares this
        // one sprite list.
        overlay.AddComponent<OverlayTile>().sprites = sprites;
        map.overlayPrefab = overlay;
        // Unlike the prefab, the container is created active at the root.
        map.overlayContainer = Make("OverlayContainer");
    }
}
