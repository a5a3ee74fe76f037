using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Greedy solvability check. It repeatedly removes the first available free pair from a working
/// copy and reports how many bricks remain. The caller's list itself is not changed.
/// </summary>
public class FindSeed
{

    /// <summary>
    /// One slot per tile type, 0 to 35. A type outside this range is never paired.
    /// </summary>
    private int[] groups = new int[36];
    public long Time { get; private set; }
    public static int Wins;
    public static int Fail;


    private Stopwatch st = new Stopwatch();
    #region Lists
    private List<BrickBase> freeBricks;
    private List<BrickBase> pairedBricks;
    private List<BrickBase> boardSet;
    #endregion

    public delegate void FindSeedReady(ReturnData rd);
    public static event FindSeedReady OnFindSeedReady;

    public struct ReturnData
    {
        public int Calculation;
        public int RestBricks;
        public float Time;
        public int Pairs;
    };



    public FindSeed() { }

    /// <summary>
    /// RestBricks 0 means the greedy pass cleared the board. Because there is no backtracking, a
    /// non-zero result does not prove the layout unsolvable. Time is in milliseconds.
    /// </summary>
    public ReturnData FindSolution(List<BrickBase> bricks,int id)
    {
        st.Reset();
        
        if (bricks.Count >= 2)
        {
            freeBricks = new List<BrickBase>();
            pairedBricks = new List<BrickBase>();
            boardSet = new List<BrickBase>();
            groups = new int[36];
            boardSet.AddRange(bricks);

            st.Start();
            while (boardSet.Count != 0)
            {
                if (UpdateFreeList())
                {
                    if (SortbyPairs() > 0)
                    { 
                        //двигаем первую пару
                        MatchRemove();
                    }
                    else
                    {
                        // если пар нет, ломаем цикл
                       
                        break;
                    }
                }
                else
                {
                // остались не пофиксенные блоки т.к. free.list < 2.                        
                    
                    break;
                }
            }
        }
        st.Stop();
        return new ReturnData
        {
            Calculation = id,
            RestBricks = bricks.Count < 2 ? bricks.Count : boardSet.Count,
            Time = st.ElapsedMilliseconds
        };
    }
    /// <summary>
    /// Counts types that have at least two free bricks, not pair combinations. For example, free
    /// types {3,3,3,7,7} give 2.
    /// </summary>
    public int GetMovesCount(List<BrickBase> bricks)
    {

        if (bricks.Count >= 2)
        {
            freeBricks = new List<BrickBase>();
            pairedBricks = new List<BrickBase>();
            boardSet = new List<BrickBase>();
            groups = new int[36];
            boardSet.AddRange(bricks);


            if(UpdateFreeList())
                return SortbyPairs();
         
         
        }
        return 0;
    }


    /// <summary>
    /// pairedBricks is filled in ascending type order, so the lowest pairable type is removed
    /// first.
    /// </summary>
    void MatchRemove()
    {

        boardSet.Remove(pairedBricks[0]);
        boardSet.Remove(pairedBricks[1]);

      
    }

    /// <summary>
    /// A brick counts only if nothing covers it and at least one side is open. Returns true only
    /// when two or more bricks qualify.
    /// </summary>
    bool UpdateFreeList()
    {
        int count = 0;
        freeBricks.Clear();
        for (int i = 0; i < boardSet.Count; i++)
        {
            BrickBase tempBrick = boardSet[i];

            if (isOnTop(tempBrick) && isFree(tempBrick))
            {
                freeBricks.Add(tempBrick);
                count++;
            }
        }
        if (count >=2) return true;
        else return false; 
    }


    int SortbyPairs()
    {
        int count = 0;
        int rcount = 0;
        // sorting bricks by pairs
        pairedBricks.Clear();
        for (int type = 0; type < 36; type++)
        {

            BrickBase[] fr = freeBricks.FindAll(br => br.Type == type).ToArray();

            count = fr.GetLength(0);


            if (count >= 2)
            {
                pairedBricks.Add(fr[0]);
                pairedBricks.Add(fr[1]);
                // Tallies accumulate across calls until FindSolution or GetMovesCount reallocates
                // the array.
                groups[type] += count;
                rcount++;
            }
        }

        return rcount;
    }


    /// <summary>
    /// Coordinates are in half-brick units. A brick on the same layer at X±2 with Y within ±1
    /// blocks that side, unless it is dead. One open side is enough.
    /// </summary>
    bool isFree( BrickBase ba)
    {

        // Флаги отображают возможность свободного перемещения кирпича справа и слева, если они не равны true то кирпич заблокирован
        // Given flags are markers of ability to move the brick right or left, if they are false, brick is blocked move
        bool leftFree = true;
        bool rightFree = true;

        int x = ba.X;
        int y = ba.Y;
        int z = ba.Z;


        for (int j = 0; j < boardSet.Count; j++)
        {
            BrickBase temp = boardSet[j];

            // если  справа от кирпича нет кирпичей в последующей половинке - флаг истина
            //if there're no bricks to the right, the flag is true

            if ((temp.Z == z && temp.Y == y && temp.X == x + 2) ||
                (temp.Z == z && temp.Y == y + 1 && temp.X == x + 2) ||
                (temp.Z == z && temp.Y == y - 1 && temp.X == x + 2))
            { rightFree = rightFree && temp.isDead; }


            // если  слева от кирпича нет кирпичей в последующей половинке - флаг истина
            //if there're no bricks to the left, the flag is true
            if ((temp.Z == z && temp.Y == y && temp.X == x - 2) ||
                (temp.Z == z && temp.Y == y + 1 && temp.X == x - 2) ||
                (temp.Z == z && temp.Y == y - 1 && temp.X == x - 2))
            { leftFree = leftFree && temp.isDead; }

        }
        if (leftFree || rightFree)
            return true;
        else
            return false;

    }

    /// <summary>
    /// A brick is covered by any higher-layer brick within ±1 in both X and Y. ID 0 skips the scan
    /// and always counts as on top. The final comparison relies on IDs being unique within the set.
    /// </summary>
    bool isOnTop(BrickBase tempBrick)
    {

        BrickBase cbBrick = tempBrick;

        if (tempBrick.ID != 0)
        {
            //go through all bricks of the set to see if any lies on top of this one
            for (int i = 0; i < boardSet.Count; i++)
            {
                BrickBase temp = boardSet[i];
                if (cbBrick.Z < temp.Z)
                {
                    if (temp.X == tempBrick.X || temp.X == tempBrick.X - 1 || temp.X == tempBrick.X + 1)
                    {
                        if (temp.Y == tempBrick.Y || temp.Y == tempBrick.Y + 1 || temp.Y == tempBrick.Y - 1)
                            cbBrick = temp;
                    }
                }
            }
        }
        //the brick is on top if no covering brick was found
        if (cbBrick.ID == tempBrick.ID)
        {
            return true;
        }
        else
            return false;
    }
}
