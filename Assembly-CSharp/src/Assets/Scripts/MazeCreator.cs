/*
 * Generates a grid maze by searching over random seeds, then turns the chosen maze into a tiling.
 * The public CreateMaze builds a binary-tree maze for each seed, walls off its dead ends, and
 * scores it by branching cells plus weighted dead ends. A sorted set keeps the twenty best seeds.
 * The top seed is then rebuilt, some of its dead ends are carved into neighbours, and the result
 * is wrapped as a tiling. Dead-end search, decision counting and GetPattern all walk the maze
 * recursively from a cell, dropping the side they entered through.
 */
using DalraTix.Collections.Graph;
using DalraTix.Collections.Maze;
using DalraTix.Tiling;
using DalraTix.Tiling.TileSets;
using DalraTix.Tiling.TilingBuilders;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts
{
    class MazeCreator
    {

        /// <summary>
        /// Every private CreateMaze call overwrites this, so after the public CreateMaze it holds
        /// the rebuilt, carved best maze; GetPattern reads it.
        /// </summary>
        public DalraTix.Collections.Maze.Maze<int, int> maze;
        /// <summary>
        /// Static, so all instances share it; it holds the maze last scored in the search loop and
        /// is read by GetGridLabel.
        /// </summary>
        static DalraTix.Collections.Maze.Maze<int, int> tempMaze;
        /// <summary>
        /// Chance for each dead end to be carved open; the public CreateMaze argument overwrites
        /// it.
        /// </summary>
        double PercentConvertedDeadEnds = 0.15;
        int NumberOfIterations = 10000;

        public ITiling2D CreateMaze(int width, int height, double percentConvertedDeadEnds, int numberOfIterations)
        {
            // Ordered by fitness, then by seed, so Min is the weakest kept seed and Max the
            // strongest.
            SortedSet<SeedFitness> FitnessValues = new SortedSet<SeedFitness>(new SeedFitnessComparer());
            PercentConvertedDeadEnds = percentConvertedDeadEnds;
            NumberOfIterations = numberOfIterations;
            System.Random seeds = new System.Random();

            for (int i = 0; i < NumberOfIterations; i++) 
            {
                int seed = seeds.Next();
                Maze<int, int> testMaze = CreateMaze(width, height, seed);
                tempMaze = testMaze;
                int fitnessValueCompare = EvaluateFitness(testMaze);

                FitnessValues.Add(new SeedFitness(seed, fitnessValueCompare));

                // Evicting the minimum once the count passes 20 keeps only the 20 highest-scoring
                // seeds seen so far.
                if (FitnessValues.Count > 20) 
                {
                    FitnessValues.Remove(FitnessValues.Min);
                }

                // Carving happens after scoring, so it has no effect on the fitness recorded for
                // this seed.
                CarveDeadEnds(testMaze, seed);
            }

            // The winner is rebuilt and carved from the same seed, so it comes from the same
            // seeded generators as the scored maze. numberOfIterations must be at least one: Max
            // of an empty set is null, and reading its Seed throws.
            maze = CreateMaze(width, height, FitnessValues.Max.Seed);
            CarveDeadEnds(maze, FitnessValues.Max.Seed);


            return CreateTiling(maze, new AbstractMazeTileSet());
        }

        /// <summary>
        /// Looks for a three-cell path from the start cell. Track 0 tries each open side. Track 1
        /// requires the next cell to have exactly one onward opening. Track 2 accepts a third cell
        /// if any side flag remains. A match lists the farthest cell first: start (2,2) going north
        /// twice gives [(2,4),(2,3),(2,2)] as (col,row). Any failure yields an empty list. It reads
        /// the maze field, so CreateMaze must have run first.
        /// </summary>
        public List<Tuple<int, int>> GetPattern(int startCol, int startRow, int depth = 0, Direction from = 0, int track = 0) 
        {
            // Recursion depth guard; calls past this depth return an empty list.
            if (depth > 5) 
            {
                return new List<Tuple<int, int>>();
            }
            List < Tuple<int, int> > ReturnList = new List<Tuple<int, int>>();
            int totalNumberOfChildren = 0;
            // XOR with from clears the side the walk entered through, leaving only onward
            // openings; at the start from is 0, so nothing is cleared.
            Direction directions = maze.GetDirection(startCol, startRow) ^ from;
            if (track == 0) 
            {
                if (directions.HasFlag(Direction.NORTH)) 
                {
                    ReturnList = GetPattern(startCol, startRow + 1, depth + 1, Direction.SOUTH, 1);
                    // Only a full two-cell tail counts; otherwise ReturnList is overwritten by the
                    // next open side's attempt.
                    if (ReturnList.Count == 2) 
                    { 
                        ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                        return ReturnList;
                    }
                }
                if (directions.HasFlag(Direction.SOUTH))
                {
                    ReturnList = GetPattern(startCol, startRow - 1, depth + 1, Direction.NORTH, 1);
                    if (ReturnList.Count == 2)
                    {
                        ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                        return ReturnList;
                    }
                }
                if (directions.HasFlag(Direction.EAST))
                {
                    ReturnList = GetPattern(startCol + 1, startRow, depth + 1, Direction.WEST, 1);
                    if (ReturnList.Count == 2)
                    {
                        ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                        return ReturnList;
                    }
                }
                if (directions.HasFlag(Direction.WEST))
                {
                    ReturnList = GetPattern(startCol - 1, startRow, depth + 1, Direction.EAST, 1);
                    if (ReturnList.Count == 2)
                    {
                        ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                        return ReturnList;
                    }
                }
            }
            else if(track == 1) 
            {
                Direction nextPathway = 0;
                int nextCol = 0;
                int nextRow = 0;
                if (directions.HasFlag(Direction.NORTH))
                {
                    nextPathway = Direction.NORTH;
                    nextCol = startCol;
                    nextRow = startRow + 1;
                    totalNumberOfChildren++;
                }
                if (directions.HasFlag(Direction.SOUTH))
                {
                    nextPathway = Direction.SOUTH;
                    nextCol = startCol;
                    nextRow = startRow - 1;
                    totalNumberOfChildren++;
                }
                if (directions.HasFlag(Direction.EAST))
                {
                    nextPathway = Direction.EAST;
                    nextCol = startCol + 1;
                    nextRow = startRow;
                    totalNumberOfChildren++;
                }
                if (directions.HasFlag(Direction.WEST))
                {
                    nextPathway = Direction.WEST;
                    nextCol = startCol - 1;
                    nextRow = startRow;
                    totalNumberOfChildren++;
                }
                // A cell with zero or several onward openings ends the pattern, so only
                // single-exit corridor cells continue it.
                if (totalNumberOfChildren == 1) 
                {
                    ReturnList = GetPattern(nextCol, nextRow, depth + 1, nextPathway, 2);
                    // A one-cell tail from track 2 becomes two cells here, which is the count
                    // track 0 checks for.
                    if (ReturnList.Count == 1)
                    {
                        ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                        return ReturnList;
                    }
                    else 
                    {
                        return ReturnList;
                    }
                }
                else 
                {
                    return new List<Tuple<int, int>>();
                }
            }
            else if (track == 2) 
            {
                // The third cell is accepted as soon as any side flag is set; which side does not
                // matter.
                ReturnList = new List<Tuple<int, int>>();
                if (directions.HasFlag(Direction.NORTH))
                {
                    ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                    return ReturnList;
                }
                if (directions.HasFlag(Direction.SOUTH))
                {
                    ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                    return ReturnList;
                }
                if (directions.HasFlag(Direction.EAST)) 
                {
                    ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                    return ReturnList;
                }
                if (directions.HasFlag(Direction.WEST))
                {
                    ReturnList.Add(new Tuple<int, int>(startCol, startRow));
                    return ReturnList;
                }
            }

            return new List<Tuple<int, int>>();
        }

        /// <summary>
        /// Builds one binary-tree maze from a seed and walls off its dead ends; it also overwrites
        /// the maze field as a side effect.
        /// </summary>
        private Maze<int, int> CreateMaze(int width, int height, int seed)
        {
            IMazeBuilder<int, int> mazeBuilder = new MazeBuilderBinaryTree<int, int>(width, height, MazeBuilderUtility<int, int>.DummyNodeValues, MazeBuilderUtility<int, int>.DummyEdgeValues);
            // Seeding the builder's generator is what lets the winning seed be rebuilt into the
            // same maze later.
            mazeBuilder.RandomGenerator = new System.Random(seed); 
            mazeBuilder.CreateMaze();
            TrimDeadEnds(mazeBuilder);
            maze = mazeBuilder.GetMaze();
            return mazeBuilder.GetMaze();
        }

        /// <summary>
        /// Walls off the single opening of each dead end except the start cell, disconnecting those
        /// cells from the rest of the maze.
        /// </summary>
        private void TrimDeadEnds(IMazeBuilder<int, int> maze)
        {
            // GetDeadEnds returns Vector2(row, col), so x is the row and y the column, which is
            // why the arguments below are swapped.
            foreach (Vector2 vector in GetDeadEnds(maze.GetMaze(), startCol:0, startRow:0, from:Direction.NONE)) 
            {
                if ((int)vector.x != 0 || (int)vector.y != 0) 
                {
                    // Clearing the SELF flag leaves only the opening flags, and a dead end has
                    // one, so one comparison matches. NORTH leads to row + 1, SOUTH to row - 1,
                    // EAST to column + 1 and WEST to column - 1.
                    int direction = (int)maze.GetMaze().GetDirection((int)vector.y, (int)vector.x) ^ (int)Direction.SELF;
                    if (direction == (int)Direction.NORTH)
                    {
                        maze.AddWall((int)vector.y, (int)vector.x, (int)vector.y, (int)vector.x + 1, true);
                    }
                    if (direction == (int)Direction.SOUTH)
                    {
                        maze.AddWall((int)vector.y, (int)vector.x, (int)vector.y, (int)vector.x - 1, true);
                    }
                    if (direction == (int)Direction.EAST)
                    {
                        maze.AddWall((int)vector.y, (int)vector.x, (int)vector.y + 1, (int)vector.x, true);
                    }
                    if (direction == (int)Direction.WEST)
                    {
                        maze.AddWall((int)vector.y, (int)vector.x, (int)vector.y - 1, (int)vector.x, true);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a random closed side of some dead ends, joining each to a neighbour and so adding
        /// loops. The candidate list is taken before any carving. A Random seeded with seed makes
        /// the choices repeatable for the same maze.
        /// </summary>
        public void CarveDeadEnds(Maze<int, int> maze, int seed)
        {
            List<Vector2> candidate = GetDeadEnds(maze, startCol: 0, startRow: 0, from: Direction.NONE);
            System.Random random = new System.Random(seed);
            foreach (Vector2 vector in candidate) 
            {

                // One draw per candidate, taken before the start-cell check so the sequence stays
                // in step; with 0.15, about 15 percent of dead ends are carved.
                if (random.NextDouble() < PercentConvertedDeadEnds) 
                {
                    if ((int)vector.x != 0 || (int)vector.y != 0) 
                    {
                        Direction carveDirection = GetDirection(maze, (int)vector.x, (int)vector.y, random);
                        // The passage is opened on both cells, the dead end and the neighbour
                        // across the chosen side, so it is open from either direction.
                        maze.AddOpening((int)vector.y, (int)vector.x, carveDirection);
                        if (carveDirection == Direction.NORTH)
                        {
                            maze.AddOpening((int)vector.y, (int)vector.x + 1, Direction.SOUTH);
                        }
                        if (carveDirection == Direction.SOUTH)
                        {
                            maze.AddOpening((int)vector.y, (int)vector.x - 1, Direction.NORTH);
                        }
                        if (carveDirection == Direction.EAST)
                        {
                            maze.AddOpening((int)vector.y + 1, (int)vector.x, Direction.WEST);
                        }
                        if (carveDirection == Direction.WEST)
                        {
                            maze.AddOpening((int)vector.y - 1, (int)vector.x, Direction.EAST);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks at random one closed side of the dead end at (row, col) that stays inside the grid
        /// and does not lead into the start cell (0,0).
        /// </summary>
        private Direction GetDirection(Maze<int,int> maze, int row, int col, System.Random r) 
        {
            // Starting from ALL and toggling off the cell's own flags leaves the closed sides.
            Direction pick = Direction.ALL;
            pick ^= maze.GetDirection(col, row);

            // A dead end has one opening and so three closed sides; each side excluded below
            // lowers the count.
            int maxPick = 3;
            int top = 0;
            // On row 0, SOUTH would leave the grid, and at column 1 WEST would enter the start
            // cell; column 0 at row 1 does the same for SOUTH.
            if (row == 0) 
            { 
                pick ^= Direction.SOUTH; 
                maxPick--;
                if (col == 1)
                {
                    pick ^= Direction.WEST;
                    maxPick--;
                }
            }
            if (row == maze.Height - 1) 
            { 
                pick ^= Direction.NORTH; 
                maxPick--;
            }
            if (col == 0) 
            { 
                pick ^= Direction.WEST; 
                maxPick--;
                if (row == 1)
                {
                    pick ^= Direction.SOUTH;
                    maxPick--;
                }
            }
            if (col == maze.Width - 1) 
            { 
                pick ^= Direction.EAST; 
                maxPick--;
            }
            
            // choice selects the (choice+1)-th set bit of pick, scanning bits upward from 2^0; for
            // example, with two candidates, choice 1 returns the higher flag.
            int choice = r.Next(maxPick);
            int i = -1;
            int count = 0;
            while (count <= choice)
            {

                Direction iDir = (Direction)Math.Pow(2, top);

                if (pick.HasFlag(iDir))
                {
                    i = top;
                    count++;
                }

                top++;
            }
            if (i == -1) 
            {
                return Direction.NONE;
            }
            else
            {
                return (Direction)Math.Pow(2, i);
            }
        }

        /// <summary>
        /// Collects every leaf reachable from the start cell by depth-first recursion, stepping
        /// through each onward opening and never back through from. It needs the openings to form a
        /// tree, because a loop would make the walk revisit cells without end. Cells come back as
        /// Vector2(row, col).
        /// </summary>
        public List<Vector2> GetDeadEnds(Maze<int,int> maze, int startCol, int startRow, Direction from = Direction.NONE) 
        {
            List<Vector2> ret = new List<Vector2>();
            int numPaths = 0;
            Direction directions = maze.GetDirection(startCol, startRow) ^ from;
            if (directions.HasFlag(Direction.NORTH)) 
            {
                ret.AddRange(GetDeadEnds(maze, startCol, startRow + 1, Direction.SOUTH)); 
                numPaths++;
            }
            if (directions.HasFlag(Direction.SOUTH))
            {
                ret.AddRange(GetDeadEnds(maze, startCol, startRow - 1, Direction.NORTH));
                numPaths++;
            }
            if (directions.HasFlag(Direction.EAST))
            {
                ret.AddRange(GetDeadEnds(maze, startCol + 1, startRow, Direction.WEST));
                numPaths++;
            }
            if (directions.HasFlag(Direction.WEST))
            {
                ret.AddRange(GetDeadEnds(maze, startCol - 1, startRow, Direction.EAST));
                numPaths++;
            }
            // No onward opening marks a leaf; the start cell is reported only when it has no
            // openings at all.
            if (numPaths == 0) 
            {
                ret.Add(new Vector2(startRow, startCol));
            }
            return ret;
        }


        /// <summary>
        /// Higher is better: each branching cell scores 1 and each dead end 5, so 4 branch cells
        /// and 6 dead ends give 4 + 30 = 34.
        /// </summary>
        private int EvaluateFitness(Maze<int, int> maze) 
        {
            int numberOfDecisions = GetNumberOfDecisions(maze, 0, 0, Direction.NONE);
            int numberOfDeadEnds = GetDeadEnds(maze, 0, 0, Direction.NONE).Count;
            return numberOfDecisions + 5 * numberOfDeadEnds;
        }

        private float DummyDelegate(IIndexedEdge<int> edge)
        { 
            return 0.0f;
        }

        /// <summary>
        /// Counts the out-edges of node i * 5 + j in tempMaze, so it reflects the maze last scored
        /// in the search loop, not the maze field.
        /// </summary>
        private static int GetGridLabel(int i, int j)
        {
            return (tempMaze.OutEdges(i * 5  + j) as ICollection<IIndexedEdge<int>>).Count;
        }



        /// <summary>
        /// Pairs a seed with the fitness of the maze it produced, so the search can rebuild the
        /// winner.
        /// </summary>
        private class SeedFitness 
        {
            public int Seed;
            public int Fitness;

            public SeedFitness(int seed, int fitness)
            {

  
                Seed = seed;
                Fitness = fitness;
            } 
        }

        private class SeedFitnessComparer : IComparer<SeedFitness> {
            public int Compare(SeedFitness x, SeedFitness y) {
                // Sorts by fitness ascending, with ties broken by seed: (seed 7, 30) sorts after
                // (seed 3, 30), so both stay in the set, while an exact repeat compares equal and
                // is not added again.
                return x.Fitness != y.Fitness ? x.Fitness - y.Fitness : x.Seed.CompareTo(y.Seed);
            }
        }

        /// <summary>
        /// Counts cells with more than one onward opening, walking the tree the same way as
        /// GetDeadEnds; a cell entered from the south with north and east open adds one.
        /// </summary>
        private int GetNumberOfDecisions(Maze<int, int> maze, int startCol, int startRow, Direction from = Direction.NONE) 
        {
            int ret = 0;
            int numPaths = 0;

            Direction directions = maze.GetDirection(startCol, startRow) ^ from;
            if (directions.HasFlag(Direction.NORTH))
            {
                numPaths++;
                ret += GetNumberOfDecisions(maze, startCol, startRow + 1, Direction.SOUTH);
            }
            if (directions.HasFlag(Direction.SOUTH))
            {
                numPaths++;
                ret += GetNumberOfDecisions(maze, startCol, startRow - 1, Direction.NORTH);
            }
            if (directions.HasFlag(Direction.EAST))
            {
                numPaths++;
                ret += GetNumberOfDecisions(maze, startCol + 1, startRow, Direction.WEST);
            }
            if (directions.HasFlag(Direction.WEST))
            {
                numPaths++;
                ret += GetNumberOfDecisions(maze, startCol - 1, startRow, Direction.EAST);
            }
            if (numPaths > 1)
            {
                ret++;
            }

            return ret;
        }


        /// <summary>
        /// Configures a MazeWrapperTilingBuilder with a RandomTileSelector and a
        /// SequentialTilingEnumerator, applies tileSet, and returns the resulting tiling.
        /// </summary>
        private ITiling2D CreateTiling(Maze<int, int> maze, ITileSet tileSet)
        {
            var builder = new MazeWrapperTilingBuilder(maze);
            builder.TileSelector = new RandomTileSelector();
            builder.TilingEnumerator = new SequentialTilingEnumerator();
            builder.UpdateTiling(tileSet);
            return builder.GetTiling();
        }
    }
}
