/*
 * Holds the editable settings of the level being edited: moves, colours, star values, package
 * names and fixed bubbles. Each public method only forwards its arguments to the matching Action
 * hook and does nothing when no handler is attached, so the actual editing is done by whoever
 * subscribes.
 */
using System;
using UnityEngine;

public class EditLevelConditions : MonoBehaviour {
    public int move = 40;
    public BubbleColor[] color = new BubbleColor[] { BubbleColor.Red, BubbleColor.Green, BubbleColor.Blue, BubbleColor.Orange };
    public int[] starCount = new int[3];
    [HideInInspector]
    public int levelIndex;
    [HideInInspector]
    public int levelLength;
    [HideInInspector]
    public string prevPackageName;
    public string packageName;
    public BubbleColor[] fixedBubble;
    [HideInInspector]
    public string packageTextName;

    /// <summary>
    /// Hooks are plain Action fields, so a plain assignment replaces any handler set earlier, while
    /// += adds to it.
    /// </summary>
    public Action<int> OnLevelLoad;
    public Action<int> OnDeleteLevel;
    public Action<int, int> OnChangeLevel;
    public Action<int> OnNew;
    public Action<int> OnAdd;
    public Action<int> OnSaveLevel;
    public Action<int, int> OnCopyLevel;
    public Action OnStarCheck;

    /// <summary>
    /// Restores defaults: 40 moves, the colours red, green, blue and orange, three zeroed starCount
    /// entries, and fixedBubble ending as red then green.
    /// </summary>
    public void Init()
    {
        move = 40;
        color = new BubbleColor[] { BubbleColor.Red, BubbleColor.Green, BubbleColor.Blue, BubbleColor.Orange };
        starCount = new int[3];
        fixedBubble = new BubbleColor[0];

        starCount = new int[3];
        fixedBubble = new BubbleColor[2];
        fixedBubble[0] = BubbleColor.Red;
        fixedBubble[1] = BubbleColor.Green;
    }

    public void LoadLevel(int index)
    {
        if (OnLevelLoad != null)
            OnLevelLoad(index);
    }

    public void ChangeLevel(int index, int index2)
    {
        if (OnChangeLevel != null)
            OnChangeLevel(index, index2);
    }

    public void DeleteLevel(int index)
    {
        if (OnDeleteLevel != null)
            OnDeleteLevel(index);
    }

    public void New(int index)
    {
        if (OnNew != null)
            OnNew(index);
    }

    public void Add(int index)
    {
        if (OnAdd != null)
            OnAdd(index);
    }

    public void SaveLevel(int index)
    {
        if (OnSaveLevel != null)
            OnSaveLevel(index);
    }

    public void CopyLevel(int index, int index2)
    {
        if (OnCopyLevel != null)
            OnCopyLevel(index, index2);
    }

    public void StarCheck()
    {
        if (OnStarCheck != null)
            OnStarCheck();
    }
}
