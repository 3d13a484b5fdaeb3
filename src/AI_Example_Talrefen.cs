/*
 * Chooses one move per turn for a player whose ripe crop code is 13, favouring its own crop over
 * the others. GetAction refreshes the shared grid, player and player-list fields, then tries in
 * order: plant on the best-scored grass tile when holding seeds, harvest its own ripe crop,
 * harvest any ripe crop if none of its own is still growing, or wander. Wandering heads for the
 * centre of its own crop tiles closest to ripening, falling back to the competitive search when it
 * owns none, and after five converts there may roam to a random nearby tile. go_to's "on-target"
 * sentinel is swapped by GetAction for the real action, and the roaming fields persist between
 * calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AI_Example_Talrefen
{
    // Internal grid
    private int[,] Grid;
    /// <summary>
    /// Taken once from the constructor's grid; later grids must keep this shape because every scan
    /// uses these bounds.
    /// </summary>
    private int nr_rows;
    private int nr_columns;
    /// <summary>
    /// Diagonal length used to scale the crop-box spread in eval_planting_coop to roughly 0..1.
    /// </summary>
    private double diagonal_field;
    private int _player_nr;
    /// <summary>
    /// Copy of this player's entry, refreshed each turn; posx is the row, posy the column.
    /// </summary>
    private Player_struct player;
    private ArrayList players;

    // Goal information
    private string goal;
    /// <summary>
    /// Current target as {row, column}; the planting and harvesting branches replace the array with
    /// the search result.
    /// </summary>
    private int[] goal_x_y;
    private int goal_type;


    // Roaming
    private bool roaming;
    /// <summary>
    /// Converts made while standing on the good position; the trigger for possible roaming once it
    /// reaches max_time_standing_still.
    /// </summary>
    private int time_standing_still;
    private int max_time_standing_still;
    private int roaming_dist;
    private double roaming_prob;
    /// <summary>
    /// Roaming target; -1 in slot 0 means none picked yet.
    /// </summary>
    private int[] goal_roaming;

    // Action set the AI can use
    private string[] action_space = { "up", "down", "left", "right", "plant", "harvest", "convert" };

    // Tile values
    private int own_crop = 13;
    /// <summary>
    /// Ripe codes of the four crop types, each spanning codes c-2..c; own_crop (13) is last, so it
    /// is index 3 in get_proportions.
    /// </summary>
    private List<int> all_crop = new List<int> { 4, 7, 10, 13 };
    /// <summary>
    /// Code 1 sits below every crop range, so grass never counts as a crop.
    /// </summary>
    private int grass = 1;

    /// <summary>
    /// Shared by go_to, pick_roaming_pos and the roaming coin flip.
    /// </summary>
    private System.Random rnd;

    /// <summary>
    /// Only the grid's shape is used later; GetAction replaces the grid itself every turn. Roaming
    /// limits are fixed at five converts, an eight-tile radius and a 40% start chance.
    /// </summary>
    public AI_Example_Talrefen(int[,] Grid)
    {
        max_time_standing_still = 5;
        roaming_dist = 8;
        roaming_prob = 0.4;

        this.Grid = Grid;
        nr_rows = Grid.GetLength(0);
        nr_columns = Grid.GetLength(1);
        diagonal_field = Math.Sqrt(Math.Pow(nr_rows, 2) + Math.Pow(nr_columns, 2));

        goal = null;
        goal_x_y = new int[2];

        roaming = false;
        time_standing_still = 0;
        goal_roaming = new int[2];
        goal_roaming[0] = -1;
        rnd = new System.Random();
    }

    /// <summary>
    /// _player_nr is 1-based, and the fields are set first because the scoring methods read them.
    /// </summary>
    public string GetAction(int[,] Grid, ArrayList players, int _player_nr)
    {
        this._player_nr = _player_nr;
        this.Grid = Grid;
        this.player = (Player_struct)(players[_player_nr - 1]);
        this.players = players;

        string action = null;

        // Holds a ripe crop code or 0 from crop_in_world, not a time; it is only copied into
        // goal_type.
        int cur_time = crop_in_world();

        // The planting search runs twice, once to test and once to fetch the target, on the same
        // grid, so both give the same tile. As this branch is first, holding seeds takes priority
        // over harvesting even when crops are ripe.
        if (have_seeds() && get_pos_planting_coop()[0] != -1)
        {
            goal = "Plant_Seed";
            goal_x_y = get_pos_planting_coop();
            goal_type = grass;
            action = go_to(goal_x_y[0], goal_x_y[1]);
            if (action == "on-target")
            {
                action = "plant";
            }
        }
        else if (get_pos_harvesting_coop()[0] != -1)
        {
            goal = "Get_Crop";
            goal_x_y = get_pos_harvesting_coop();
            goal_type = cur_time;
            action = go_to(goal_x_y[0], goal_x_y[1]);
            if (action == "on-target")
            {
                action = "harvest";
            }
        }
        else if (!has_future_crops() && get_pos_harvesting_comp()[0] != -1)
        {
            goal = "Get_Crop";
            goal_x_y = get_pos_harvesting_comp();
            goal_type = cur_time;
            action = go_to(goal_x_y[0], goal_x_y[1]);
            if (action == "on-target")
            {
                action = "harvest";
            }
        }
        else
        {
            goal = "Walk_Around";

            // Converts on the good position until the counter maxes out; then each turn continues
            // a trip, starts one with roaming_prob chance, or converts in place.
            if (time_standing_still < max_time_standing_still && !roaming)
            {
                int[] good_pos = find_good_position_coop();
                goal_x_y[0] = good_pos[0];
                goal_x_y[1] = good_pos[1];
                action = go_to(goal_x_y[0], goal_x_y[1]);
                if (action == "on-target")
                {
                    action = "convert";
                    time_standing_still++;
                }
            }
            else if (roaming || rnd.NextDouble() < roaming_prob)
            {
                time_standing_still = 0;
                action = roam();
                if (action == "on-target")
                {
                    action = "convert";
                    roaming = false;
                    // Forces a fresh random target for the next trip.
                    goal_roaming[0] = -1;
                }
                else
                {
                    roaming = true;
                }
            }
            else
            {
                // Counter maxed out, no trip running and the coin flip declined roaming.
                action = "convert";
            }
        }
        return action;
    }

    /// <summary>
    /// Keeps the pending target across calls so the player keeps steering toward one tile.
    /// </summary>
    public string roam()
    {
        if (goal_roaming[0] == -1)
        {
            var out_coord = pick_roaming_pos();
            goal_roaming[0] = out_coord[0];
            goal_roaming[1] = out_coord[1];
        }

        return go_to(goal_roaming[0], goal_roaming[1]);
    }

    /// <summary>
    /// Offsets each axis by a uniform integer in -8..8 (Next excludes its upper bound) and clamps
    /// to the grid edges.
    /// </summary>
    public int[] pick_roaming_pos()
    {
        int x_coord = player.posx + rnd.Next(-roaming_dist, roaming_dist + 1);
        int y_coord = player.posy + rnd.Next(-roaming_dist, roaming_dist + 1);
        if (x_coord < 0) { x_coord = 0; }
        if (y_coord < 0) { y_coord = 0; }
        if (x_coord >= nr_rows) { x_coord = nr_rows - 1; }
        if (y_coord >= nr_columns) { y_coord = nr_columns - 1; }

        int[] arr = { x_coord, y_coord };
        return arr;

    }

    /// <summary>
    /// With both axes off, it returns a gap-closing move with 45% each, an opposite move with 2.5%
    /// each, or "convert" with 5%; with one axis off the move is fixed. A larger goal row gives
    /// "up" and a larger goal column gives "left".
    /// </summary>
    public string go_to(int goal_x, int goal_y)
    {
        if (player.posx < goal_x && player.posy < goal_y)
        {
            // up/right (q)
            double pi = rnd.NextDouble();

            // Cumulative thresholds on a draw in [0, 1): 0.45, 0.9, 0.925, 0.95.
            if (pi < 0.45) { return "up"; }
            else if (pi < 0.9) { return "left"; }
            else if (pi < 0.925) { return "down"; }
            else if (pi < 0.95) { return "right"; }
            else { return "convert"; }
        }
        else if (player.posx < goal_x && player.posy > goal_y)
        {
            // up/left (e)
            double pi = rnd.NextDouble();

            if (pi < 0.45) { return "up"; }
            else if (pi < 0.9) { return "right"; }
            else if (pi < 0.925) { return "down"; }
            else if (pi < 0.95) { return "left"; }
            else { return "convert"; }
        }
        else if (player.posx > goal_x && player.posy < goal_y)
        {
            // down/right (x)
            double pi = rnd.NextDouble();

            if (pi < 0.45) { return "down"; }
            else if (pi < 0.9) { return "left"; }
            else if (pi < 0.925) { return "up"; }
            else if (pi < 0.95) { return "right"; }
            else { return "convert"; }
        }
        else if (player.posx > goal_x && player.posy > goal_y)
        {
            // down/left (z)
            double pi = rnd.NextDouble();

            if (pi < 0.45) { return "down"; }
            else if (pi < 0.9) { return "right"; }
            else if (pi < 0.925) { return "up"; }
            else if (pi < 0.95) { return "left"; }
            else { return "convert"; }
        }
        else if (player.posx < goal_x)
        {
            return "up";
        }
        else if (player.posx > goal_x)
        {
            return "down";
        }
        else if (player.posy < goal_y)
        {
            return "left";
        }
        else if (player.posy > goal_y)
        {
            return "right";
        }
        else
        {
            // Sentinel that GetAction replaces; it is not a game action.
            return "on-target";
        }
    }

    /// <summary>
    /// True if any tile holds 11 or 12, i.e. this player's crop still growing.
    /// </summary>
    public bool has_future_crops()
    {
        for (int i = 0; i < nr_rows; i++)
        {
            for (int j = 0; j < nr_columns; j++)
            {
                if (own_crop - 3 < Grid[i, j] && Grid[i, j] < own_crop) { return true; }
            }
        }
        return false;
    }

    /// <summary>
    /// Ring search by Manhattan radius, testing the four tiles at (±a, ±(i-a)) for each split of i,
    /// so the first hit is nearest; null means no tile holds item_ID.
    /// </summary>
    public int[] get_pos_item_closest(int item_ID)
    {
        int[] pos_item = new int[2];
        int[] net_off = new int[2];
        int radius = nr_rows + nr_columns;

        if (Grid[player.posx, player.posy] == item_ID)
        {
            pos_item[0] = player.posx;
            pos_item[1] = player.posy;
            return pos_item;
        }

        for (int i = 1; i <= radius; i++)
        {
            net_off[0] = 0;
            while (net_off[0] <= i)
            {
                net_off[1] = i - net_off[0];
                pos_item[0] = player.posx - net_off[0];
                // Rows or columns outside the grid are skipped by these checks rather than
                // indexed.
                if (pos_item[0] >= 0)
                {
                    pos_item[1] = player.posy - net_off[1];
                    if (pos_item[1] >= 0 && Grid[pos_item[0], pos_item[1]] == item_ID) { return pos_item; }

                    pos_item[1] = player.posy + net_off[1];
                    if (pos_item[1] < this.nr_columns && Grid[pos_item[0], pos_item[1]] == item_ID) { return pos_item; }
                }

                pos_item[0] = player.posx + net_off[0];
                if (pos_item[0] < this.nr_rows)
                {
                    pos_item[1] = player.posy - net_off[1];
                    if (pos_item[1] >= 0 && Grid[pos_item[0], pos_item[1]] == item_ID) { return pos_item; }

                    pos_item[1] = player.posy + net_off[1];
                    if (pos_item[1] < this.nr_columns && Grid[pos_item[0], pos_item[1]] == item_ID) { return pos_item; }
                }

                net_off[0] = net_off[0] + 1;
            }
        }
        return null;
    }

    public bool have_seeds()
    {
        if (player.nr_seeds > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// First ripe code in all_crop order found anywhere, or 0 if none.
    /// </summary>
    public int crop_in_world()
    {
        for (int j = 0; j < all_crop.Count; j++)
        {
            var crop = all_crop[j];
            for (int i = 0; i < nr_rows; i++)
            {
                for (int k = 0; k < nr_columns; k++)
                {
                    if (Grid[i, k] == crop) { return crop; }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Box {minRow, minCol, maxRow, maxCol} over codes 11..13 for own_crop 13; with no match it
    /// keeps {nr_rows, nr_columns, 0, 0}.
    /// </summary>
    public int[] crop_bounds(int own_crop)
    {
        int[] rectangle = new int[4];
        rectangle[0] = nr_rows;
        rectangle[1] = nr_columns;
        rectangle[2] = 0;
        rectangle[3] = 0;

        for (int i = 0; i < nr_rows; i++)
        {
            for (int j = 0; j < nr_columns; j++)
            {
                if (own_crop - 2 <= Grid[i, j] && Grid[i, j] <= own_crop)
                {
                    if (i < rectangle[0]) { rectangle[0] = i; }
                    if (j < rectangle[1]) { rectangle[1] = j; }
                    if (i > rectangle[2]) { rectangle[2] = i; }
                    if (j > rectangle[3]) { rectangle[3] = j; }
                }
            }
        }

        return rectangle;
    }

    /// <summary>
    /// Same box as crop_bounds but over tiles holding exactly one code, so a single growth stage
    /// can be framed; an absent code leaves the seed values.
    /// </summary>
    public int[] state_crop_bounds(int state_crop)
    {
        int[] rectangle = new int[4];
        rectangle[0] = nr_rows;
        rectangle[1] = nr_columns;
        rectangle[2] = 0;
        rectangle[3] = 0;

        for (int i = 0; i < nr_rows; i++)
        {
            for (int j = 0; j < nr_columns; j++)
            {
                if (Grid[i, j] == state_crop)
                {
                    if (i < rectangle[0]) { rectangle[0] = i; }
                    if (j < rectangle[1]) { rectangle[1] = j; }
                    if (i > rectangle[2]) { rectangle[2] = i; }
                    if (j > rectangle[3]) { rectangle[3] = j; }
                }
            }
        }
        return rectangle;
    }

    public int distance(int x1, int y1, int x2, int y2)
    {
        return Math.Abs(x1 - x2) + Math.Abs(y1 - y2);
    }

    /// <summary>
    /// Nearest other player's Manhattan distance over rows+columns; 1.0 when there is no other
    /// player.
    /// </summary>
    public double player_distance_score(int x, int y)
    {
        int shortest_distance = nr_rows + nr_columns;
        foreach (Player_struct plr in this.players)
        {
            if (plr._player_nr != this._player_nr)
            {
                int dist = distance(plr.posx, plr.posy, x, y);
                if (dist < shortest_distance) { shortest_distance = dist; }
            }
        }
        return (double)shortest_distance / (nr_rows + nr_columns);
    }

    /// <summary>
    /// Keeps the largest Manhattan distance to any other player, over rows+columns; it starts at 0,
    /// so with no opponents it returns 0. Opponents 4 and 10 steps away on a 20x20 grid give 10/40
    /// = 0.25.
    /// </summary>
    public double alternative_player_distance_score(int x, int y)
    {
        int shortest_distance = 0;
        foreach (Player_struct plr in this.players)
        {
            if (plr._player_nr != this._player_nr)
            {
                int dist = distance(plr.posx, plr.posy, x, y);
                if (dist > shortest_distance) { shortest_distance = dist; }
            }
        }
        return (double)shortest_distance / (nr_rows + nr_columns);
    }

    /// <summary>
    /// Best-scoring grass tile; strict &gt; keeps the first of equal scores in row-major order, and
    /// pos[0] stays -1 if nothing scores above zero.
    /// </summary>
    public int[] get_pos_planting_coop()
    {
        int[] pos = new int[2];
        pos[0] = -1;
        double best_value = 0.0;

        int[] crop_field = crop_bounds(this.own_crop);

        for (int x = 0; x < this.nr_rows; x++)
        {
            for (int y = 0; y < this.nr_columns; y++)
            {
                if (Grid[x, y] == this.grass)
                {
                    double tmp = eval_planting_coop(x, y, crop_field);
                    if (tmp > best_value)
                    {
                        best_value = tmp;
                        pos[0] = x;
                        pos[1] = y;
                    }
                }
            }
        }
        return pos;
    }

    /// <summary>
    /// Averages three equally weighted terms: closeness of the farthest opponent, compactness of
    /// the crop box if (x, y) joined it, and closeness to this player.
    /// </summary>
    public double eval_planting_coop(int x, int y, int[] crop_bounds)
    {
        if (Grid[x, y] != this.grass) { return 0.0; }

        double player_dist_score = alternative_player_distance_score(x, y);

        // Row span of the own-crop box, widened by how far x lies outside it.
        int net_off_width = crop_bounds[2] - crop_bounds[0];
        if (x < crop_bounds[0])
        {
            net_off_width = net_off_width + crop_bounds[0] - x;
        }
        else if (x > crop_bounds[2])
        {
            net_off_width = net_off_width + x - crop_bounds[2];
        }

        int net_off_height = crop_bounds[3] - crop_bounds[1];
        if (y < crop_bounds[1])
        {
            net_off_height = net_off_height + crop_bounds[1] - y;
        }
        else if (y > crop_bounds[3])
        {
            net_off_height = net_off_height + y - crop_bounds[3];
        }

        // With no own crop growing and none in hand, a fixed 1x1 spread gives every grass tile the
        // same crop term.
        if (!has_future_crops() && this.player.nr_crops == 0)
        {
            net_off_width = 1;
            net_off_height = 1;
        }

        double crop_score = (Math.Sqrt(Math.Pow(net_off_width, 2) + Math.Pow(net_off_height, 2))) / this.diagonal_field;
        double mov_score = (double)(distance(this.player.posx, this.player.posy, x, y)) / (nr_rows + nr_columns);
        double alpha = 1.0;
        double beta = 1.0;
        double gamma = 1.0;

        // On a 20x20 grid with farthest opponent 10 away (0.25), box rows 5..7, columns 5..7 and
        // candidate (8, 6) (crop_score ≈ 0.13), player 6 away (0.15): (0.75 + 0.87 + 0.85)/3 ≈
        // 0.82.
        double res = (alpha * (1 - player_dist_score) + beta * (1 - crop_score) + gamma * (1 - mov_score)) / (alpha + beta + gamma);

        return res;
    }

    /// <summary>
    /// Only tiles holding 13 are scored; -1 in pos[0] means none exists.
    /// </summary>
    public int[] get_pos_harvesting_coop()
    {
        int[] pos = new int[2];
        pos[0] = -1;
        double best_value = 0.0;

        for (int x = 0; x < this.nr_rows; x++)
        {
            for (int y = 0; y < this.nr_columns; y++)
            {
                if (Grid[x, y] == this.own_crop)
                {
                    double tmp = eval_harvesting_coop(x, y);
                    if (tmp > best_value)
                    {
                        best_value = tmp;
                        pos[0] = x;
                        pos[1] = y;
                    }
                }
            }
        }
        return pos;
    }

    /// <summary>
    /// Weights closeness to this player ten times more than distance from opponents: an opponent 20
    /// of 40 away and the player 4 of 40 away give (0.5 + 10·0.9)/11 ≈ 0.86. Because 1 - mov_score
    /// is above zero on any grid, every own ripe tile scores above zero.
    /// </summary>
    public double eval_harvesting_coop(int x, int y)
    {
        if (Grid[x, y] != this.own_crop) { return 0.0; }

        double player_dist_score = player_distance_score(x, y);

        double mov_score = (double)(distance(this.player.posx, this.player.posy, x, y)) / (nr_rows + nr_columns);
        double alpha = 1.0;
        double beta = 10.0;

        double res = (alpha * player_dist_score + beta * (1 - mov_score)) / (alpha + beta);

        return res;

    }

    /// <summary>
    /// Scores tiles holding any ripe code, giving each its crop type's share of all crop tiles.
    /// </summary>
    public int[] get_pos_harvesting_comp()
    {
        int[] pos = new int[2];
        pos[0] = -1;
        double best_value = 0.0;

        double[] proportions = get_proportions();

        for (int x = 0; x < this.nr_rows; x++)
        {
            for (int y = 0; y < this.nr_columns; y++)
            {
                if (this.all_crop.Contains(Grid[x, y]))
                {
                    double opp_proportion = 0.0;

                    for (int c = 0; c < 4; c++)
                    {
                        if (Grid[x, y] == this.all_crop[c])
                        {
                            opp_proportion = proportions[c];
                        }
                    }

                    double tmp = eval_harvesting_comp(x, y, opp_proportion, 0);
                    if (tmp > best_value)
                    {
                        best_value = tmp;
                        pos[0] = x;
                        pos[1] = y;
                    }
                }
            }
        }
        return pos;
    }

    /// <summary>
    /// remaining_time lowers the accepted code by that many stages. The score favours tiles near
    /// opponents, near this player and of crops covering more of the field.
    /// </summary>
    public double eval_harvesting_comp(int x, int y, double opponent_proportion, int remaining_time)
    {
        bool is_harvestible = false;
        foreach (int crop in this.all_crop)
        {
            if (Grid[x, y] == (crop - remaining_time))
            {
                is_harvestible = true;
            }
        }
        if (!is_harvestible) { return 0.0; }

        double player_dist_score = player_distance_score(x, y);

        double mov_score = (double)(distance(this.player.posx, this.player.posy, x, y)) / (nr_rows + nr_columns);
        double alpha = 1.0;
        double beta = 1.0;
        double gamma = 1.0;

        double res = (alpha * (1 - player_dist_score) + beta * (1 - mov_score) + gamma * opponent_proportion) / (alpha + beta + gamma);

        return res;
    }

    /// <summary>
    /// Per-type share of tiles in ranges c-2..c; the ranges are disjoint, and a type with no tiles
    /// gets 0.0, avoiding a zero division.
    /// </summary>
    public double[] get_proportions()
    {
        int[] nr_all_crops = new int[4];

        for (int i = 0; i < 4; i++)
        {
            nr_all_crops[i] = 0;
        }

        for (int i = 0; i < nr_rows; i++)
        {
            for (int j = 0; j < nr_columns; j++)
            {
                for (int c = 0; c < 4; c++)
                {
                    if (this.all_crop[c] - 3 < Grid[i, j] && Grid[i, j] <= this.all_crop[c])
                    {
                        nr_all_crops[c]++;
                    }
                }
            }
        }

        int nr_total_crops = 0;

        for (int i = 0; i < 4; i++)
        {
            nr_total_crops = nr_total_crops + nr_all_crops[i];
        }

        double[] crops_proportions = new double[4];

        for (int i = 0; i < 4; i++)
        {
            if (nr_all_crops[i] == 0)
            {
                crops_proportions[i] = 0.0;
            }
            else
            {
                crops_proportions[i] = (double)nr_all_crops[i] / nr_total_crops;
            }
        }

        return crops_proportions;
    }


    /// <summary>
    /// Finds its own stage nearest ripe (13, then 12, then 11) and returns the integer centre of
    /// the box of tiles at that code; rows 2..5 give (2+5)/2.0 = 3.5, truncated to 3. The centre
    /// need not be a crop tile. With no own crop tiles it uses the competitive search.
    /// </summary>
    private int[] find_good_position_coop()
    {
        int cur_time = get_time_until_crop_coop();
        int[] good_pos = new int[2];
        if (cur_time != -1)
        {
            int[] bounds = state_crop_bounds(this.own_crop - cur_time);
            good_pos = new int[2];
            good_pos[0] = (int)((bounds[0] + bounds[2]) / 2.0);
            good_pos[1] = (int)((bounds[1] + bounds[3]) / 2.0);
        }
        else
        {
            good_pos = find_good_position_comp();
        }

        return good_pos;
    }

    /// <summary>
    /// Returns 0, 1 or 2 for the nearest-to-ripe own stage, checking the whole grid per stage, or
    /// -1 if no tile holds 11..13.
    /// </summary>
    private int get_time_until_crop_coop()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < nr_rows; j++)
            {
                for (int k = 0; k < nr_columns; k++)
                {
                    if (Grid[j, k] == (this.own_crop - i)) { return i; }
                }

            }
        }
        return -1;
    }

    /// <summary>
    /// Waits where crops of any type are fewest stages from ripe, scored by eval_harvesting_comp;
    /// with no crop tile in range it heads for the opponent with the most seeds.
    /// </summary>
    public int[] find_good_position_comp()
    {
        int[] good_pos;

        double best_value = 0.0;
        double[] proportions = get_proportions();
        int cur_time = get_time_until_crop_comp();

        if (cur_time == -1)
        {
            Debug.Log("Leading_player");
            good_pos = leading_player_pos();
        }
        else
        {
            good_pos = new int[2];

            for (int x = 0; x < this.nr_rows; x++)
            {
                for (int y = 0; y < this.nr_columns; y++)
                {
                    double opp_proportion = 0.0;

                    for (int c = 0; c < 4; c++)
                    {
                        // Only tiles at exactly cur_time stages from ripe get a share; others
                        // score 0 anyway.
                        if (Grid[x, y] == this.all_crop[c] - cur_time)
                        {
                            opp_proportion = proportions[c];
                        }
                    }

                    double tmp = eval_harvesting_comp(x, y, opp_proportion, cur_time);
                    if (tmp > best_value)
                    {
                        best_value = tmp;
                        good_pos[0] = x;
                        good_pos[1] = y;
                    }
                }
            }


        }
        return good_pos;
    }

    /// <summary>
    /// Fewest stages (0..2) between any crop tile and its ripe code, or -1 if no tile lies in a
    /// crop range.
    /// </summary>
    private int get_time_until_crop_comp()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < nr_rows; j++)
            {
                for (int k = 0; k < nr_columns; k++)
                {
                    foreach (int crop in this.all_crop)
                    {
                        if (Grid[j, k] == (crop - i)) { return i; }
                    }
                }

            }
        }
        return -1;
    }

    /// <summary>
    /// Opponent with most seeds; the -1 start admits zero-seed opponents, ties keep the earliest,
    /// and {0, 0} means no opponents.
    /// </summary>
    private int[] leading_player_pos()
    {
        int[] good_pos = new int[2];
        int nr_seeds = -1;
        foreach (Player_struct plr in this.players)
        {
            if (plr._player_nr != this._player_nr && plr.nr_seeds > nr_seeds)
            {
                nr_seeds = plr.nr_seeds;
                good_pos[0] = plr.posx;
                good_pos[1] = plr.posy;
            }
        }
        return good_pos;
    }
}
