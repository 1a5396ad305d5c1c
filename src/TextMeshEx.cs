/*
 * Counts a TextMeshPro number one unit at a time toward a goal over a duration. The coroutine runs
 * on one shared instance, set in Awake. Starting a new count stops the one before, so only one
 * count runs at a time across all text objects.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class TextMeshEx : MonoBehaviour
{
    private static readonly string NUMBERS = "0123456789";
    public static TextMeshEx instance = null;
    
    private IEnumerator routine;

    private void Awake()
    {
        instance = this;
    }

    public void IncreaseNumberWithAnimation(TextMeshPro tm, int goal, float duration = 0.5f)
    {
        if(routine != null)
        {
            instance.StopCoroutine(routine);
        }

        routine = CoIncreaseNumberWithAnimation(tm, goal, duration);

        instance.StartCoroutine(routine);
    }

    private IEnumerator CoIncreaseNumberWithAnimation(TextMeshPro tm, int goal, float duration)
    {
        int currentNumber = TrimToNumber(tm);
        // Step k waits until k × duration / interval seconds have passed. So 0 to 100 over 0.5 s
        // adds one unit every 0.005 s, often several in one frame, and step 0 updates at once.
        int interval = Mathf.Abs(goal - currentNumber);

        float time = 0f;
        int step = 0;
        int addNumber = goal > currentNumber ? 1 : -1;

        while (currentNumber != goal)
        {
            while (time < duration / interval * step)
            {
                time += Time.deltaTime;
                yield return null;
            }

            currentNumber += addNumber;
            // "N0" adds group separators and no decimals, which TrimToNumber strips again by
            // keeping only digits.
            tm.text = currentNumber.ToString("N0");

            step++;
        }
    }

    public int TrimToNumber(TextMeshPro tm)
    {
        int number;
        string targetNumber = string.Empty;

        for (int i = 0; i < tm.text.Length; i++)
        {
            // Only ASCII digits are kept, so a minus sign is lost and "-1,200" reads as 1200. An
            // empty or overflowing digit string logs an error and returns 0.
            if (NUMBERS.IndexOf(tm.text[i]) > -1)
            {
                targetNumber += tm.text[i];
            }
        }

        if(int.TryParse(targetNumber, out number))
        {
            return number;
        }

        Debug.LogError("Error : TrimToNumber");
        return 0;
    }
}
