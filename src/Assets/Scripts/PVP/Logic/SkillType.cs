/*
 * Skill kinds under Constant; sBuffSkill is numbered 1, leaving zero unnamed.
 */
namespace Constant
{
    public enum SkillType
    {
        sBuffSkill = 1
    }
}
