/*
 * Targets a skill can choose, numbered zero (sMine) through four (sArbitrary).
 */
namespace Constant
{
    public enum SkillTarget
    {
        sMine,
        sAllEnemys,
        sRangeEnemys,
        sTarget,
        sArbitrary
    }
}
