/*
 * Names the four tutorial steps.
 */
namespace Common.Tutorial
{
    public enum TutorialSteps
    {
        Input,
        Distance,
        Upgrade,
        Zombie
    }
}
