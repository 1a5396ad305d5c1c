/*
 * Runs the level editor scene: it reads a named level package as JSON, shows one level on the
 * editor board, and writes the edited level list back to a text file. Events raised by conditions
 * drive the work. The editing handlers rewrite the whole list on disk, then LoadPackage rereads it
 * and LoadLevel pushes the chosen level into editCtrl and conditions. editPackage and level hold
 * what is currently shown, and conditions.levelIndex keeps track of which level that is.
 * OnEnterScene must run before any event can arrive, and OnLeaveScene undoes its subscriptions.
 * Brush handlers set the bubble painted next, and a few batch helpers rewrite episode files
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine.SceneManagement;
using Data;
using System.Linq;
using System;

/// <summary>
/// The eight handlers added in OnEnterScene are removed one for one in OnLeaveScene, so adding a
/// ninth event means editing both lists.
/// </summary>
public class EditSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    /// <summary>
    /// Only its aspect ratio is read, and only on entry, to place btn.
    /// </summary>
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    /// <summary>
    /// Holds the board and the brush bubble in currentBubble. LoadLevel fills the board from a
    /// Level, and GetLevel reads it back through GetBubbles.
    /// </summary>
    public EditCtrl editCtrl;
    /// <summary>
    /// Carries the settings edited per level, the package name, levelLength and the 1-based
    /// levelIndex, and raises the events handled below.
    /// </summary>
    public EditLevelConditions conditions;
    /// <summary>
    /// Preview of the brush. Every brush handler calls SetData on it right after changing
    /// editCtrl.currentBubble, so the preview matches what will be painted.
    /// </summary>
    public BubbleHandler currentBubble;
    public GameObject btn;
    /// <summary>
    /// Label showing the DataContainer postfix. It is set on entry and on each data set toggle.
    /// </summary>
    public TMPro.TextMeshPro dataSet;

    /// <summary>
    /// The package as last read by LoadPackage. Each read builds a new Package, so Level objects
    /// taken from an older one no longer belong to it.
    /// </summary>
    private Package editPackage;
    /// <summary>
    /// Level currently shown. It is always taken from editPackage.levels, so its num is its 0-based
    /// position.
    /// </summary>
    private Level level;

    private float time;

    void Update()
    {
        
    }

    public void DoDataExchange()
    {

    }

    /// <summary>
    /// Handlers are subscribed before the first load, so the editor is ready to react before a
    /// level is on screen.
    /// </summary>
    public void OnEnterScene(object param)
    {
        conditions.OnLevelLoad += OnLevelLoad;
        conditions.OnDeleteLevel += OnDeleteLevel;
        conditions.OnChangeLevel += OnChangeLevel;
        conditions.OnNew += OnNew;
        conditions.OnAdd += OnAdd;
        conditions.OnSaveLevel += OnSaveLevel;
        conditions.OnCopyLevel += OnCopyLevel;
        conditions.OnStarCheck += OnClickStarCheck;

        editCtrl.Init();
        // The level shown at entry is whatever conditions.levelIndex already holds, which is
        // 1-based.
        OnLevelLoad(conditions.levelIndex);

        dataSet.text = "DataSet : " + DataContainer<Root>.GetPostfix();

        // aspect is width divided by height. A 1080x1920 view gives 0.5625 and the button goes to
        // x 1.1, while a 1200x1920 view gives 0.625 and it goes to x -0.7.
        if(cam.aspect >= 0.6f)
        {
            btn.transform.localPosition = new Vector3(-0.7f, 0f, 0f);
        }
        else
        {
            btn.transform.localPosition = new Vector3(1.1f, 0f, 0f);
        }
    }

    /// <summary>
    /// A C# event keeps one delegate per +=, so if this were skipped, entering the scene again
    /// would run every handler twice.
    /// </summary>
    public void OnLeaveScene()
    {
        conditions.OnLevelLoad -= OnLevelLoad;
        conditions.OnDeleteLevel -= OnDeleteLevel;
        conditions.OnChangeLevel -= OnChangeLevel;
        conditions.OnNew -= OnNew;
        conditions.OnAdd -= OnAdd;
        conditions.OnSaveLevel -= OnSaveLevel;
        conditions.OnCopyLevel -= OnCopyLevel;
        conditions.OnStarCheck -= OnClickStarCheck;

        editCtrl.Delete();
    }

    /// <summary>
    /// Falls back to a ResourceFileSystem when JsonFileSystem has none that is valid. Only
    /// FileNotFoundException is caught and turned into an empty package. Any other read or parse
    /// error propagates before editPackage is assigned, so the previous package stays in place.
    /// </summary>
    private void LoadPackage(string packageName)
    {
        string data = null;
        Level[] levels = null;
        try
        {
            string fileName = packageName + "_package";
            Debug.Log(packageName);
            if (!JsonFileSystem.HasVaileFileSystem())
            {
                JsonFileSystem.SetFileSystem(new ResourceFileSystem());
            }

            data = JsonFileSystem.Read(fileName);
            levels = JsonReader.Deserialize<Level[]>(data);
        }
        catch (FileNotFoundException e)
        {
            Debug.Log(e);
            levels = new Level[0];
        }

        editPackage = new Package();
        editPackage.levels = levels;
        // num is reset from the array position, so whatever num values the file holds are replaced
        // after loading.
        for (int i = 0; i < editPackage.levels.Length; i++)
        {
            editPackage.levels[i].num = i;
        }

        // levelLength is what OnNew and OnSaveLevel rely on to find the last level and to tell an
        // empty package apart.
        conditions.levelLength = editPackage.levels.Length;
    }

    /// <summary>
    /// Copies one Level into the editor. The board goes through editCtrl, and the settings go into
    /// conditions. color and startColor become new BubbleColor arrays, but starCount receives the
    /// level's own starScore array. Writing through conditions.starCount therefore changes that
    /// array in place.
    /// </summary>
    private void LoadLevel()
    {
        editCtrl.Init();
        editCtrl.LevelLoad(level);

        conditions.move = level.boardCondition.moveCount;

        conditions.color = new BubbleColor[level.boardCondition.color.Length];
        for (int i = 0; i < conditions.color.Length; i++)
        {
            conditions.color[i] = (BubbleColor)level.boardCondition.color[i];
        }

        conditions.fixedBubble = new BubbleColor[level.boardCondition.startColor.Length];
        for (int i = 0; i < conditions.fixedBubble.Length; i++)
        {
            conditions.fixedBubble[i] = (BubbleColor)level.boardCondition.startColor[i];
        }

        conditions.starCount = level.boardCondition.starScore;
        // levelIndex (1-based) follows the level shown, which Play and the data set switch reopen.
        conditions.levelIndex = level.num + 1;
        // Refreshes the brush preview, since editCtrl.Init runs first in this method.
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    private void OnLevelLoad(int index)
    {
        // levelIndex is 1-based, so index 3 loads levels[2]. An index past the end is ignored and
        // leaves the current level on screen. The package named in the conditions is read first.
        if (String.IsNullOrEmpty(conditions.packageName) == false)
            LoadPackage(conditions.packageName);
        // index must be at least 1, because 0 would read levels[-1]. The null check covers an
        // empty package name when no package has been read yet.
        if (editPackage == null || index - 1 >= editPackage.levels.Length)
            return;
        level = editPackage.levels[index - 1];
        LoadLevel();
    }

    /// <summary>
    /// index is 0-based here, as it goes straight to List.RemoveAt.
    /// </summary>
    private void OnDeleteLevel(int index)
    {
        DeleteLevel(index);
        LoadPackage(conditions.packageName);
        // If the deleted level was the last one, the editor steps back to the previous level.
        // Otherwise it shows the level that moved into the deleted slot. A pack left empty shows
        // an empty board.
        if (editPackage.levels.Length == 0)
        {
            Init();
            return;
        }
        // With 5 levels, deleting index 4 leaves 4 levels, and 3 < 4, so levels[3] is shown.
        // Deleting index 1 instead shows levels[1], which is the level that was at index 2.
        if (editPackage.levels.Length - 1 < index)
        {
            level = editPackage.levels[index - 1];
        }
        else
        {
            level = editPackage.levels[index];
        }
        LoadLevel();
    }

    /// <summary>
    /// After the swap, levels[index] holds the level that used to sit at index2, so that is the one
    /// shown.
    /// </summary>
    private void OnChangeLevel(int index, int index2)
    {
        ChangeLevel(index, index2);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index];
        LoadLevel();
    }

    /// <summary>
    /// Resets the board and the conditions together, so the next GetLevel reads both from their
    /// reset state.
    /// </summary>
    private void Init()
    {
        editCtrl.Init();
        conditions.Init();
    }

    /// <summary>
    /// Init runs before Save, so the level appended to the file is built from the editor and
    /// conditions after their Init calls. The index passed in does not matter for an "add".
    /// </summary>
    private void OnNew(int index)
    {
        Init();
        if (Save(index, "add"))
        {
            LoadPackage(conditions.packageName);
            // After the reread, levelLength is the new count. Used as a 1-based index, it selects
            // the level just appended, for example 7 levels giving levels[6].
            conditions.levelIndex = conditions.levelLength;
            level = editPackage.levels[conditions.levelIndex - 1];
            LoadLevel();
        }
    }

    /// <summary>
    /// Inserts a freshly reset level at the 0-based index, then shows levels[index], which is that
    /// new level. An empty package makes Save append instead.
    /// </summary>
    private void OnAdd(int index)
    {
        Init();
        if (Save(index, "insert"))
        {
            LoadPackage(conditions.packageName);
            level = editPackage.levels[index];
            LoadLevel();
        }
    }

    /// <summary>
    /// An empty package takes the "add" path, which skips IsValidLevel. Otherwise the level at
    /// index is replaced only if it passes validation. When validation fails, nothing is written or
    /// reloaded, and the editor keeps its unsaved state.
    /// </summary>
    private void OnSaveLevel(int index)
    {
        if(conditions.levelLength == 0)
        {
            if(Save(index, "add"))
            {
                LoadPackage(conditions.packageName);
                level = editPackage.levels[0];
                LoadLevel();
            }
        }
        else 
        {
            if(Save(index, "update"))
            {
                LoadPackage(conditions.packageName);
                level = editPackage.levels[index];
                LoadLevel();
            }
        }
    }

    /// <summary>
    /// CopyLevel writes the level from index2 into slot index, so the reread shows that copy.
    /// </summary>
    private void OnCopyLevel(int index, int index2)
    {
        CopyLevel(index, index2);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index];
        LoadLevel();
    }

    /// <summary>
    /// Builds the full list from the file plus the level in the editor, applies type ("add",
    /// "insert" or "update"), renumbers and writes. Any other type string writes the list
    /// unchanged. It returns false only when "update" fails IsValidLevel.
    /// </summary>
    private bool Save(int index, string type)
    {
        List<Level> saveLevels = GetLevels();
        Level saveLevel = GetLevel();

        // Slot 0 of the star scores is always recomputed from the board. Since GetLevel shares
        // conditions.starCount as this array, the recomputed value also appears in conditions.
        if(saveLevel.boardCondition.starScore.Length > 0)
        {
            saveLevel.boardCondition.starScore[0] = GetStar1Score(saveLevel);
        }

        if (type.Equals("add"))
        {
            saveLevels.Add(saveLevel);
        }
        else if (type.Equals("insert"))
        {
            // Inserting into an empty list is turned into an Add, so a nonzero index cannot throw
            // here when there are no levels.
            if (saveLevels.Count == 0)
            {
                saveLevels.Add(saveLevel);
            }
            else
            {
                saveLevels.Insert(index, saveLevel);
            }
        }
        else if (type.Equals("update"))
        {
            if(IsValidLevel(saveLevel) == false)
            {
                return false;
            }
            
            // index is 0-based and must be an existing position, because an update never grows the
            // list.
            saveLevels[index] = saveLevel;
        }

        // Renumbering after the change keeps num equal to position. Loaders rely on this, for
        // example LoadLevel derives levelIndex from num.
        for(int i=0;i<saveLevels.Count;++i)
        {
            saveLevels[i].num = i;
        }

        // The file goes to Assets/Data/text/, then "<postfix>/" when a postfix is set, then
        // "<packageName>_package.txt". For postfix B and package Episode3, that is
        // Assets/Data/text/B/Episode3_package.txt. The path is relative to the working directory.
        string packageData = JsonWriter.Serialize(saveLevels);
        string postFix = String.Empty;
        if(String.IsNullOrEmpty(DataContainer<Root>.GetPostfix()) == false)
        {
            postFix = DataContainer<Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postFix + conditions.packageName + "_package.txt", packageData);
        return true;
    }

    /// <summary>
    /// Sums BubbleScore.matchScore for the type of every bubble on the board. An empty board gives
    /// 0.
    /// </summary>
    private int GetStar1Score(Level saveLevel)
    {
        int total = 0;
        for (int i = 0; i < saveLevel.bubbles.Length; i++)
        {
            total += BubbleScore.matchScore[(BubbleType)saveLevel.bubbles[i].t];
        }
        return total;
    }

    /// <summary>
    /// Swaps two 0-based positions by rebuilding the list. For [A,B,C,D] with 1 and 3, the result
    /// is [A,D,C,B]. When both indexes are equal, the first branch wins and the list is unchanged.
    /// </summary>
    public void ChangeLevel(int index1, int index2)
    {
        List<Level> copy = new List<Level>();
        List<Level> levels = GetLevels();
        for (int i = 0; i < levels.Count; i++)
        {
            if (i == index1)
            {
                copy.Add(levels[index2]);
            }
            else if (i == index2)
            {
                copy.Add(levels[index1]);
            }
            else
            {
                copy.Add(levels[i]);
            }
        }

        // Renumbers so that num again matches position after the swap.
        for (int i = 0; i < copy.Count; ++i)
        {
            copy[i].num = i;
        }
        
        string packageData = JsonWriter.Serialize(copy);
        string postFix = String.Empty;
        if (String.IsNullOrEmpty(DataContainer<Root>.GetPostfix()) == false)
        {
            postFix = DataContainer<Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postFix + conditions.packageName + "_package.txt", packageData);
    }

    /// <summary>
    /// Overwrites slot index1 with the level at index2, and the rest stay in place. For [A,B,C]
    /// with 0 and 2, the result is [C,B,C].
    /// </summary>
    public void CopyLevel(int index1, int index2)
    {
        List<Level> saveLevels = new List<Level>();
        List<Level> copyStageLevels = GetLevels();
        // A second read gives separate Level objects for slot index2. If the same object filled
        // both slots, the renumbering below would give both of them the later num.
        List<Level> stageLevels = GetLevels();
        for (int i = 0; i < copyStageLevels.Count; i++)
        {
            if (i == index1)
            {
                saveLevels.Add(copyStageLevels[index2]);
            }
            else if (i == index2)
            {
                saveLevels.Add(stageLevels[index2]);
            }
            else
            {
                saveLevels.Add(copyStageLevels[i]);
            }
        }

        for (int i = 0; i < saveLevels.Count; ++i)
        {
            saveLevels[i].num = i;
        }

        string packageData = JsonWriter.Serialize(saveLevels);
        string postFix = String.Empty;
        if (String.IsNullOrEmpty(DataContainer<Root>.GetPostfix()) == false)
        {
            postFix = DataContainer<Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postFix + conditions.packageName + "_package.txt", packageData);
    }

    /// <summary>
    /// index is 0-based. RemoveAt throws when it is outside the list, and in that case nothing is
    /// written.
    /// </summary>
    public void DeleteLevel(int index)
    {
        List<Level> levels = GetLevels();
        levels.RemoveAt(index);

        for (int i = 0; i < levels.Count; ++i)
        {
            levels[i].num = i;
        }

        string packageData = JsonWriter.Serialize(levels);
        string postFix = String.Empty;
        if (String.IsNullOrEmpty(DataContainer<Root>.GetPostfix()) == false)
        {
            postFix = DataContainer<Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postFix + conditions.packageName + "_package.txt", packageData);
    }

    /// <summary>
    /// Reads the package fresh on each call, so the returned objects are separate from editPackage
    /// and can be changed before writing without touching what is shown. A missing file yields an
    /// empty list.
    /// </summary>
    private List<Level> GetLevels()
    {
        string data = null;
        try
        {
            data = JsonFileSystem.Read(conditions.packageName + "_package");
            Level[] levels = JsonReader.Deserialize<Level[]>(data);
            return levels.ToList();
        }
        catch (FileNotFoundException e)
        {
            Debug.Log(e);
            return new List<Level>();
        }
    }

    /// <summary>
    /// Builds a Level from the editor state, converting the BubbleColor settings back to ints in
    /// new arrays.
    /// </summary>
    private Level GetLevel()
    {
        Level saveLevel = new Level();
        saveLevel.boardCondition.moveCount = conditions.move;
        saveLevel.boardCondition.color = new int[conditions.color.Length];
        for (int i = 0; i < conditions.color.Length; i++)
        {
            saveLevel.boardCondition.color[i] = (int)conditions.color[i];
        }

        saveLevel.boardCondition.startColor = new int[conditions.fixedBubble.Length];
        for (int i = 0; i < conditions.fixedBubble.Length; i++)
        {
            saveLevel.boardCondition.startColor[i] = (int)conditions.fixedBubble[i];
        }

        // The starCount array itself is assigned, not a copy.
        saveLevel.boardCondition.starScore = conditions.starCount;
        saveLevel.bubbles = editCtrl.GetBubbles();
        return saveLevel;
    }

    /// <summary>
    /// Runs every check and returns false if any fails, so one save attempt can raise several
    /// alerts in a row. The alert callbacks do nothing, and the alerts only inform.
    /// </summary>
    private bool IsValidLevel(Level saveLevel)
    {
        bool isOk = true;

        int babyCount = 0;
        int wolfCount = 0;
        int carrotCount = 0;

        List<int> colors = new List<int>();

        for(int i=0;i<saveLevel.bubbles.Length;i++)
        {
            // bubbles with t 1000, 1100 and 1200 are tallied separately. Any of them on the board
            // fails validation below.
            if (saveLevel.bubbles[i].t == 1000)
                babyCount++;

            if (saveLevel.bubbles[i].t == 1100)
                wolfCount++;

            if (saveLevel.bubbles[i].t == 1200)
                carrotCount++;

            // For t 0 with a c other than 99, a two-digit c is counted by its tens digit and a
            // one-digit c by itself. For example, c 23 adds 2 and c 3 adds 3, and each value is
            // added once.
            if (saveLevel.bubbles[i].t == 0 && saveLevel.bubbles[i].c != 99)
            {
                if (saveLevel.bubbles[i].c > 9)
                {
                    if (!colors.Contains(saveLevel.bubbles[i].c / 10))
                        colors.Add(saveLevel.bubbles[i].c / 10);
                }
                else
                {
                    if (!colors.Contains(saveLevel.bubbles[i].c % 10))
                        colors.Add(saveLevel.bubbles[i].c % 10);
                }
            }

            // For these types, c is taken whole, not split by digits. A c of 99 is skipped here as
            // well.
            if (saveLevel.bubbles[i].t == 1000 || saveLevel.bubbles[i].t == 20 || saveLevel.bubbles[i].t == 21)
            {
                if (saveLevel.bubbles[i].c != 99)
                {
                    if (!colors.Contains(saveLevel.bubbles[i].c))
                        colors.Add(saveLevel.bubbles[i].c);
                }
            }
        }

        // A board with no bubbles fails.
        if (saveLevel.bubbles.Length <= 0)
        {
            PriveLio.Platform.SystemAlert("보드", string.Format("보드에 버블이 존재하지 않음."), "확인", null, ok => {
                return;
            });
            isOk = false;
        }

        List<int> colorList = new List<int>();
        // Stops at the first repeated value in the configured color list and raises a single alert
        // for it.
        for(int i=0;i<saveLevel.boardCondition.color.Length;i++)
        {
            if (colorList.FindIndex(item => item == saveLevel.boardCondition.color[i]) < 0)
            {
                colorList.Add(saveLevel.boardCondition.color[i]);
            }
            else
            {
                PriveLio.Platform.SystemAlert("컬러 중복", string.Format("설정에 컬러값 중복."), "확인", null, ok => {
                    return;
                });
                isOk = false;
                break;
            }
        }

        List<int> dic = new List<int>();
        
        if (babyCount > 0)
        {
            PriveLio.Platform.SystemAlert("모든 버블 터트리기", string.Format("{0}개의 아기가 존재한다.", babyCount), "확인", null, ok => {
                return;
            });
            isOk = false;
        }

        if (wolfCount > 0)
        {
            PriveLio.Platform.SystemAlert("모든 버블 터트리기", string.Format("{0}개의 늑대가 존재한다.", wolfCount), "확인", null, ok => {
                return;
            });
            isOk = false;
        }

        if (carrotCount > 0)
        {
            PriveLio.Platform.SystemAlert("모든 버블 터트리기", string.Format("{0}개의 당근이 존재한다.", carrotCount), "확인", null, ok => {
                return;
            });
            isOk = false;
        }

        // Fails when the board uses more distinct colors than the settings list. For example, 4
        // colors found with 3 configured.
        if(colors.Count > saveLevel.boardCondition.color.Length)
        {
            PriveLio.Platform.SystemAlert("색상지정오류", string.Format("보드에 컬러종류가 {0}개 존재하고, 설정에는 {1}개로 되어있다.", colors.Count, saveLevel.boardCondition.color.Length), "확인", null, ok => {
                return;
            });
            isOk = false;
        }

        // Every board color must also appear in the settings. Each color that does not raises its
        // own alert.
        for(int i=0;i<colors.Count;i++)
        {
            if(Array.FindIndex(saveLevel.boardCondition.color, item => item == colors[i]) < 0)
            {
                PriveLio.Platform.SystemAlert("존재하지 않음", string.Format("보드에 {0} 컬러가 존재.", (BubbleColor)colors[i]), "확인", null, ok => {
                    return;
                });
                isOk = false;
            }
        }

        return isOk;
    }

    /// <summary>
    /// Logs the 1-based numbers of levels in the last read package whose star score list is not
    /// exactly 3 long or holds a value of 0 or less. A level whose list is empty is not listed,
    /// because the inner loop never runs for it.
    /// </summary>
    private void OnClickStarCheck()
    {
        string str = string.Empty;
        for (int i = 0; i < editPackage.levels.Length; i++)
        {
            for(int j=0;j<editPackage.levels[i].boardCondition.starScore.Length;j++)
            {
                if(editPackage.levels[i].boardCondition.starScore.Length != 3 ||
                    editPackage.levels[i].boardCondition.starScore[j] <= 0)
                {
                    str += (i + 1) + ", ";
                    break;
                }
            }
        }
        Debug.Log("NotValid Level : " + str);
    }



    /// <summary>
    /// The brush handlers below each set the type t, and most also set the color c, of the bubble
    /// to paint, then refresh the preview. This one sets t 0 and c 99.
    /// </summary>
    private void OnClickRamdomColor()
    {
        editCtrl.currentBubble.c = 99;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
     
    }

    /// <summary>
    /// The plain color brushes use t 0 with c from 0 to 5, one value per handler.
    /// </summary>
    private void OnClickRed()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);

    }

    private void OnClickGreen()
    {
        editCtrl.currentBubble.c = 1;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);

    }

    private void OnClickBlue()
    {
        editCtrl.currentBubble.c = 2;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);

    }

    private void OnClickYellow()
    {
        editCtrl.currentBubble.c = 3;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);

    }

    private void OnClickPurple()
    {
        editCtrl.currentBubble.c = 4;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);

    }

    private void OnClickOrange()
    {
        editCtrl.currentBubble.c = 5;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);

    }
    /// <summary>
    /// Same c 99 as the random color brush, but with t 11.
    /// </summary>
    private void OnClickRandomDuo()
    {
        editCtrl.currentBubble.c = 99;
        editCtrl.currentBubble.t = 11;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
 
    }
    
    /// <summary>
    /// The ghost brushes change only t, to 20 or 21, so the color picked earlier is kept.
    /// </summary>
    private void OnClickGhostEnable()
    {
        editCtrl.currentBubble.t = 20;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickGhostDisable()
    {
        editCtrl.currentBubble.t = 21;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    

    /// <summary>
    /// The special brushes from here to OnClickSpikeDisable reset c to 0 and differ only in t.
    /// </summary>
    private void OnClickFire()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 7;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickLightning()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 5;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickMetal()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 1;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickIce()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 2;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickSpike()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 3;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickMorph()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 4;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickRainbow()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 8;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickCloud()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 9;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickSpikeEnable()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 30;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickSpikeDisable()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 31;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// The three wood brushes share t 10 and differ only in c: 0, 1 and 2.
    /// </summary>
    private void OnClickWood1()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 10;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickWood2()
    {
        editCtrl.currentBubble.c = 1;
        editCtrl.currentBubble.t = 10;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickWood3()
    {
        editCtrl.currentBubble.c = 2;
        editCtrl.currentBubble.t = 10;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    /// <summary>
    /// Plus, minus, paint and chain change only t, to 60, 61, 62 and 13, and keep the color picked
    /// earlier.
    /// </summary>
    private void OnClickPlus()
    {
        editCtrl.currentBubble.t = 60;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickMinus()
    {
        editCtrl.currentBubble.t = 61;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickPaint()
    {
        editCtrl.currentBubble.t = 62;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    private void OnClickChain()
    {
        editCtrl.currentBubble.t = 13;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// Saves the shown level as an update at its 0-based position first. A level that fails
    /// validation therefore never reaches the play scene. The reread package and level are then
    /// stored in DataContainer for the play scene to use.
    /// </summary>
    private void OnClickPlay()
    {
        if(Save(conditions.levelIndex - 1, "update"))
        {
            LoadPackage(conditions.packageName);
            level = editPackage.levels[conditions.levelIndex - 1];
            LoadLevel();

            DataContainer<Root>.Data.currentPackage = editPackage;
            DataContainer<Root>.Data.currentLevel = level;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("isEdit", true);
            param.Add("addMoveCount", 0);

            Scene.ChangeTo("PlayScene", param);
        }
    }

    /// <summary>
    /// Resets only the board. conditions and the file are left as they are.
    /// </summary>
    private void OnClickClear()
    {
        editCtrl.Init();
    }

    /// <summary>
    /// Toggles the data set between A and B, and any other postfix switches to A. After the reload,
    /// the same levelIndex is shown from the other data set's package, which must have at least
    /// that many levels.
    /// </summary>
    private void OnClickDataSet()
    {
        if (DataContainer<Root>.GetPostfix() == "A")
        {
            DataContainer<Root>.SetPostfix("B");
        }
        else
        {
            DataContainer<Root>.SetPostfix("A");
        }

        DataContainer<Root>.Reload(); 
       
        dataSet.text = string.Format("DataSet : {0}", DataContainer<Root>.GetPostfix());
        
        LoadPackage(conditions.packageName);
        level = editPackage.levels[conditions.levelIndex - 1];
        LoadLevel();

        DataContainer<Root>.Data.currentPackage = editPackage;
        DataContainer<Root>.Data.currentLevel = level;
    }

    /// <summary>
    /// Asks for confirmation, and only a yes changes to LevelScene. Nothing is saved first.
    /// </summary>
    void OnEscape()
    {
        PriveLio.Platform.SystemAlert("경고", "정말로 나가겠습니까?", "네", "아니요", isOk =>
        {
            Debug.Log(isOk);
            if (isOk)
            {
                object[] args = new object[2] { false, false };
                Scene.ChangeTo("LevelScene", null);
            }
            else
            {
               
            }
        });
    }

    /// <summary>
    /// Rewrites Episode1 to Episode28 in Assets/Data/text in place. Bubbles with t 1000 become t 0
    /// and keep their c. Bubbles with t 1100, 1101 or 1200 become t 0 with c 99.
    /// </summary>
    private void DataPorting()
    {
        for(int i=1, len=28;i<=len;i++)
        {
            string packageData = File.ReadAllText("Assets/Data/text/Episode" + i + "_package.txt");
            Level[] levelDesc = JsonReader.Deserialize<Level[]>(packageData);
            for(int k=0;k<levelDesc.Length;k++)
            {
                for(int j=0;j<levelDesc[k].bubbles.Length;j++)
                {
                    if (levelDesc[k].bubbles[j].t == 1000)
                        levelDesc[k].bubbles[j].t = 0;
                    else if (levelDesc[k].bubbles[j].t == 1100 || levelDesc[k].bubbles[j].t == 1101 || levelDesc[k].bubbles[j].t == 1200)
                    {
                        levelDesc[k].bubbles[j].t = 0;
                        levelDesc[k].bubbles[j].c = 99;
                    }
                }
            }
            string str = JsonWriter.Serialize(levelDesc);
            Debug.Log("write : Assets/Data/text/Episode" + i + "_package.txt");
            File.WriteAllText("Assets/Data/text/Episode" + i + "_package.txt", str);
        }
    }

    /// <summary>
    /// Rewrites Episode11 to Episode30 under Assets/Data/text/D. For each level, ChangeColor is
    /// applied to the colors of bubbles whose type IsColorType accepts, and to both color lists in
    /// its settings.
    /// </summary>
    private void DataChangeColor()
    {
        for (int i = 11, len = 30; i <= len; i++)
        {
            string packageData = File.ReadAllText("Assets/Data/text/D/Episode" + i + "_package.txt");
            Level[] levelDesc = JsonReader.Deserialize<Level[]>(packageData);
            for (int k = 0; k < levelDesc.Length; k++)
            {
                for (int j = 0; j < levelDesc[k].bubbles.Length; j++)
                {
                    if(IsColorType(levelDesc[k].bubbles[j].t))
                    {
                        // k is the level's position within its own file, not across files, so the
                        // same mapping repeats in every file.
                        levelDesc[k].bubbles[j].c = ChangeColor(k, levelDesc[k].bubbles[j].c);
                    }
                }

                for (int j = 0; j < levelDesc[k].boardCondition.color.Length; j++)
                {
                    levelDesc[k].boardCondition.color[j] = ChangeColor(k, levelDesc[k].boardCondition.color[j]);
                }

                for (int j = 0; j < levelDesc[k].boardCondition.startColor.Length; j++)
                {
                    levelDesc[k].boardCondition.startColor[j] = ChangeColor(k, levelDesc[k].boardCondition.startColor[j]);
                }
            }
            string str = JsonWriter.Serialize(levelDesc);
            Debug.Log("write : Assets/Data/text/D/Episode" + i + "_package.txt");
            File.WriteAllText("Assets/Data/text/D/Episode" + i + "_package.txt", str);
        }
    }


    /// <summary>
    /// Fills star scores 2 and 3 from GetScore for Episode1 to Episode15 under Assets/Data/text/B.
    /// idx counts levels across files, and lookups stop after idx 219, the last key in GetScore. A
    /// file read after idx has reached 219 is not rewritten. Each level needs at least 3 star score
    /// slots.
    /// </summary>
    private void Score()
    {
        int idx = 0;
        for (int i = 1, len = 15; i <= len; i++)
        {
            string packageData = File.ReadAllText("Assets/Data/text/B/Episode" + i + "_package.txt");
            Level[] levelDesc = JsonReader.Deserialize<Level[]>(packageData);
            
            if (idx >= 219)
                break;

            for (int k = 0; k < levelDesc.Length; k++)
            {
                if(idx > 219)
                    break;

                levelDesc[k].boardCondition.starScore[1] = GetScore(idx, 0);
                levelDesc[k].boardCondition.starScore[2] = GetScore(idx, 1);
                Debug.Log(idx + " star2 : " + levelDesc[k].boardCondition.starScore[1] + " star3 : " + levelDesc[k].boardCondition.starScore[2]);

                // If star 1 is not below star 2, it is set 1000 under star 2. At idx 0, star 2 is
                // 6700, so a star 1 of 7000 becomes 5700.
                if(levelDesc[k].boardCondition.starScore[0] >= levelDesc[k].boardCondition.starScore[1])
                {
                    Debug.LogError(idx + "레벨 star1이 star2보 크나 같습니다.");
                    levelDesc[k].boardCondition.starScore[0] = levelDesc[k].boardCondition.starScore[1] - 1000;
                }

                idx++;
            }
            string str = JsonWriter.Serialize(levelDesc);
            Debug.Log("write : Assets/Data/text/B/Episode" + i + "_package.txt");
            File.WriteAllText("Assets/Data/text/B/Episode" + i + "_package.txt", str);
        }
    }

    /// <summary>
    /// Builds the whole table on every call, then indexes it. i must be a key from 0 to 219 and j
    /// must be 0 or 1. Otherwise the dictionary indexer throws KeyNotFoundException, or the array
    /// access throws.
    /// </summary>
    private int GetScore(int i, int j)
    {
        Dictionary<int,int[]> starScore = new Dictionary<int, int[]>();
        starScore.Add(0, new int[]{ 6700, 13300 });starScore.Add(1, new int[]{ 4100, 8100 });starScore.Add(2, new int[]{ 5000, 10000 });starScore.Add(3, new int[]{ 4700, 9400 });starScore.Add(4, new int[]{ 7500, 15000 });starScore.Add(5, new int[]{ 5800, 11600 });starScore.Add(6, new int[]{ 6800, 13500 });starScore.Add(7, new int[]{ 5800, 11500 });starScore.Add(8, new int[]{ 6400, 12700 });starScore.Add(9, new int[]{ 5900, 11800 });starScore.Add(10, new int[]{ 6400, 12700 });starScore.Add(11, new int[]{ 7200, 14400 });starScore.Add(12, new int[]{ 6800, 13500 });starScore.Add(13, new int[]{ 7600, 15100 });starScore.Add(14, new int[]{ 7600, 15100 });starScore.Add(15, new int[]{ 8600, 17100 });starScore.Add(16, new int[]{ 7500, 14900 });starScore.Add(17, new int[]{ 8200, 16300 });starScore.Add(18, new int[]{ 6400, 12800 });starScore.Add(19, new int[]{ 8300, 16600 });starScore.Add(20, new int[]{ 6200, 12400 });starScore.Add(21, new int[]{ 6600, 13100 });starScore.Add(22, new int[]{ 6400, 12700 });starScore.Add(23, new int[]{ 7400, 14800 });starScore.Add(24, new int[]{ 7900, 15700 });starScore.Add(25, new int[]{ 8500, 16900 });starScore.Add(26, new int[]{ 7700, 15400 });starScore.Add(27, new int[]{ 9200, 18300 });starScore.Add(28, new int[]{ 8000, 16000 });starScore.Add(29, new int[]{ 7400, 14800 });starScore.Add(30, new int[]{ 7800, 15500 });starScore.Add(31, new int[]{ 6900, 13700 });starScore.Add(32, new int[]{ 10400, 20800 });starScore.Add(33, new int[]{ 8000, 16000 });starScore.Add(34, new int[]{ 9300, 18500 });starScore.Add(35, new int[]{ 8200, 16400 });starScore.Add(36, new int[]{ 10500, 20900 });starScore.Add(37, new int[]{ 7900, 15700 });starScore.Add(38, new int[]{ 9100, 18100 });starScore.Add(39, new int[]{ 9500, 18900 });starScore.Add(40, new int[]{ 8400, 16800 });starScore.Add(41, new int[]{ 9700, 19400 });starScore.Add(42, new int[]{ 11400, 22700 });starScore.Add(43, new int[]{ 5700, 11400 });starScore.Add(44, new int[]{ 12400, 24700 });starScore.Add(45, new int[]{ 11700, 23400 });starScore.Add(46, new int[]{ 8100, 16100 });starScore.Add(47, new int[]{ 8500, 16900 });starScore.Add(48, new int[]{ 11500, 22900 });starScore.Add(49, new int[]{ 12400, 24800 });starScore.Add(50, new int[]{ 10600, 21100 });starScore.Add(51, new int[]{ 11500, 22900 });starScore.Add(52, new int[]{ 12300, 24500 });starScore.Add(53, new int[]{ 12900, 25800 });starScore.Add(54, new int[]{ 10400, 20700 });starScore.Add(55, new int[]{ 9000, 18000 });starScore.Add(56, new int[]{ 8800, 17500 });starScore.Add(57, new int[]{ 9800, 19600 });starScore.Add(58, new int[]{ 12800, 25600 });starScore.Add(59, new int[]{ 12700, 25300 });starScore.Add(60, new int[]{ 7100, 14200 });starScore.Add(61, new int[]{ 10900, 21700 });starScore.Add(62, new int[]{ 11600, 23100 });starScore.Add(63, new int[]{ 9400, 18700 });starScore.Add(64, new int[]{ 11100, 22200 });starScore.Add(65, new int[]{ 7600, 15100 });starScore.Add(66, new int[]{ 14700, 29300 });starScore.Add(67, new int[]{ 16100, 32200 });starScore.Add(68, new int[]{ 10800, 21500 });starScore.Add(69, new int[]{ 13400, 26800 });starScore.Add(70, new int[]{ 11100, 22100 });starScore.Add(71, new int[]{ 9900, 19800 });starScore.Add(72, new int[]{ 11000, 22000 });starScore.Add(73, new int[]{ 9700, 19400 });starScore.Add(74, new int[]{ 10000, 20000 });starScore.Add(75, new int[]{ 10800, 21500 });starScore.Add(76, new int[]{ 9200, 18400 });starScore.Add(77, new int[]{ 11000, 22000 });starScore.Add(78, new int[]{ 9200, 18400 });starScore.Add(79, new int[]{ 13500, 27000 });starScore.Add(80, new int[]{ 6300, 12600 });starScore.Add(81, new int[]{ 6700, 13300 });starScore.Add(82, new int[]{ 8900, 17700 });starScore.Add(83, new int[]{ 9900, 19800 });starScore.Add(84, new int[]{ 10100, 20200 });starScore.Add(85, new int[]{ 10900, 21800 });starScore.Add(86, new int[]{ 8700, 17300 });starScore.Add(87, new int[]{ 8600, 17100 });starScore.Add(88, new int[]{ 7300, 14500 });starScore.Add(89, new int[]{ 7700, 15300 });starScore.Add(90, new int[]{ 13200, 26400 });starScore.Add(91, new int[]{ 10500, 21000 });starScore.Add(92, new int[]{ 12600, 25100 });starScore.Add(93, new int[]{ 8700, 17400 });starScore.Add(94, new int[]{ 14300, 28600 });starScore.Add(95, new int[]{ 9300, 18500 });starScore.Add(96, new int[]{ 11800, 23600 });starScore.Add(97, new int[]{ 11300, 22600 });starScore.Add(98, new int[]{ 9800, 19600 });starScore.Add(99, new int[]{ 11500, 23000 });starScore.Add(100, new int[]{ 9300, 18500 });starScore.Add(101, new int[]{ 11100, 22200 });starScore.Add(102, new int[]{ 13400, 26800 });starScore.Add(103, new int[]{ 14000, 27900 });starScore.Add(104, new int[]{ 8600, 17200 });starScore.Add(105, new int[]{ 12900, 25700 });starScore.Add(106, new int[]{ 8000, 16000 });starScore.Add(107, new int[]{ 11600, 23100 });starScore.Add(108, new int[]{ 8700, 17400 });starScore.Add(109, new int[]{ 8300, 16600 });starScore.Add(110, new int[]{ 13000, 26000 });starScore.Add(111, new int[]{ 7600, 15200 });starScore.Add(112, new int[]{ 13200, 26400 });starScore.Add(113, new int[]{ 11500, 22900 });starScore.Add(114, new int[]{ 9800, 19500 });starScore.Add(115, new int[]{ 13800, 27500 });starScore.Add(116, new int[]{ 15000, 29900 });starScore.Add(117, new int[]{ 14900, 29700 });starScore.Add(118, new int[]{ 15200, 30300 });starScore.Add(119, new int[]{ 10000, 20000 });starScore.Add(120, new int[]{ 8100, 16200 });starScore.Add(121, new int[]{ 7400, 14800 });starScore.Add(122, new int[]{ 4900, 9700 });starScore.Add(123, new int[]{ 9300, 18600 });starScore.Add(124, new int[]{ 10000, 20000 });starScore.Add(125, new int[]{ 7100, 14100 });starScore.Add(126, new int[]{ 14800, 29500 });starScore.Add(127, new int[]{ 9300, 18500 });starScore.Add(128, new int[]{ 11400, 22800 });starScore.Add(129, new int[]{ 11400, 22800 });starScore.Add(130, new int[]{ 12400, 24800 });starScore.Add(131, new int[]{ 15200, 30400 });starScore.Add(132, new int[]{ 15300, 30600 });starScore.Add(133, new int[]{ 9900, 19800 });starScore.Add(134, new int[]{ 11000, 22000 });starScore.Add(135, new int[]{ 14200, 28300 });starScore.Add(136, new int[]{ 15700, 31400 });starScore.Add(137, new int[]{ 14900, 29800 });starScore.Add(138, new int[]{ 13300, 26600 });starScore.Add(139, new int[]{ 13700, 27300 });starScore.Add(140, new int[]{ 13700, 27300 });starScore.Add(141, new int[]{ 12900, 25800 });starScore.Add(142, new int[]{ 14300, 28600 });starScore.Add(143, new int[]{ 11600, 23100 });starScore.Add(144, new int[]{ 17800, 35600 });starScore.Add(145, new int[]{ 14400, 28800 });starScore.Add(146, new int[]{ 17100, 34100 });starScore.Add(147, new int[]{ 17700, 35300 });starScore.Add(148, new int[]{ 17100, 34100 });starScore.Add(149, new int[]{ 9700, 19400 });starScore.Add(150, new int[]{ 5500, 10900 });starScore.Add(151, new int[]{ 20200, 40300 });starScore.Add(152, new int[]{ 19700, 39400 });starScore.Add(153, new int[]{ 13200, 26400 });starScore.Add(154, new int[]{ 13700, 27400 });starScore.Add(155, new int[]{ 17200, 34300 });starScore.Add(156, new int[]{ 17100, 34100 });starScore.Add(157, new int[]{ 10100, 20100 });starScore.Add(158, new int[]{ 22200, 44400 });starScore.Add(159, new int[]{ 12100, 24200 });starScore.Add(160, new int[]{ 7500, 14900 });starScore.Add(161, new int[]{ 10400, 20700 });starScore.Add(162, new int[]{ 10800, 21500 });starScore.Add(163, new int[]{ 9900, 19800 });starScore.Add(164, new int[]{ 15700, 31400 });starScore.Add(165, new int[]{ 12000, 23900 });starScore.Add(166, new int[]{ 15100, 30100 });starScore.Add(167, new int[]{ 17100, 34100 });starScore.Add(168, new int[]{ 19200, 38400 });starScore.Add(169, new int[]{ 16200, 32300 });starScore.Add(170, new int[]{ 17800, 35500 });starScore.Add(171, new int[]{ 12500, 25000 });starScore.Add(172, new int[]{ 13000, 26000 });starScore.Add(173, new int[]{ 18200, 36300 });starScore.Add(174, new int[]{ 19600, 39100 });starScore.Add(175, new int[]{ 21200, 42300 });starScore.Add(176, new int[]{ 10300, 20500 });starScore.Add(177, new int[]{ 28600, 57100 });starScore.Add(178, new int[]{ 15500, 31000 });starScore.Add(179, new int[]{ 14600, 29100 });starScore.Add(180, new int[]{ 15400, 30800 });starScore.Add(181, new int[]{ 23600, 47100 });starScore.Add(182, new int[]{ 25100, 50100 });starScore.Add(183, new int[]{ 15800, 31500 });starScore.Add(184, new int[]{ 12600, 25200 });starScore.Add(185, new int[]{ 14800, 29600 });starScore.Add(186, new int[]{ 13300, 26600 });starScore.Add(187, new int[]{ 18200, 36400 });starScore.Add(188, new int[]{ 15400, 30700 });starScore.Add(189, new int[]{ 9300, 18600 });starScore.Add(190, new int[]{ 6800, 13600 });starScore.Add(191, new int[]{ 10100, 20100 });starScore.Add(192, new int[]{ 11400, 22800 });starScore.Add(193, new int[]{ 15600, 31100 });starScore.Add(194, new int[]{ 10500, 21000 });starScore.Add(195, new int[]{ 7200, 14400 });starScore.Add(196, new int[]{ 16400, 32700 });starScore.Add(197, new int[]{ 13100, 26200 });starScore.Add(198, new int[]{ 11600, 23100 });starScore.Add(199, new int[]{ 15600, 31200 });starScore.Add(200, new int[]{ 19500, 38900 });starScore.Add(201, new int[]{ 15600, 31200 });starScore.Add(202, new int[]{ 12100, 24200 });starScore.Add(203, new int[]{ 15500, 30900 });starScore.Add(204, new int[]{ 12600, 25100 });starScore.Add(205, new int[]{ 12600, 25100 });starScore.Add(206, new int[]{ 14700, 29300 });starScore.Add(207, new int[]{ 16400, 32800 });starScore.Add(208, new int[]{ 18800, 37600 });starScore.Add(209, new int[]{ 14700, 29300 });starScore.Add(210, new int[]{ 17500, 34900 });starScore.Add(211, new int[]{ 9400, 18700 });starScore.Add(212, new int[]{ 15900, 31700 });starScore.Add(213, new int[]{ 8900, 17700 });starScore.Add(214, new int[]{ 12500, 24900 });starScore.Add(215, new int[]{ 9800, 19600 });starScore.Add(216, new int[]{ 15200, 30400 });starScore.Add(217, new int[]{ 23900, 47800 });starScore.Add(218, new int[]{ 17000, 34000 });starScore.Add(219, new int[]{ 12700, 25400 });
        return starScore[i][j];
    }

    /// <summary>
    /// Types whose c is treated as a color by DataChangeColor: 0, 13, 20, 21, 60, 61 and 62.
    /// </summary>
    private bool IsColorType(int type)
    {
        bool is_returned = false;
        switch(type)
        {
            case 60:
            case 61:
            case 62:
            case 20:
            case 21:
            case 0:
            case 13:
            is_returned = true;
            break;
        }
        return is_returned;
    }

    /// <summary>
    /// The rule depends on the last digit of the 1-based level position, (i + 1) % 10, and turns at
    /// most one color into 5. For example, i 0 gives key 1 and maps color 2 to 5, while i 9 gives
    /// key 0 and maps color 1 to 5. Keys 6 and 8 change nothing.
    /// </summary>
    private int ChangeColor(int i, int color)
    {
        int key = (i + 1) % 10;
        int returnValue = color;
        switch(key)
        {
        case 1:
            if(color == 2)
            {
                returnValue = 5;
            }
            break;
        case 2:
            if(color == 1)
            {
                returnValue = 5;
            }
            break;
        case 3:
            if(color == 3)
            {
                returnValue = 5;
            }
            break;
        case 4:
            if(color == 2)
            {
                returnValue = 5;
            }
            break;
        case 5:
            if(color == 0)
            {
                returnValue = 5;
            }
            break;
        case 6:
            break;
        case 7:
            if(color == 3)
            {
                returnValue = 5;
            }
            break;
        case 8:
            break;
        case 9:
            if(color == 3)
            {
                returnValue = 5;
            }
            break;
        case 0:
            if(color == 1)
            {
                returnValue = 5;
            }
            break;
        }
        return returnValue;
    }

    /// <summary>
    /// Joins the levels of Episode1 to Episode28 in order, then writes them to Assets/Data/text2 as
    /// files of 20 levels each, numbered from Episode1. An empty total writes nothing.
    /// </summary>
    private void Split()
    {
        List<Level> levels = new List<Level>();
        for (int i = 1, len = 28; i <= len; i++)
        {
            string packageData = File.ReadAllText("Assets/Data/text/Episode" + i + "_package.txt");
            Level[] levelDesc = JsonReader.Deserialize<Level[]>(packageData);
            for (int k = 0; k < levelDesc.Length; k++)
            {
                levels.Add(levelDesc[k]);
            }
        }
        Debug.Log("allLevel : " + levels.Count);
        List<Level> curLevel = new List<Level>();
        for (int i = 0, len = levels.Count; i < len; i++)
        {
            // A chunk is written when the next one starts. With 45 levels, i 20 writes Episode1
            // with levels 0 to 19, and i 40 writes Episode2.
            if(i > 0 && i % 20 == 0)
            {
                string str = JsonWriter.Serialize(curLevel);
                Debug.Log("write : Assets/Data/text2/Episode" + (i/20) + "_package.txt");
                File.WriteAllText("Assets/Data/text2/Episode" + (i / 20) + "_package.txt", str);
            }

            if (i % 20 == 0)
            {
                curLevel.Clear();
            }

            // num restarts at 0 in each chunk, so it matches the position within the new file.
            levels[i].num = i % 20;
            curLevel.Add(levels[i]);

            // The final, possibly partial chunk is written here. With 45 levels, i 44 writes
            // Episode3 with levels 40 to 44. With exactly 40 levels, i 39 writes Episode2 with
            // levels 20 to 39.
            if(i == len-1)
            {
                string str = JsonWriter.Serialize(curLevel);
                Debug.Log("write : Assets/Data/text2/Episode" + (i / 20 + 1) + "_package.txt");
                File.WriteAllText("Assets/Data/text2/Episode" + (i / 20 + 1) + "_package.txt", str);
            }
        }
    }
}
