/*
 * Counts IncreaseValue calls that arrive within resetTime seconds of each other; each call
 * restarts a main-thread UniRx timer that zeroes the count when it expires. Reaching targetAmount
 * zeroes the count, cancels the timer and raises CheerfulWordCreated with words.Random(),
 * colors.Random() and the caller's position.
 */
namespace Level {
  using System;
  using Common.Extensions;
  using UniRx;
  using UnityEngine;

  public sealed class CheerfulWords : MonoBehaviour {
    [SerializeField]
    private int targetAmount;
    [SerializeField]
    private float resetTime;
    [SerializeField]
    private string[] words;
    [SerializeField]
    private Color[] colors;
    private int currentAmount;
    private IDisposable timer;
    public event Action<string, Color, Vector3> CheerfulWordCreated = delegate { };

    public void IncreaseValue(Vector3 position) {
      currentAmount++;
      timer?.Dispose();
      timer = Scheduler.Schedule(
          Scheduler.MainThread,
          Scheduler.MainThread.Now.AddSeconds(resetTime),
          () => {
            timer.Dispose();
            timer = null;
            currentAmount = 0;
          });
      if (currentAmount >= targetAmount) {
        currentAmount = 0;
        timer.Dispose();
        timer = null;
        CheerfulWordCreated(words.Random(), colors.Random(), position);
      }
    }
  }
}
