/*
 * Checkpoint kinds under Protocol, numbered in order from dead (zero) to time (six).
 */
namespace Protocol
{
    public enum checkpointType
    {
        dead,
        limit,
        distance,
        gold,
        BossBattle,
        guide,
        time
    }
}
