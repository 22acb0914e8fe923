using UnityEngine;

/// <summary>
/// Totals of one playthrough. Static, so they survive reloads of the game scene until Finish.
/// </summary>
public static class GameSessionStats
{
    private static float startedAt;
    private static float finishedSeconds;

    public static bool IsRunning { get; private set; }
    public static int Planted { get; private set; }
    public static int Harvested { get; private set; }
    public static int Sold { get; private set; }
    public static long Earned { get; private set; }
    public static long Spent { get; private set; }
    public static long Assistance { get; private set; }

    /// <summary>
    /// Counts up while the playthrough runs and is fixed by Finish.
    /// </summary>
    public static float PlaySeconds => IsRunning ? Time.unscaledTime - startedAt : finishedSeconds;

    /// <summary>
    /// A running playthrough is kept, so loading the game scene again does not reset the totals.
    /// </summary>
    public static void StartIfNeeded()
    {
        if (IsRunning)
        {
            return;
        }

        Planted = 0;
        Harvested = 0;
        Sold = 0;
        Earned = 0L;
        Spent = 0L;
        Assistance = 0L;
        finishedSeconds = 0f;
        startedAt = Time.unscaledTime;
        IsRunning = true;
    }

    // Nothing is counted outside a running playthrough, so the totals stay as Finish logged them.
    public static void AddPlanted()
    {
        if (IsRunning) Planted++;
    }

    public static void AddHarvested()
    {
        if (IsRunning) Harvested++;
    }

    public static void AddSold(int count)
    {
        if (IsRunning) Sold += count;
    }

    public static void AddEarned(long amount)
    {
        if (IsRunning) Earned += amount;
    }

    public static void AddSpent(int amount)
    {
        if (IsRunning) Spent += amount;
    }

    public static void AddAssistance(long amount)
    {
        if (IsRunning) Assistance += amount;
    }

    public static void Finish()
    {
        if (!IsRunning)
        {
            return;
        }

        finishedSeconds = Time.unscaledTime - startedAt;
        IsRunning = false;

        int minutes = Mathf.FloorToInt(finishedSeconds / 60f);
        int seconds = Mathf.FloorToInt(finishedSeconds - minutes * 60f);
        Debug.Log("Прохождение завершено. Посажено: " + Planted + ", собрано: " + Harvested +
            ", продано: " + Sold + ", заработано: " + Earned + " ₽, потрачено: " + Spent +
            " ₽, помощь: " + Assistance + " ₽, время игры: " + minutes + " мин " + seconds + " с.");
    }
}
