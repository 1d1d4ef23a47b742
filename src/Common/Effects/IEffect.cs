/*
 * An effect that can be played and stopped and reports a duration.
 */
namespace Common.Effects
{
    public interface IEffect<T>
    {
        float Duration { get; }

        void Play();

        void Stop();
    }
}
