/*
 * Fixed ring buffer of 1000 slots, where mHead is the next item to read and mTail the next free
 * slot. Equal indices mean empty, so at most 999 items fit. AddPacket discards a packet when the
 * buffer is full, FirstPacket returns null when it is empty, and callers check IsEmpty before
 * RemovePacket.
 */
using UnityEngine;

public class PacketQueue<T> where T : class
{
    private T[] mQueue;
    private int mHead, mTail;

    private const int szQueue = 1000;

    internal PacketQueue()
    {
        Reset();
    }

    private void Reset()
    {
        mQueue = new T[szQueue];
        mHead = mTail = 0;
    }

    private void Clear()
    {
        mHead = mTail = 0;
    }

    private T LastPacket()
    {
        if (!IsEmpty())
        {
            if (mTail == 0)
            {
                return mQueue[szQueue - 1];
            }
            else
            {
                return mQueue[mTail - 1];
            }
        }

        return null;
    }

    internal void AddPacket(T packet)
    {
        if (!IsFull())
        {
            mQueue[mTail] = packet;
            ++mTail;

            if (mTail >= szQueue)
            {
                mTail = 0;
            }
        }
    }

    internal T FirstPacket()
    {
        if (!IsEmpty())
            return mQueue[mHead];

        return null;
    }

    internal void RemovePacket()
    {
        mQueue[mHead] = null;

        ++mHead;
        if (mHead >= szQueue)
        {
            mHead = 0;
        }
    }

    internal bool IsEmpty()
    {
        return mTail == mHead;
    }

    internal bool IsFull()
    {
        // Full when the tail sits one slot behind the head, including across the wrap, as with
        // head 0 and tail 999.
        return (mHead == mTail + 1) || (mTail == szQueue - 1 && mHead == 0);
    }
}
