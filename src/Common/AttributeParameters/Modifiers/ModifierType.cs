/*
 * Names the two kinds of modifier, Absolute and Relative.
 */
namespace Common.AttributeParameters.Modifiers
{
    public enum ModifierType
    {
        Absolute,
        Relative
    }
}
