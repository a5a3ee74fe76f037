/*
 * Builds and runs a mahjong-solitaire board. A level's digit string is parsed into a layered grid,
 * each 2×2 block marked 1-2-3-4 becomes a tile, and tiles get seeded random types, at most four
 * per type. Tiles are BrickBase records in BaseBricks, and a normal game also instantiates a Brick
 * object for each tile from the prefab of its type. isOnTop and isFree decide which tiles are
 * playable, isMatch removes a free same-type pair and keeps it for one undo, and Shuffle with
 * ChangeTiles redeals the living tiles. Builds call Clean, LoadParentBricks, LoadNewLayout and
 * ParseLayout in that order, and each step feeds the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = System.Object;
using Random = UnityEngine.Random;

public class BoardManager : MahjongObject
{
    public delegate void BoardGameIsReady();

    /// <summary>
    /// Raised at the end of BuildLevel once BaseBricks and TotalCount are set; BuildVirtualLevel
    /// does not raise it.
    /// </summary>
    public static event BoardGameIsReady OnBoardReady;
    public static event BoardGameIsReady OnBoardGrounded;

    /// <summary>
    /// Tile prefabs indexed by type. The initial 37 slots differ from the 36 that LoadParentBricks
    /// checks for, so the first build always searches the scene for them.
    /// </summary>
    private GameObject[] ParentBricks = new GameObject[37];

    /// <summary>
    /// Cells as [layer, row, column]: 5 layers of 18 rows by 32 columns, one digit each, filled by
    /// LoadNewLayout.
    /// </summary>
    int[,,] iBoard = new int[5, 18, 32];
    int[,] mBoard = new int[9, 16];

    private const int w = 32;
    private const int h = 18;
    private const int mw = 16;
    private const int mh = 9;

    [HideInInspector] public List<BrickBase> BaseBricks = new List<BrickBase>();
    private int startx, starty;
    private float heightOffset = 2f;

    /// <summary>
    /// One entry per matched pair, the first brick popped in isMatch; only Clean empties it.
    /// </summary>
    public Stack<BrickBase> LastHitBrick = new Stack<BrickBase>();
    /// <summary>
    /// The last matched pair, kept so RestoreJustKilled can undo one move; Clean and Shuffle clear
    /// it.
    /// </summary>
    private List<BrickBase> JustKilled = new List<BrickBase>();

    private Vector3 StartPoz = new Vector3(-1f, 0, -0.2f);
    [SerializeField] private Vector3 BrickOffset = new Vector3(0.5f, 0.41f, -0.68f);
    [SerializeField] private Vector3[] positionOffset = new Vector3[10];

    /// <summary>
    /// Per-type count of tiles already dealt; Randomize allows at most 4 per type.
    /// </summary>
    private int[] typeGroup = new int[36];
    private MonoRandom pseudRandom;

    public LevelsManager.Info CurrentLevel;
    private int brickCount;

    public Color32 FadeColor;
    public Color32 NormalColor;
    public Color32 SelectionColor;
    public Color32 HintColor;

    public Transform ParticleDestory;
    public Transform SelectTransform;
    public Transform DeselectTransform;
    private LevelsManager levels;

    public int TotalCount { get; private set; }

    private Stopwatch st = new Stopwatch();

    private int Grounded = 0;
    private GameObject bricksParent;
    public int CurrentSeed { get; private set; }
    MonoRandom rnd = new MonoRandom();

    private void OnEnable()
    {
        LevelsManager.OnLevelDataLoaded += Levels_OnLevelDataLoaded;
    }

    private void OnDisable()
    {
        LevelsManager.OnLevelDataLoaded -= Levels_OnLevelDataLoaded;
    }

    /// <summary>
    /// The lower bound is 1000000000, so the seed is never 0, which BuildLevel reads as a request
    /// for a random seed.
    /// </summary>
    int GetRandomSeed()
    {
        return rnd.Next(1000000000, 1931315528);
    }

    public override void Start()
    {
        base.Start();
        bricksParent = new GameObject("_bricksParent");
    }

    /// <summary>
    /// In the editor the level's stored seeds are stepped through one per call; in a build one of
    /// them is picked at random.
    /// </summary>
    public void NewGame(int world, int index)
    {
        int theSeed = 0;
        CurrentLevel = LevelsManager.GetLevelAsset(world, index);
        
        if (Application.isEditor)
        {
            theSeed = ReturnNextSeed(CurrentLevel);
        }
        else
        {
            theSeed = ReturnRandomSeed(CurrentLevel);
        }
        BuildLevel(theSeed);
        Log.info("Seed IS: " + theSeed);
    }

    /// <summary>
    /// A fresh MonoRandom picks one of the stored seeds; with none stored the seed is fully random.
    /// </summary>
    private int ReturnRandomSeed(LevelsManager.Info li)
    {
        MonoRandom rndm = new MonoRandom();
          if (li.Seeds.Count > 0)
        {
            return li.Seeds[rndm.Next(0, li.Seeds.Count)];
        }
        Debug.Log("Warning! This is RANDOM seed!");
        return GetRandomSeed();
    }

    private int currentSeedIndex = 0;
    /// <summary>
    /// currentSeedIndex lives on this component, so successive games continue the sequence: with 3
    /// seeds the calls return seeds 0, 1, 2, then 0 again.
    /// </summary>
    int ReturnNextSeed(LevelsManager.Info li)
    {
        int s = 0;
        if (currentSeedIndex < li.Seeds.Count)
        {
           s = li.Seeds[currentSeedIndex];
           Log.warning("Seed Index: " + currentSeedIndex + "/" + (li.Seeds.Count - 1) + ", " + s);
            currentSeedIndex++;
            return s;
        }
        else
        {
            // Past the end it wraps to the first seed; an empty list gets a random seed.
            currentSeedIndex = 0;
            return li.Seeds.Count > 0 ? ReturnNextSeed(li) : ReturnRandomSeed(li);
        }

    }

    /// <summary>
    /// A virtual game creates only BrickBase records, with no scene objects and no OnBoardReady; a
    /// normal one passes seed 0, which BuildLevel replaces with a random seed.
    /// </summary>
    public void NewTempGame(bool virtualGame)
    {
        CurrentLevel = GameManager.CurrentLevelJson;
        if (virtualGame)
            BuildVirtualLevel();
        else
            BuildLevel(0);
    }


    private void BuildLevel(int seed)
    {
        if (seed == 0)
            seed = GetRandomSeed();

        CurrentSeed = seed;
        // ParseLayout draws every type and ID from this generator in scan order, so this seed sets
        // the deal.
        pseudRandom = new MonoRandom(seed);
        // Clean must come first: it resets brickCount and the type quotas that LoadNewLayout and
        // Randomize count up from.
        Clean();
        LoadParentBricks();
        LoadNewLayout();
         if (SceneManager.GetActiveScene().buildIndex == 1)
            heightOffset = 2.55f; 
        ParseLayout(false);
        TotalCount = BaseBricks.Count;
        GameManager.CurrentLevelJson = CurrentLevel;
        if (OnBoardReady != null)
        {
            OnBoardReady();
        }
        
    }

    private void BuildVirtualLevel()
    {
        int seed = GetRandomSeed();
        CurrentSeed = seed;
        pseudRandom = new MonoRandom(seed);
        Clean();
        LoadParentBricks();
        LoadNewLayout();
        ParseLayout(true);
        TotalCount = BaseBricks.Count;
        GameManager.CurrentLevelJson = CurrentLevel;
    }

    private void Levels_OnLevelDataLoaded(int World, int Level, LevelsManager.Info li, bool isLocal)
    {
        // Only server data rebuilds the board; local data is handled elsewhere. The server level
        // is built from its first stored seed, or from a random one when it has none.
        if (!isLocal)
        {
            CurrentLevel = li;
            if (CurrentLevel.LevelData != string.Empty)
            {
                Log.info("Recived server data, levelDataLenght: " + CurrentLevel.LevelData.Length);
                Clean();
                   BuildLevel(li.Seeds.Count > 0 ? li.Seeds[0] : 0);
            }
        }
    }

    public void TestSeeds()
    {
    }

    public int GetLiveBricks()
    {
        int count = 0;
        foreach (var X in BaseBricks)
        {
            if (!X.isDead)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Only living tiles on the same layer can block. Tiles span two columns, so blockers sit at X
    /// − 2 or X + 2 on rows Y − 1 to Y + 1, and the tile is free when either side has none. For
    /// example, a tile at X = 6, Y = 4 is open on the left unless a living tile sits at X = 4 with
    /// Y from 3 to 5.
    /// </summary>
    public bool isFree(BrickBase ba)
    {
        int bx = ba.X;
        int by = ba.Y;

        var b = BaseBricks.FindAll((f) => (f.Z == ba.Z));

        var left = b.FindAll((f) =>
        {
            if (!f.isDead)
            {
                if (f.Y == by && f.X == bx - 2)
                    return true;
                if (f.Y == by - 1 && f.X == bx - 2)
                    return true;
                if (f.Y == by + 1 && f.X == bx - 2)

                    return true;
            }
            return false;
        });
        var right = b.FindAll((f) =>
        {
            if (!f.isDead)
            {
                if (f.Y == by && f.X == bx + 2)
                    return true;
                if (f.Y == by - 1 && f.X == bx + 2)
                    return true;
                if (f.Y == by + 1 && f.X == bx + 2)
                    return true;
            }
            return false;
        });
        if (left.Count == 0 || right.Count == 0)
            return true;

        return false;
    }

    /// <summary>
    /// A living tile gets the normal color only when nothing covers it (isOnTop) and one side is
    /// open (isFree); otherwise it is faded. Dead tiles are left as they are.
    /// </summary>
    public void FadeNotFreeBricks()
    {
        for (int i = 0; i < BaseBricks.Count; i++)
        {
            if (!BaseBricks[i].isDead)
            {
                bool isTop = isOnTop(BaseBricks[i]);

                if (isTop)
                    isTop = isFree(BaseBricks[i]);

                if (isTop)
                {
                    BaseBricks[i].Brick.setNormalColor();
                    continue;
                }
                BaseBricks[i].Brick.setFadeColor();
            }
        }
    }

    /// <summary>
    /// br2 is pushed last, so the stack overload pops it first as t1.
    /// </summary>
    public bool isMatch(BrickBase br1, BrickBase br2, bool fast)
    {
        Stack<BrickBase> tempStack = new Stack<BrickBase>();
        tempStack.Push(br1);
        tempStack.Push(br2);
        return isMatch(tempStack, fast);
    }

    /// <summary>
    /// Consumes the top two entries. A match needs equal types and both tiles free by isFree; both
    /// then die, t1 goes on LastHitBrick, and unless fast is set the pair is kept for undo.
    /// Otherwise both are pushed back in their original order and deselected.
    /// </summary>
    public bool isMatch(Stack<BrickBase> selectedBricks, bool fast = false)
    {
        BrickBase t1 = selectedBricks.Pop();
        BrickBase t2 = selectedBricks.Pop();
        if (t2.Type == t1.Type && isFree(t2) && isFree(t1))
        {
            if (!fast)
            {
                JustKilled.Clear();
                JustKilled.Add(t2);
                JustKilled.Add(t1);
            }
            t2.SetDead(true, fast);
            t1.SetDead(true, fast);
            LastHitBrick.Push(t1);
            return true;
            
        }
        selectedBricks.Push(t2);
        selectedBricks.Push(t1);
        t2.SetSelected(false, fast);
        t1.SetSelected(false, fast);
        return false;
    }
    /// <summary>
    /// Works only while exactly one pair is stored: both records are revived and get newly
    /// instantiated Brick objects at their saved positions. The list is then emptied, so a second
    /// call returns false.
    /// </summary>
    public bool RestoreJustKilled()
    {
        // bricksBefore is used only for the count logged below.
        int bricksBefore = BaseBricks.Count;
        if (JustKilled.Count == 2)
        {
            JustKilled[0].SetDead(false, false);
            JustKilled[1].SetDead(false, false);
            PlaceBrick(JustKilled[0].Position, JustKilled[0]).Restore();
            PlaceBrick(JustKilled[1].Position, JustKilled[1]).Restore();
            JustKilled.Clear();
            Debug.Log(bricksBefore + " "+ BaseBricks.Count);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Covered means any living tile on a higher layer lies within one column and one row, so
    /// half-tile overlaps count. hb changes only when such a tile is found, so the closing ID
    /// comparison tells whether one was. A tile whose ID is 0 skips the scan and always counts as
    /// on top.
    /// </summary>
    public bool isOnTop(BrickBase tempBrick)
    {
        BrickBase hb = tempBrick;
        if (tempBrick.ID != 0)
        {
            foreach (BrickBase brick in BaseBricks)
            {
                if (!brick.isDead)
                {
                    if (hb.Z < brick.Z)
                    {
                        if (brick.X == tempBrick.X || (brick.X == tempBrick.X - 1 || brick.X == tempBrick.X + 1))
                        {
                            if (brick.Y == tempBrick.Y || (brick.Y == tempBrick.Y + 1 || brick.Y == tempBrick.Y - 1))
                            {
                                hb = brick;
                            }
                        }
                    }
                }
            }
        }
        if (hb.ID == tempBrick.ID)
            return true;

        return false;
    }

    public void Deselect()
    {
        foreach (BrickBase Brick in BaseBricks)
            if (Brick.isSelected)
                Brick.SetSelected(false, false);
    }

    public BrickBase GetBrick(int ID)
    {
        return BaseBricks.Find(delegate(BrickBase br) { return br.ID == ID; });
    }

    /// <summary>
    /// Number of four-tile type groups, or 0 when the tile count is not a multiple of 4; e.g. 144
    /// tiles give 36 and 146 give 0.
    /// </summary>
    int CheckGroupsCount()
    {
        int rem;
        int result = Math.DivRem(brickCount, 4, out rem);
        if (rem == 0)
            return result;

        return 0;
    }

    /// <summary>
    /// Matches the object names that PlaceBrick sets from the ID; Int32.Parse throws on a name that
    /// is not a whole number.
    /// </summary>
    public BrickBase GetBrickBaseByName(string name)
    {
        return BaseBricks.Find(delegate(BrickBase f) { return f.ID == Int32.Parse(name); });
    }

    void CleanParticles()
    {
        GameObject[] SelectParticles = GameObject.FindGameObjectsWithTag("SelectParticle");
        if (SelectParticles.Length != 0)
        {
            foreach (GameObject o in SelectParticles)
            {
                DestroyImmediate(o);
            }
        }
    }

    /// <summary>
    /// Destroy removes the Brick objects at the end of the frame, while the records, counters, type
    /// quotas and undo data are reset at once, ready for the next LoadNewLayout.
    /// </summary>
    public void Clean()
    {

        CleanParticles();

        int cnt = 0;
        for (int i = 0; i < BaseBricks.Count; i++)
        {
            Brick temp = BaseBricks[i].Brick;
            if (temp != null)
            {
                Destroy(temp.gameObject);
                cnt++;
            }
        }

        brickCount = 0;
        typeGroup = new int[36];
        LastHitBrick.Clear();
        BaseBricks.Clear();
        JustKilled.Clear();
        Log.info("Cleared Count: " + cnt);
    }

    /// <summary>
    /// Looks only at layers 0 and 1 and returns false when a tile has a same-type tile at the same
    /// X and Y on the other layer, that is, stacked directly on it.
    /// </summary>
    public bool ValidateNewBoard()
    {
        List<BrickBase> bricks = BaseBricks.FindAll((f)=> f.Z<2);
        foreach (BrickBase br in bricks)
        {
            var found = bricks.Find((f) => f.X == br.X && f.Y == br.Y && f.Z != br.Z && f.Type == br.Type);
            if (found != null)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Instantiates the prefab for the tile's type under the shared parent, links record and object
    /// both ways, and names the object after the ID so GetBrickBaseByName can find it.
    /// </summary>
    private Brick PlaceBrick(Vector3 startPos, BrickBase bb)
    {
        Brick b =
            Instantiate(ParentBricks[bb.Type], startPos, ParentBricks[bb.Type].transform.rotation,
                        bricksParent.transform)
                .GetComponent<Brick>();
        b.Initialize(this);
        bb.SetBrick(b);
        b.name = bb.ID.ToString();
        return b;
    }

    /// <summary>
    /// Needs LoadNewLayout to have filled iBoard, set Layers and counted brickCount; when the count
    /// is not a multiple of 4, nothing is built.
    /// </summary>
    private void ParseLayout(bool virtualGame)
    {
        Vector3 startPos = Vector3.zero;
        int id = 0;

        int groups = CheckGroupsCount();
        if (iBoard.Length == 0) Log.error("iBoard.length 0");
        Debug.Log(BaseBricks.Count);
        if (groups == 0)
        {
            Log.error("Wrong Amount of Bricks, add or remove some! GroupCOunt:" + groups);
            return;
        }

        for (int c = 0; c < CurrentLevel.Layers; c++)
        {
            for (int y = 0; y < h-1; y++)
            {
                for (int x = 0; x < w-1; x++)
                {
                    if (iBoard[c, y, x] == 0 && iBoard[c, y, x + 1] == 0 &&
                        iBoard[c, y + 1, x] == 0 && iBoard[c, y + 1, x + 1] == 0)
                    {
                        continue;
                    }
                    // A tile is a 2×2 block marked 1 top-left, 2 top-right, 3 bottom-left and 4
                    // bottom-right, placed by its top-left cell, which is why brickCount counts
                    // only the 1s. Any other pattern is skipped.
                    if (iBoard[c, y, x] == 1 && iBoard[c, y, x + 1] == 2 &&
                        iBoard[c, y + 1, x] == 3 && iBoard[c, y + 1, x + 1] == 4)
                    {
                        int type = Randomize(groups);
                        int theID = pseudRandom.Next(100000, 200000);
                        // With BrickOffset at its declared value, a tile at x = 4, y = 2 on layer
                        // 1 lands at (2.0, 0.41, −1.36) before the scene's offset is added.
                        startPos = new Vector3(x * BrickOffset.x, c * BrickOffset.y,
                                               y * BrickOffset.z) + positionOffset[SceneManager.GetActiveScene().buildIndex];
                        BrickBase bb = new BrickBase(id, x, y, c, type, theID, startPos);
                        if (!virtualGame)
                            PlaceBrick(startPos, bb);
                        BaseBricks.Add(bb);
                        id++;
                    }
                }
            }
        }

        Log.info("All bricks: " + BaseBricks.Count);
    }

    /// <summary>
    /// Assigns new types to the living tiles only; the removed pairs keep their types and are
    /// counted first, so every type is left an even number of living tiles. ChangeTiles must then
    /// be called to update the meshes.
    /// </summary>
    public void Shuffle()
    {
        int groups = CheckGroupsCount();
        if (iBoard.Length == 0) Log.error("iBoard.length 0");
        if (groups == 0)
        {
            Log.error("Wrong Amount of Bricks, add or remove some! GroupCOunt:" + groups);
            return;
        }
        typeGroup = new int[36];
        JustKilled.Clear();
        foreach (BrickBase bb in BaseBricks)
        {
            if (bb.isDead)
                typeGroup[bb.Type]++;
        }
        foreach (BrickBase bb in BaseBricks)
        {
            if (!bb.isDead)
                bb.Type = Randomize(groups);
        }
    }

    /// <summary>
    /// Run after Shuffle: each living tile takes the mesh of its new type's prefab, and its object
    /// stays where it is.
    /// </summary>
    public void ChangeTiles()
    {
        foreach (BrickBase bb in BaseBricks)
        {
            if (!bb.isDead)
            {
                bb.Brick.GetComponent<MeshFilter>().mesh = ParentBricks[bb.Type].GetComponent<MeshFilter>().mesh;
            }
        }
    }

    /// <summary>
    /// The level string holds one digit per cell, 576 (18 × 32) per layer, row by row; e.g. 1152
    /// characters make 2 layers. A length that is not a whole number of layers is logged and
    /// nothing is loaded.
    /// </summary>
    void LoadNewLayout()
    {
        int pos = 0;
        int b = 0;
        int rem = 0;
        
        int layerLength = h * w;
        string layout = CurrentLevel.LevelData;
        if (layout == null)
        {
            Log.error("No level string, return!");
            return;
        }
        int size = Math.DivRem(layout.Length, layerLength, out rem);

      if (rem != 0)
        {
            Log.error("Bad level array size: " + layout.Length);
            return;
        }

      for (int c = 0; c < size; c++)
      {
          for (int y = 0; y < h ; y++)
          {
              for (int x = 0; x < w; x++)
              {
                  b = int.Parse(layout.Substring(pos,1));
                  iBoard[c, y, x] = b;
                  if (b == 1)
                      brickCount++;
                  pos ++;
              }
          }
      } 
        CurrentLevel.Bricks = brickCount;
        CurrentLevel.Layers = size;
        Log.info("Loaded Bricks: " + CurrentLevel.Bricks + ", Layers: " + CurrentLevel.Layers);
    }

    /// <summary>
    /// Rejection sampling: each type is drawn until one with fewer than 4 uses turns up. This ends
    /// only if the tile count is at most 4 × groups; ParseLayout and Shuffle make it exactly that.
    /// </summary>
    private int Randomize(int groups)
    {
        bool found = false;
        int type = -1;
        while (!found)
        {
            type = pseudRandom.Next(0, groups);
            if (typeGroup[type] < 4)
            {
                typeGroup[type]++;
                return type;
            };
        }
        return -1;
    }

    /// <summary>
    /// The order returned by the tag search becomes the type index. Once exactly 36 are loaded,
    /// later builds reuse them.
    /// </summary>
    private void LoadParentBricks()
    {
        if (ParentBricks.Length != 36)
        {
            ParentBricks = GameObject.FindGameObjectsWithTag("brick");
            Log.info("BricksLoaded, count: " + ParentBricks.Length);
        }
    }
}
