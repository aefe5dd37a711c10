/*
 * A 48-bit linear congruential generator whose results depend only on the seed and the number of
 * calls. The constructor XORs the seed with the multiplier and keeps the low 48 bits. Next
 * advances the state and returns its top bits, and NextInt and NextDouble build on it. The copy
 * constructor duplicates the state, so both copies then give the same sequence. count only counts
 * NextDouble calls, and SetRandNum overwrites it without changing the seed.
 */
using System;

/// <summary>蚂蚁随机算法转换来的随机数算法</summary>
[Serializable]
public class BJRandom
{
    public BJRandom(ulong seed)
    {
        this.count = 0;
        this.seed = (seed ^ 25214903917uL) & 281474976710655uL;
    }

    public BJRandom(BJRandom random)
    {
        this.seed = random.seed;
        this.count = random.count;
    }

    public int NextInt(int n)
    {
        if (n <= 0)
        {
            throw new ArgumentException("n must be positive");
        }
        // For a power of two the top bits are used directly, e.g. n = 8 keeps the top 3 of 31
        // bits.
        if ((n & -n) == n)  // i.e., n is a power of 2
        {
            return (int)((n * (long)this.Next(31)) >> 31);
        }
        long bits, val;
        do
        {
            bits = this.Next(31);
            // The result is the remainder of a 31-bit draw, so it lies in 0 to n-1.
            val = bits % n;
        }
        while (bits - val + (n - 1) < 0);
        return (int)val;
    }

    /// <summary>保存随机次数</summary>
    public int GetRandNum()
    {
        return count;
    }

    /// <summary>还原计算</summary>
    public void SetRandNum(int revertCount)
    {
        this.count = revertCount;
    }

    /// <summary>每次进行随机计算的次数</summary>
    protected int count;


    public double NextDouble()
    {
        // 26 bits shifted left 27 plus 27 more bits make 53 bits, divided by 2^53 to give a value
        // in [0, 1).
        double num = (((long)this.Next(26) << 0x1b) + this.Next(0x1b)) / ((double)(1L << 0x35));
        count++;
        return num;
    }

    protected uint Next(int bits)
    {
        // The state is multiplied and incremented modulo 2^48 through the mask.
        this.seed = ((this.seed * 25214903917uL) + 11uL) & 281474976710655uL;
        // Returns the highest `bits` bits of the 48-bit state.
        return (uint)(this.seed >> (0x30 - bits));
    }

    private ulong seed;
}
