using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// There is a set of BrickBase objects in BaseBricks list in BoardManager script.
/// In the Simulator set we have list freeBricks, we gather all movable bricks there.
/// After this we sort them by Pairs, and gather every pair(different) to pairedBricks list.
/// </summary>
public class Simulator : MahjongObject
{
    /// <summary>
    /// Snapshot of movable bricks. It is rebuilt only when UpdateFreeList sees at least two live
    /// bricks.
    /// </summary>
    private List<BrickBase> freeBricks = new List<BrickBase>();
    private List<BrickBase> pairedBricks = new List<BrickBase>();
    /// <summary>
    /// Per-type counts added by every SortbyPairs call. Nothing in this class clears them.
    /// </summary>
    private int[] groups = new int[36];
    public int Moves { get; private set; }
    public bool Hint;
    private int scoreCombo = 0;


    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps a disabled simulator off the static
    /// event. A new game clears the hint flag.
    /// </summary>
    private void OnEnable()
    {
        GameManager.OnGameStateChange += GameManager_OnGameStateChange;
    }

    void GameManager_OnGameStateChange(GameManager.GameState gs)
    {
        if (gs == GameManager.GameState.NewGame)
        {
            Hint = false;
        }
    }

    private void OnDisable()
    {
        GameManager.OnGameStateChange -= GameManager_OnGameStateChange;
    }
    
    /// <summary>
    /// BaseBricks still contains removed bricks, hence the isDead check. With fewer than two live
    /// bricks, false is returned and the previous lists are kept.
    /// </summary>
    public bool UpdateFreeList()
    {
        //если больше двух кирпичей на столе
        if (BoardManager.GetLiveBricks() >= 2)
        {
            freeBricks.Clear();
            foreach (var tempBrick in BoardManager.BaseBricks)
            {
                if (BoardManager.isOnTop(tempBrick) && !tempBrick.isDead && BoardManager.isFree(tempBrick))
                {
                    freeBricks.Add(tempBrick);
                }
            }
            SortbyPairs();
              return true;
        }
        else
        {
            Debug.Log("List count <= 2, seems like end to me!");
            return false;
        }
    }

    /// <summary>
    /// sorting bricks by pairs
    /// writing them on different types of pairs and putting it to a new list
    /// </summary>
    void SortbyPairs()
    {
        List<BrickBase> tempList = new  List<BrickBase>();
        Moves = 0;
        int count = 0;
        pairedBricks.Clear();
        for (int type = 0; type < 36; type++)
        {
            // In world 0, levels below 4, the highest-layer bricks of each type come first, so
            // hints and auto-play pick top bricks.
            if (Config.SelectedWorld == 0 && Config.SelectedLevel < 4)
            {
                //sorting by Z level
                tempList = freeBricks.FindAll(br => br.Type == type)
                    .OrderByDescending(f => f.Z).ToList();
            }
            else tempList = freeBricks.FindAll(br => br.Type == type);

            count = tempList.Count;
            
            if (count >= 2)
            {
                pairedBricks.Add(tempList[0]);
                pairedBricks.Add(tempList[1]);
                groups[type] += count;
                // Moves counts pairable types, not every possible pair.
                Moves++;
              
            }
        }
    }

    /// <summary>
    /// Returns true if any type has gathered at least two bricks
    /// </summary>
    /// <returns></returns>
    bool CheckIfExist(int id)
    { 
        for (int i = 0; i < 36; i++)
        {
            if (groups[i] >= 2) return true;
        }
        return false;
    }

    public void ShowHint()
    {
        // A hint costs one coin and needs a known pair. Hint becomes true, so the next press goes
        // to the branch that clears the highlight.
        if (Bank.Cash>0  && !Hint && pairedBricks.Count > 1)
        {
            Hint = !Hint;
            Bank.Take(1,"Hint");
            pairedBricks[0].Brick.Hint(true);
            pairedBricks[1].Brick.Hint(true);
            UpdateFreeList();
        }
        else if(Hint)
        {
            pairedBricks[0].Brick.Hint(false);
            pairedBricks[1].Brick.Hint(false);
        }
        else if(Bank.Cash==0)
        {
            // Out of coins: opens dialog 5 instead.
            UiManager.ShowDialog(5);
        }
    }

    /// <summary>
    /// Same highlight as ShowHint, but it costs no coins and ignores the balance.
    /// </summary>
    public void TutorialHint()
    {
        if (pairedBricks.Count > 1)
        {
            Hint = !Hint;
            pairedBricks[0].Brick.Hint(true);
            pairedBricks[1].Brick.Hint(true);
            UpdateFreeList();
        }
    }

    /// <summary>
    /// Plays the first known pair and refreshes the lists only when the match succeeds.
    /// </summary>
    public void Play()
    {
        if (pairedBricks.Count >0)
        {
            pairedBricks[0].SetSelected(true, true);
            pairedBricks[1].SetSelected(true, true);
            
            if (BoardManager.isMatch(pairedBricks[0], pairedBricks[1],true))
            {
                 
                   
                    UpdateFreeList();
                
               

            }
        }
        else
        {
            UiManager.ShowInfoDialog("No more moves!");
        }
    }
    /// <summary>
    /// Space key logic
    /// ok in simulator we havent to count score due to bad performance,
    /// in worlds.zero we use it.
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public int Simulate(bool points)
    {
        while (pairedBricks.Count > 0)
        {
            pairedBricks[0].SetSelected(true,true);
            pairedBricks[1].SetSelected(true, true);
            Stack<BrickBase> stack = new Stack<BrickBase>();
            stack.Push(pairedBricks[0]);
            stack.Push(pairedBricks[1]);
            if (BoardManager.isMatch(stack, true))
            { 
                if(points)
                    ScoreManager.Hit(false,Vector3.zero);
                if (!UpdateFreeList())
                    break;
            }
        }
    return BoardManager.GetLiveBricks();
    }
    
}
