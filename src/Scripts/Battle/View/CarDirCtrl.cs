/*
 * Keeps recent horizontal steering inputs with timestamps and reports the latest one. The
 * constructor reads speed and acceleration settings from config with fallback defaults, and it
 * seeds five zero entries so the queue is never empty when read.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
public class CarDirCtrl
{
    /// <summary>
    /// Starts with 5 entries. Because AddDir dequeues only above 5, the queue settles at 6 entries.
    /// </summary>
    private Queue<DirInfo> mOpQueue = new Queue<DirInfo>();

    private float mSpeed0;
    private float mSpeed1;
    private float mSpeed2;
    private float mSpeed3;

    private float mA1;
    private float mA2;
    private float mA3;

    public CarDirCtrl()
    {
        // Each value falls back to the given default when config lacks the key.
        mSpeed0 = ConfigManager.GetInstance().GetValueFloat("bt_speed_0", 10);
        mSpeed1 = ConfigManager.GetInstance().GetValueFloat("bt_speed_1", 40);
        mSpeed2 = ConfigManager.GetInstance().GetValueFloat("bt_speed_2", 70);
        mSpeed3 = ConfigManager.GetInstance().GetValueFloat("bt_speed_3", 90);

        mA1 = ConfigManager.GetInstance().GetValueFloat("bt_a_1", 10);
        mA2 = ConfigManager.GetInstance().GetValueFloat("bt_a_2", 30);
        mA3 = ConfigManager.GetInstance().GetValueFloat("bt_a_3", 45);

        for (int i = 0; i < 5; i++)
        {
            mOpQueue.Enqueue(new DirInfo());
        }
    }

    /// <summary>
    /// Stores the input with the current real tick. At 6 entries it drops the oldest before adding.
    /// </summary>
    public void AddDir(float inputX)
    {
        if (mOpQueue.Count > 5)
            mOpQueue.Dequeue();
        mOpQueue.Enqueue(new DirInfo(inputX, Tools.GetRealTick()));

    }

    class DirInfo
    {
        public float dir;
        public long time;
        public DirInfo(float dir = 0, long time = 0)
        {
            this.time = time;
            this.dir = dir;
        }
    }

    /// <summary>
    /// Returns only the newest input's direction. The seeded entries give 0 before any AddDir.
    /// </summary>
    public float GetDir()
    {
        DirInfo[] dirInfos = mOpQueue.ToArray();
        DirInfo lastInfo = dirInfos[dirInfos.Length - 1];
        float dirResult = lastInfo.dir;
        return dirResult;
    }

}
