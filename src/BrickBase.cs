/*
 * Holds the logical state of one board tile: grid coordinates, layer, tile type, whether it is
 * dead, and whether it is selected. Visual changes go to its linked Brick component. Instances
 * sort by layer Z, then by Index.
 */
using UnityEngine;
using System;

public class BrickBase: IComparable
{
    public int X { get; private set; }
    public int Y { get; private set; }
    public int Z { get; private set; }
    public int Type { get; set; }
    public int ID { get; private set; }
    public int Index { get; private set; }
    public bool isFree { get; private set; }
    public bool isDead { get; set; }
    public bool isSelected { get; private set; }
    public Vector3 Position { get; private set; }
    public Brick Brick { get; private set; }

    public BrickBase(int index, int x, int y, int z, int t, int _id,Vector3 poz)
    {
        Index = index;
        X = x;
        Y = y;
        Type = t;
        Z = z;
        ID = _id;
        Position = poz;
        isDead = false;
    }
    /// <summary>
    /// An instance made without arguments starts dead and at the origin, so it counts as already
    /// removed.
    /// </summary>
    public BrickBase()
    {
        Index = 0;
        X = 0;
        Y = 0;
        Type = 0;
        Z = 0;
        ID = 0;
        Position = Vector3.zero;
        isDead = true;
    }

    public void SetSelected(bool yn,bool fast = false)
    {
        // A dead tile ignores selection changes, and isSelected keeps its old value.
        if (isDead) return;
        isSelected = yn;
     
        if (yn)
            Brick.Select(fast);
        else
            Brick.Deselect(1f,fast);
        
    }
    public void SetDead(bool yn, bool fast)
    {
        isDead =yn;
        // Only marking a tile dead touches the Brick; reviving it just clears the flag.
        if (yn)
        {
            Brick.Kill(fast);
        }
    }

    public void SetBrick(Brick _brick)
    {
        this.Brick = _brick;
        isDead = false;
    }

    public int CompareTo(object obj)
    {
        // Lower layers sort first, and tiles on the same layer fall back to Index. For example, Z
        // 1 Index 5 comes before Z 2 Index 0.
        if (Z != (obj as BrickBase).Z)
            return Z.CompareTo((obj as BrickBase).Z);
        else
            return Index.CompareTo((obj as BrickBase).Index);
    }
    public void PrintInfo(string header)
    {
        Log.info(string.Format("---------------{5}---------------\r\n X: {0}, Y: {1}, Z: {2}, Type: {3}, ID: {4}, Poz: {7} Dead: {6}\r\n----------------------------------"
                                                , X,Y,Z,Type,ID,header,isDead,Position));
    }
}
