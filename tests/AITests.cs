/*
 * Checks which action string the two AI classes return on hand-built 20 by 20 grids with four
 * players. The cases cover harvesting or planting on the AI's own cell, walking to a lone grass
 * cell, and heading toward another player when neither applies. Field and Players build the
 * inputs, and Players puts the AI under test at the chosen cell with the chosen seeds. Agent turns
 * player number 3 or 4 into one delegate, so each theory runs against both classes.
 */
using System;
using System.Collections;
using Xunit;

public class AITests
{
    /// <summary>Player 2's seedlings everywhere, one cell of the given value at (x, y).</summary>
    static int[,] Field(int x, int y, int value)
    {
        var grid = new int[20, 20];
        for (int i = 0; i < 20; i++)
            for (int j = 0; j < 20; j++)
                grid[i, j] = 5;
        grid[x, y] = value;
        return grid;
    }

    static ArrayList Players(int nr, int x, int y, int seeds)
    {
        var players = new ArrayList
        {
            new Player_struct(1, "local", 1, 1, 5, 0, null),
            new Player_struct(2, "non-local", 1, 19, 5, 0, null),
            new Player_struct(3, "AI", 19, 19, 5, 0, null),
            new Player_struct(4, "AI", 19, 1, 5, 0, null)
        };
        // The list is ordered by player number, so slot nr - 1 is that player. Only position and
        // seed count change here, since players 3 and 4 already start as "AI".
        players[nr - 1] = new Player_struct(nr, "AI", x, y, seeds, 0, null);
        return players;
    }

    static Func<int[,], ArrayList, string> Agent(int nr, int[,] grid)
    {
        // Player 3 maps to AI_Example and player 4 to AI_Example_Talrefen. Each closure holds one
        // instance built from the starting grid, so every call in a loop reaches the same object.
        if (nr == 3)
        {
            var competitive = new AI_Example(grid);
            return (g, players) => competitive.GetAction(g, players, 3);
        }
        var cooperative = new AI_Example_Talrefen(grid);
        return (g, players) => cooperative.GetAction(g, players, 4);
    }

    [Fact]
    public void CompetitiveAIHarvestsTheRipeCropItStandsOnAndPlantsOnGrass()
    {
        var ripe = Field(10, 10, 10);
        // Seeds are 0 in the harvest case and 5 in the plant case.
        Assert.Equal("harvest", new AI_Example(ripe).GetAction(ripe, Players(3, 10, 10, 0), 3));
        var grass = Field(10, 10, 1);
        Assert.Equal("plant", new AI_Example(grass).GetAction(grass, Players(3, 10, 10, 5), 3));
    }

    [Fact]
    public void CooperativeAIPlantsOnGrassAndHarvestsItsOwnRipeCrop()
    {
        var grass = Field(10, 10, 1);
        Assert.Equal("plant", new AI_Example_Talrefen(grass).GetAction(grass, Players(4, 10, 10, 5), 4));
        var ripe = Field(10, 10, 13);
        Assert.Equal("harvest", new AI_Example_Talrefen(ripe).GetAction(ripe, Players(4, 10, 10, 0), 4));
    }

    [Theory]
    [InlineData(3)]
    [InlineData(4)]
    public void AIWalksToTheOnlyGrassAndPlantsThere(int nr)
    {
        // From (2, 3), the only grass cell at (12, 15) is 10 steps away in x and 12 in y, which is
        // 22 moves and well under the 200-step cap.
        var grid = Field(12, 15, 1);
        var players = Players(nr, 2, 3, 5);
        var player = (Player_struct)players[nr - 1];
        var agent = Agent(nr, grid);
        string action = null;
        // The cap makes an AI that never plants fail the assertion instead of looping forever.
        for (int step = 0; step < 200 && action != "plant"; step++)
        {
            action = agent(grid, players);
            // the moves as GameManager applies them
            if (action == "up") player.posx++;
            if (action == "down") player.posx--;
            if (action == "left") player.posy++;
            if (action == "right") player.posy--;
        }
        Assert.Equal("plant", action);
        // Reaching (12, 15) takes 10 "up" and 12 "left" replies, because "left" raises posy.
        Assert.Equal((12, 15), (player.posx, player.posy));
    }

    [Theory]
    [InlineData(3)]
    [InlineData(4)]
    public void AIWithNothingToHarvestOrPlantOnBareGrassHeadsForTheLeadingPlayer(int nr)
    {
        // i / 20 is the row and i % 20 the column, so all 400 cells become 1.
        var grid = new int[20, 20];
        for (int i = 0; i < 400; i++)
            grid[i / 20, i % 20] = 1;
        var players = Players(nr, 10, 0, 0);
        // Player 1 now holds 9 seeds against 5 for the others and sits six cells up the same row
        // from the AI at (10, 0). Because "left" raises posy, "left" is the step toward it.
        players[0] = new Player_struct(1, "local", 10, 6, 9, 0, null);
        Assert.Equal("left", Agent(nr, grid)(grid, players));
    }
}
