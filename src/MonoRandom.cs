using System;

/// <summary>
/// Seeded generator that gives the same sequence on every platform: Knuth's subtractive method, as
/// Mono's System.Random, so a seed always builds the same board.
/// </summary>
public class MonoRandom
{
    private const int MBIG = int.MaxValue;
    private const int MSEED = 161803398;

    private int inext;
    private int inextp;
    private int[] seedArray = new int[56];

    public MonoRandom() : this(Environment.TickCount)
    {
    }

    public MonoRandom(int seed)
    {
        int mj = MSEED - (seed == int.MinValue ? int.MaxValue : Math.Abs(seed));
        seedArray[55] = mj;
        int mk = 1;
        for (int i = 1; i < 55; i++)
        {
            int ii = (21 * i) % 55;
            seedArray[ii] = mk;
            mk = mj - mk;
            if (mk < 0) mk += MBIG;
            mj = seedArray[ii];
        }
        for (int k = 1; k < 5; k++)
        {
            for (int i = 1; i < 56; i++)
            {
                seedArray[i] -= seedArray[1 + (i + 30) % 55];
                if (seedArray[i] < 0) seedArray[i] += MBIG;
            }
        }
        inext = 0;
        inextp = 31;
    }

    private double Sample()
    {
        if (++inext >= 56) inext = 1;
        if (++inextp >= 56) inextp = 1;
        int retVal = seedArray[inext] - seedArray[inextp];
        if (retVal < 0) retVal += MBIG;
        seedArray[inext] = retVal;
        return retVal * (1.0 / MBIG);
    }

    /// <summary>
    /// From min (inclusive) to max (exclusive); a range of one or less gives min.
    /// </summary>
    public int Next(int min, int max)
    {
        if (min > max) throw new ArgumentOutOfRangeException("min");
        uint diff = (uint)(max - min);
        if (diff <= 1) return min;
        return (int)((long)(Sample() * diff) + min);
    }
}
