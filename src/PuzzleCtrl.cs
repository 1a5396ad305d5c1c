/*
 * Runs one level of a bubble shooter: it loads a level into the grid, keeps a queue of up to four
 * shooter bubbles, turns pointer input into an aimed shot, traces that shot with side-wall bounces
 * to a landing cell, and then resolves matches, area bubbles, drops, boosters and combo score.
 * Update routes by shooterState: Stay aims through MouseTouch, Move calls Shoot, whose CoShoot
 * coroutine walks movePaths and sets Park, and Park spends the move and makes matchPump the
 * current Pump. While State is PLAY or BONUS, CoPump replaces the current Pump with its Next()
 * once per frame until State becomes OVER. SetDestPosition fills movePaths and parkingStateInfo,
 * which CoShoot, BounceBubbles, GetUnlinkBubbles and GetSpecialBubbles later read, and scoreInfo
 * gathers the pop, drop and combo values of the shot in progress. ballChangeState blocks Update
 * while queue bubbles tween, and an item bubble can take the firing slot while the queue bubbles'
 * data is kept for ItemCancel.
 */
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;
using PriveLio;

/// <summary>
/// Registers itself as Coordinate.PC in Awake; all work runs from Update and from coroutines
/// started on this component, which Unity stops if its GameObject is deactivated or destroyed.
/// </summary>
public class PuzzleCtrl : MonoBehaviour
{
    /// <summary>
    /// Raised with the moves left after every park, after AddMove or InitAddMove, and when spike
    /// bubbles change the count in CoAnimateRemainCount; onMoveLeft receives the same value at the
    /// same points.
    /// </summary>
    public System.Action<int> onRemainCount;
    public System.Action<int> onMoveLeft;
    /// <summary>
    /// Raised once per remaining move during CoClearAnimation with the number still to burst, so
    /// with three moves left it receives 2, 1 and 0.
    /// </summary>
    public System.Action<int> onClearRemainCount;
    
    public System.Action onPuzzleClearStart;
    /// <summary>
    /// Raised by EndGame with the final ScoreInfo, one second after the last clear bubble has
    /// burst.
    /// </summary>
    public System.Action<ScoreInfo> onPuzzleClear;
    /// <summary>
    /// Receives the fired bubble's BubbleType name, with false for an item bubble accepted by
    /// UseItem, or true for a Fire or Beam bubble fired from the normal queue.
    /// </summary>
    public System.Action<string, bool> onUseItem;
    /// <summary>
    /// Raised by ExecuteFail after State is set to OVER, which also ends the CoPump loop.
    /// </summary>
    public System.Action onPuzzleFail;
    public System.Action onPuzzleReady;
    /// <summary>
    /// Raised after the shooter queue changes: a swap, a booster bubble brought in, the fire
    /// booster charged, or the board finishing a move in CoBoardPosition.
    /// </summary>
    public System.Action onItemReset;
    /// <summary>
    /// Raised with false when a Beam bubble is shot.
    /// </summary>
    public System.Action<bool> onFireReset;
    /// <summary>
    /// onBoosterFire and onBoosterBeam are raised only while State is PLAY, when a booster becomes
    /// ready or its bubble is brought into the firing slot.
    /// </summary>
    public System.Action onBoosterFire;
    public System.Action onBoosterBeam;
    /// <summary>
    /// Raised at the start of CoClearAnimation, before the remaining bubbles fall.
    /// </summary>
    public System.Action onClearAnimation;

    public UnityEngine.Camera viewCamera;
    public GameObject playCurtain;
    public BubbleGrid grid;                    
    public GameObject shooterBoard;
    /// <summary>
    /// Only the y and z of this object are read: they give the height dropping bubbles fall to and
    /// their depth.
    /// </summary>
    public GameObject dropPosition;
    /// <summary>
    /// Pool of aim dots; the first directionCount are shown, and directions[0].activeSelf is read
    /// across the class as the sign that the aim line is visible.
    /// </summary>
    public List<GameObject> directions;
    public TextMeshPro scoreText;
    public BubbleProgress scoreProgress;
    public ComboProgress fireComboProgress;
    public ComboProgress beamComboProgress;
    public ChangeShine changeShine;
    /// <summary>
    /// Anchors for the four queue slots, firing slot first; bubbles there are drawn at
    /// Coordinate.sizeX times 1, nextScale, thirdScale and fourthScale.
    /// </summary>
    public GameObject currentPosition;
    public GameObject nextPosition;
    public GameObject thirdPosition;
    public GameObject fourthPosition;
    /// <summary>
    /// Shown only while an item bubble with a cancel option holds the firing slot; itemForm is
    /// hidden at the same time and shown again when it leaves.
    /// </summary>
    public GameObject btnCancel;
    public GameObject itemForm;
	   
    //--------------------------------------------------------
    [HideInInspector]public BallChangeState ballChangeState = BallChangeState.None;
    /// <summary>
    /// Stay lets MouseTouch aim, Move makes Update call Shoot once, Park makes Update call Park
    /// once; None ignores input while a shot or board move runs.
    /// </summary>
    [HideInInspector]public ShooterState shooterState = ShooterState.None; // current shooter's state
    [HideInInspector]public BubbleHandler shooter; // current shooter
    /// <summary>
    /// The bubble actually fired, either shooter or itemShooter; Match, CoDropBubble, CheckBooster
    /// and the spike and stone handling read its type and grid position after it lands.
    /// </summary>
    [HideInInspector]public BubbleHandler moveShooter; // current shooter
    [HideInInspector]public int tryCount = 0;  
    [HideInInspector]public bool isTryBoardPosition = false;
    
    //-------------------------------------------------------- Common Booster
    [HideInInspector]public bool hasFireBubble = false;
    /// <summary>
    /// True from the moment a beam is charged or granted until a beam is shot; while true the combo
    /// gauge is neither advanced nor reset, and UseItem takes the beam from here rather than from
    /// the Wallet.
    /// </summary>
    [HideInInspector]public bool hasBeamBubble = false;
    
    //--------------------------------------------------------
    UnityEngine.Vector3 shooterDirection = UnityEngine.Vector3.zero; // 슈터 shoot방향
    /// <summary>
    /// Wall bounces counted by SetDestPosition; tracing stops once the count exceeds 20.
    /// </summary>
    int reflectCount = 0;                       // 슈터가 벽에 부딪힌 횟수 (조준선 그리는데 사용)
    /// <summary>
    /// Replaced by a new instance in InitInfo; callbacks of running animations add to whichever
    /// instance is current when they fire.
    /// </summary>
    public ScoreInfo scoreInfo = new ScoreInfo();
    /// <summary>
    /// Points half a cell apart along the traced shot, filled by SetDestPosition and trimmed so
    /// they end at the landing cell; CoShoot moves the bubble through them at one point per
    /// sixtieth of a second.
    /// </summary>
    List<Vector3> movePaths = new List<Vector3>();    // 슈터의 이동 경로
    /// <summary>
    /// Indexes into movePaths at which a wall was hit, so CoShoot plays the bounce sound when the
    /// bubble reaches those points.
    /// </summary>
    List<int> bounceSound = new List<int>();          // bounce sound count
    /// <summary>
    /// The last two randomly chosen shooter colors, oldest first; GenerateShooter drops a color
    /// from the choice when both entries are equal.
    /// </summary>
    List<int> colorList = new List<int>();            // calculate about visible shooter bubble color value.
    /// <summary>
    /// Landing cell (destPoint) and its world position (destPosition), written by SetDestPosition
    /// and read after the shot lands.
    /// </summary>
    ParkingStateInfo parkingStateInfo = new ParkingStateInfo();
    /// <summary>
    /// Shots fired since the level loaded; on levels 11 and 18 Park shows tutorial 6 when it
    /// reaches 5 and sets it to -1, and firing that level's scripted item sets it to 0.
    /// </summary>
    int commonShootCount;
    /// <summary>
    /// Number of rows handed to grid.GetRemainColor when shooter colors are chosen.
    /// </summary>
    int calculateColorLineCount = 9;

    //--------------------------------------------------------
    BubbleHandler itemShooter;                  // 아이템 슈터
    /// <summary>
    /// nextShooter, thirdShooter and fourthShooter hold the queue behind the firing slot; a null or
    /// hidden entry counts as an empty slot.
    /// </summary>
    BubbleHandler nextShooter;                  // 다음 슈터
    BubbleHandler thirdShooter;
    BubbleHandler fourthShooter;
    /// <summary>
    /// Data of the queue bubbles saved by CreateItemShooter and written back by ItemCancel.
    /// </summary>
    Data.Bubble shooterBubble;
    Data.Bubble nextShooterBubble;
    Data.Bubble thirdShooterBubble;
    Data.Bubble fourthShooterBubble;
    BubbleHandler leadTheDove;
    
    /// <summary>
    /// Inner x limits of the side walls, recomputed in InitInfo from the grid size; they bound the
    /// aim trace and where dropped bubbles land.
    /// </summary>
    float minX = -5f;
    float maxX = +5f;

    /// <summary>
    /// Scale factors, relative to Coordinate.sizeX, of the queue bubbles behind the firing slot.
    /// </summary>
    float fourthScale = 0.6f;
    float thirdScale = 0.7f;
    float nextScale = 0.8f;

    /// <summary>
    /// Bubbles burst by the clear animation; InitClearBubbles returns any still held to the pool
    /// when the next board is built.
    /// </summary>
    List<BubbleHandler> clearBubbles = new List<BubbleHandler>();

    /// <summary>
    /// Drops needed to charge the fire booster.
    /// </summary>
    int boosterDropCount = 20;
    /// <summary>
    /// Consecutive popping shots needed to charge the beam booster; it also caps popCombo.
    /// </summary>
    int boosterComboCount = 7;

    /// <summary>
    /// Guide markers reused between aim frames; ShowGuideArea grows or shrinks the list to the
    /// number of cells it marks.
    /// </summary>
    private List<GuideArea> guideAreas = new List<GuideArea>();
    //--------------------------------------------------------
    public Data.Level currentLevel;    // current level info

    #region Unlock Item
    /// <summary>
    /// isUnlockFire lets drops fill the fire gauge and isUnlockBeam lets popping shots fill the
    /// beam gauge.
    /// </summary>
    public bool isUnlockFire;
    public bool isUnlockLightning;
    public bool isUnlockRainbow;
    public bool isUnlockBeam;
    #endregion
    
    /// <summary>
    /// Moves left; starts at the level's moveCount, drops by one in Park with a floor of 0, and
    /// changes by two for each MinusSpike or PlusSpike bubble matched.
    /// </summary>
    int remainCount;                    // 슈터 개수
    int moveCount;
    /// <summary>
    /// How many scripted startColor entries have been used; queue bubbles take these colors in
    /// order before any random one.
    /// </summary>
    int shooterBubbleCreateCount;
    /// <summary>
    /// Number of aim dots shown, set by DirectionMove to one less than the index it stopped at.
    /// </summary>
    int directionCount;
    /// <summary>
    /// Last aim vector whose destination was computed; DirectionMove skips the recomputation while
    /// it is unchanged, and hiding the dots resets it to zero.
    /// </summary>
    Vector3 prevShooterDirection;
    /// <summary>
    /// True while CoPump is running, so a second start exits at once.
    /// </summary>
    bool enabledPump = false;

    /// <summary>
    /// Aim-dot sprites for Normal shooters, indexed by the bubble's color value.
    /// </summary>
    string[] normalSpriteNames = new string[] {
        "obj_guideline_red",
        "obj_guideline_green",
        "obj_guideline_blue",
        "obj_guideline_orange",
        "obj_guideline_pink",
        "obj_guideline_sky"
    };

    public int MoveCount
    {
        get
        {
            return moveCount;
        }
    }

    public int RemainCount
    {
        get
        {
            return remainCount;
        }
    }

    /// <summary>
    /// Publishes this controller through the static Coordinate.PC before any Start method runs.
    /// </summary>
    void Awake()
    {
        Coordinate.PC = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Accumulates frame time; InitComboScore and CoBoardPosition reset it.
    /// </summary>
    float testTime = 0f;
    /// <summary>
    /// Routes one frame by shooterState; input and shots are handled only while bubbles remain, the
    /// play curtain is hidden and no queue tween is running.
    /// </summary>
    void Update()
    {
        testTime += UnityEngine.Time.deltaTime;

        #region game start
        // clear
        if (grid.GetRemainCount() <= 0)
        {
            return;
        }

        ///////////////////////////////////////////////////////////////
        // 슈터 이동 중일 경우 리턴
        ///////////////////////////////////////////////////////////////
        if (playCurtain.activeSelf || ballChangeState != BallChangeState.None)
        {
            return;
        }

        ///////////////////////////////////////////////////////////////
        // 마우스 입력으로 슈터 이동 상태 체크
        ///////////////////////////////////////////////////////////////

        if (shooterState == ShooterState.Stay)
        {
            if (shooter == null)
            {
                return;
            }

            // MouseTouch aims or fires; SetShine then starts or stops the shine hint on release or
            // press.
            MouseTouch();
            SetShine();
        }
        else if (shooterState == ShooterState.Move)
        {
            ///////////////////////////////////////////////////////////////
            // 슈팅 중
            ///////////////////////////////////////////////////////////////

            if (shooter == null)
            {
                return;
            }

            // Shoot sets shooterState to None before starting CoShoot, so this branch runs only
            // once per shot.
            Shoot();
        }
        else if (shooterState == ShooterState.Park)
        {
            ///////////////////////////////////////////////////////////////
            // 슈팅 후 슈터가 벽에 붙기 전까지
            ///////////////////////////////////////////////////////////////

            Park();
        }
        #endregion
    }

    #region shooter
    /// <summary>
    /// 슈터 이동 완료 후 리스트 체크 처리
    /// </summary>
    public void Park()
    {
        // Runs once after each shot lands: it spends the move, reports the new count, clears
        // per-shot score data, plays the landing bounce and hands control to matchPump.
        shooterState = ShooterState.None;

        remainCount -= 1;
        moveCount += 1;

        if (remainCount < 0)
        {
            remainCount = 0;
        }

        if (onRemainCount != null)
            onRemainCount(remainCount);

        if (onMoveLeft != null)
            onMoveLeft(remainCount);

        // Per-shot pop and drop values must be cleared before matchPump starts resolving this
        // shot.
        InitComboScore();
        BounceBubbles();
     
        // matchPump is reset and made current; CoPump advances it from the next frame on.
        matchPump.ResetPump();
        Pump = matchPump;

        // Tutorial 6 on levels 11 and 18 follows five ordinary shots; after -1, Shoot's increments
        // give 0 to 5, so six more shots are needed before it shows again.
        if (currentLevel.levelNumber == 11)
        {
            if (commonShootCount == 5)
            {
                Scene.SendMessage<PlaySceneHandler>("ShowTutorial", 6);
                commonShootCount = -1;
            }
        }
        else if (currentLevel.levelNumber == 18)
        {
            if (commonShootCount == 5)
            {
                Scene.SendMessage<PlaySceneHandler>("ShowTutorial", 6);
                commonShootCount = -1;
            }
        }
    }

    public GamePump Pump
    {
        get
        {
            return pump;
        }
        set
        {
            pump = value;
        }
    }
    /// <summary>
    /// The setter ignores assignments of the current value and logs each real change.
    /// </summary>
    public GAMESTATE State
    {
        get
        {
            return state;
        }
        set
        {
            if (state == value)
            {
                return;
            }

            Debug.Log(string.Format("STATE CHANGED : {0} => {1}", state, value));
            state = value;
        }
    }
    GAMESTATE state;
    
    public IdlePump idlePump = new IdlePump();
    public MatchPump matchPump = new MatchPump();
    public SpikePump spikePump = new SpikePump();
    public CloudPump cloudPump = new CloudPump();
    public EndPump endPump = new EndPump();
    public ClearPump clearPump = new ClearPump();
    public FailPump failPump = new FailPump();
    GamePump pump = null;
    
    /// <summary>
    /// Drives the game loop: each frame while State is PLAY or BONUS it replaces Pump with
    /// Pump.Next(); in any other state it just waits, and it ends when State becomes OVER.
    /// </summary>
    IEnumerator CoPump()
    {
        // enabledPump keeps a second copy from running; InitInfo and ContinueGame clear it before
        // restarting the coroutine.
        if (enabledPump)
            yield break;

        enabledPump = true;


        while (State != GAMESTATE.OVER)
        {
            yield return null;

            if (State == GAMESTATE.PLAY || State == GAMESTATE.BONUS)
            {
                Pump = Pump.Next();
            }
        }

        enabledPump = false;
    }

    /// <summary>
    /// The level counts as cleared when no color bubbles remain, even if other bubbles are still on
    /// the board.
    /// </summary>
    public bool IsClear()
    {
        if (grid.GetRemainColorBubbleCount() <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only running out of moves counts as failure.
    /// </summary>
    public bool IsFailLevel()
    {
        if (IsOverMove())
        {
            return true;
        }

        return false;
    }

    bool IsOverMove()
    {
        return remainCount <= 0;
    }

    /// <summary>
    /// Hides the aim line and guide markers, raises onPuzzleClearStart and starts CoClearAnimation,
    /// which spends the remaining moves as bonus bursts.
    /// </summary>
    public void ExecuteBonusTime()
    {
        ///////////////////////////////////////////////////////////////
        // 타임 보너스
        ///////////////////////////////////////////////////////////////
        DirectionActive(false);
        GuideAreaActive(false);
        // Raised at the clear's start, so the add-move button hides.
        if (onPuzzleClearStart != null)
            onPuzzleClearStart();

        StartCoroutine(CoClearAnimation());
    }

    /// <summary>
    /// Does nothing while moves remain; otherwise sets State to OVER and raises onPuzzleFail.
    /// </summary>
    public void ExecuteFail()
    {
        DirectionActive(false);
        GuideAreaActive(false);

        if (IsOverMove() == true)
        {
            Debug.Log("Game Over !!!");
            State = GAMESTATE.OVER;

            if (onPuzzleFail != null)
                        onPuzzleFail();
        }
    }

    /// <summary>
    /// Match animations remove each handler from scoreInfo.matchBubbles as they finish, so an empty
    /// list means no match effect is still pending.
    /// </summary>
    public bool IsAllBubbleStable()
    {
        return scoreInfo.matchBubbles.Count == 0;
    }
    #endregion

    #region level
    /// <summary>
    /// Asserts a level was given, then resets all play state for it through InitInfo.
    /// </summary>
    public void LoadLevel(Data.Level _level, bool isAddBeam)
    {
        PriveLio.Diagnostics.Debugger.Assert(_level != null, "PuzzleCtrl _level != null");

        currentLevel = _level;
        InitInfo(isAddBeam);
    }

    /// <summary>
    /// Resets score, counters, gauges and the shooter queue for currentLevel, builds the board,
    /// slides it in and restarts the pump loop with State in PENDING.
    /// </summary>
    void InitInfo(bool isAddBeam)
    {
        scoreInfo = new ScoreInfo();
        // The #,### format gives an empty string for zero, so 0 is written out directly.
        scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);

        reflectCount = 0;
        moveCount = 0;
        tryCount = 0;
        commonShootCount = 0;
        shooterBubbleCreateCount = 0;
        remainCount = currentLevel.boardCondition.moveCount;
        IsStart = true;
        hasBeamBubble = false;
        hasFireBubble = false;
        enabledPump = false;

        State = GAMESTATE.PENDING;
        ballChangeState = BallChangeState.None;

        fireComboProgress.InitGauge();
        beamComboProgress.InitGauge();
        scoreProgress.Init(currentLevel.boardCondition.starScore);
        colorList.Clear();

        // Points the aim straight up; SetShooterDirection takes the angle of the first argument as
        // seen from the second.
        SetShooterDirection(new Vector3(0, 1, 0), new Vector3(0, 0, 0));

        // Example: with sizeX 1 and width 10 the walls sit at -4.5 and 4.5, half a cell inside the
        // board's edges.
        minX = -(Coordinate.sizeX * Coordinate.width / 2.0f) + (Coordinate.sizeX / 2.0f);
        maxX = (Coordinate.sizeX * Coordinate.width / 2.0f) - (Coordinate.sizeX / 2.0f);

        // Old queue bubbles go back to the pool before a fresh queue is built; GenerateBoard must
        // run before GenerateShooter because shooter colors are read from the grid.
        InitShooter();
        GenerateBoard();
        btnCancel.SetActive(false);
        itemForm.SetActive(true);
        GenerateShooter(true, true);

        // A beam added at level start goes through the item shooter with no cancel button, so it
        // cannot be cancelled. Like the continue's beam it is free (not taken from the Wallet).
        if (isAddBeam)
        {
            // hasBeamBubble is set first so that UseItem treats this beam as held and takes
            // nothing from the Wallet.
            hasBeamBubble = true;
            BallBeam(false);
        }

        // The grid is reset to its origin; CoBoardPosition then moves it 15 rows down and tweens
        // it to its target, with shooterState set to None.
        grid.transform.localPosition = Vector3.zero;
        StartCoroutine(CoBoardPosition(IsStart, null));
        
        DirectionActive(false);
        GuideAreaActive(false);
        
        idlePump.ResetPump();
        matchPump.ResetPump();
        clearPump.ResetPump();
        failPump.ResetPump();
        Pump = idlePump;
        // CoPump is started by name so that the named StopCoroutine call can stop a previous copy;
        // enabledPump was cleared above so the new copy is not turned away.
        StopCoroutine("CoPump");
        StartCoroutine("CoPump");
    }

    #region init board
    /// <summary>
    /// 보드 생성
    /// </summary>
    void GenerateBoard()
    {
        // Returns the last level's clear bubbles to the pool, clears the grid and creates each
        // bubble listed in the level with the level's color set.
        InitClearBubbles();
        grid.Init();

        for (var i = 0; i < currentLevel.bubbles.Length; i++)
        {
            var bubble = currentLevel.bubbles[i];
            grid.Create(bubble, currentLevel.boardCondition.color, false);
        }
    }

    void InitClearBubbles()
    {
        for (int i = 0; i < clearBubbles.Count; i++)
        {
            if (clearBubbles[i] != null)
            {
                BMPool.Abandon(clearBubbles[i].gameObject);
            }
        }
        clearBubbles.Clear();
    }

    /// <summary>
    /// Returns all six queue and shot references to the pool and clears them, so no bubble of the
    /// previous level stays in the queue.
    /// </summary>
    void InitShooter()
    {
        if (shooter != null)
        {
            BMPool.Abandon(shooter.gameObject);
            shooter = null;
        }

        if (nextShooter != null)
        {
            BMPool.Abandon(nextShooter.gameObject);
            nextShooter = null;
        }

        if (thirdShooter != null)
        {
            BMPool.Abandon(thirdShooter.gameObject);
            thirdShooter = null;
        }

        if (fourthShooter != null)
        {
            BMPool.Abandon(fourthShooter.gameObject);
            fourthShooter = null;
        }

        if (moveShooter != null)
        {
            BMPool.Abandon(moveShooter.gameObject);
            moveShooter = null;
        }

        if (itemShooter != null)
        {
            BMPool.Abandon(itemShooter.gameObject);
            itemShooter = null;
        }
    }

    /// <summary>
    /// 슈터 생성 관련
    /// </summary>
    void GenerateShooter(bool startGame, bool isChangeBallState)
    {
        // Refills the queue after a shot: a held item bubble is cancelled instead; otherwise
        // colors come from the top rows, or from the level palette when those hold none, and the
        // firing and next slots are refilled before stale colors are replaced.
        if (itemShooter != null)
        {
            ItemCancel();
            return;
        }

        List<int> remainColors = grid.GetRemainColor(calculateColorLineCount);
        if (remainColors.Count <= 0)
        {
            for (int i = 0; i < currentLevel.boardCondition.color.Length; i++)
            {
                remainColors.Add(currentLevel.boardCondition.color[i]);
            }
        }

        // When the last two random colors were equal and another color is available, that color is
        // removed, which keeps a third equal random color from being drawn here. Example:
        // colorList [2, 2] and remainColors [1, 2, 3] leave [1, 3]; remainColors [2] stays [2].
        if (startGame == false && colorList.Count == 2 && remainColors.Count > 1 && colorList[0] == colorList[1])
        {
            // 색상 점유율 계산 2회 이상 중복
            while (true)
            {
                // FindIndex returns the first copy only, so the loop repeats until no copy is left
                // or one color remains.
                int index = remainColors.FindIndex((int item) => item == colorList[0]);
                if (index >= 0 && remainColors.Count > 1)
                {
                    remainColors.RemoveAt(index);
                }
                else
                {
                    break;
                }
            }
        }

        CreateShooter(startGame, remainColors, isChangeBallState);
        CreateNextShooter(startGame, remainColors);
        CheckRemainShooter();
    }

    /// <summary>
    /// 조준 슈터 생성
    /// </summary>
    void CreateShooter(bool startGame, List<int> colors, bool isChangeBallState)
    {
        // Fills the firing slot: at game start a new bubble is made with the next scripted
        // startColor or a random color; later the next bubble moves forward along a curved 0.3 s
        // path. The slot is hidden when no moves remain.
        if (startGame)
        {
            // 게임 시작 시
            // first shooter setting

            Data.Bubble bubbleData = new Data.Bubble();
            if (currentLevel.boardCondition.startColor != null && shooterBubbleCreateCount < currentLevel.boardCondition.startColor.Length)
            {
                bubbleData.c = currentLevel.boardCondition.startColor[shooterBubbleCreateCount++];
            }
            else
            {
                bubbleData.c = colors[UnityEngine.Random.Range(0, colors.Count)];
                colorList.Add(bubbleData.c);
                if (colorList.Count > 2)
                {
                    colorList.RemoveAt(0);
                }
            }

            shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            shooter.transform.position = currentPosition.transform.position;
            shooter.transform.localScale = Vector3.one * Coordinate.sizeX;
            shooter.name = "shooter";
            shooter.SetData(bubbleData, BubbleState.Stay);
        }
        else
        {
            // next bubble move
            if (nextShooter != null)
            {
                shooter = nextShooter;
                // Change blocks Update until the tween ends; the completion callback clears it
                // only when isChangeBallState is true.
                ballChangeState = BallChangeState.Change;

                Sequence seq = new Sequence(new SequenceParms().OnComplete(() =>
                {
                    shooter.transform.position = currentPosition.transform.position;
                    if (isChangeBallState)
                    {
                        ballChangeState = BallChangeState.None;
                    }
                }));

                Vector3[] path = new Vector3[3];

                path[0] = nextPosition.transform.position;
                path[2] = currentPosition.transform.position;
                // The end point keeps the bubble's current z so the tween does not change its
                // depth.
                path[2].z = shooter.transform.position.z;
                // The control point sits midway, offset 0.2 up and right, so the path bows instead
                // of running straight.
                path[1] = (path[0] + path[2]) * 0.5f + new Vector3(0.2f, 0.2f, 0);
                seq.Insert(0, HOTween.To(shooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
                seq.Insert(0, HOTween.To(shooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX));

                seq.Play();
            }
        }

        // Hidden rather than returned to the pool, so AddMove can show it again when moves are
        // added.
        if (remainCount <= 0)
        {
            shooter.gameObject.SetActive(false);
        }
        else
        {
            shooter.gameObject.SetActive(true);
        }

        // Shows the ready effect of an item, Fire or Beam bubble in the firing slot.
        SetReadyEffect(shooter, true);
    }

    /// <summary>
    /// 다음 슈터 생성
    /// </summary>
    void CreateNextShooter(bool startGame, List<int> colors)
    {
        // Fills the next slot from the third slot, else from the fourth, else with a new bubble; a
        // new one is hidden while at most one move remains, since only the firing slot can still
        // be used.
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf == true)
        {
            // third bubble move
            nextShooter = thirdShooter;
            Sequence seq = new Sequence(new SequenceParms().OnComplete(() =>
            {
                nextShooter.transform.position = nextPosition.transform.position;
            }));

            Vector3[] path = new Vector3[3];

            path[0] = thirdPosition.transform.position;
            path[2] = nextPosition.transform.position;
            // Bow offset for the third-to-next path; the fourth-to-next path below routes through
            // the third slot instead.
            path[1] = (path[0] + path[2]) * 0.5f + new Vector3(0.05f, -0.05f, 0);
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX * nextScale));
            seq.Play();

            SetReadyEffect(nextShooter, false);

            if (thirdShooter != null)
            {
                thirdShooter = null;
            }
        }
        else if (fourthShooter != null && fourthShooter.gameObject.activeSelf == true)
        {
            // fourth bubble move
            nextShooter = fourthShooter;
            Sequence seq = new Sequence(new SequenceParms().OnComplete(() =>
            {
                nextShooter.transform.position = nextPosition.transform.position;
            }));

            Vector3[] path = new Vector3[3];

            path[0] = fourthPosition.transform.position;
            path[2] = nextPosition.transform.position;
            path[1] = thirdPosition.transform.position;
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX * nextScale));
            seq.Play();

            SetReadyEffect(nextShooter, false);

            if (fourthShooter != null)
            {
                fourthShooter = null;
            }
        }
        else
        {
            // new bubble create
            Data.Bubble bubbleData = new Data.Bubble();
            // Scripted colors are used before random ones, sharing the counter with CreateShooter.
            if (currentLevel.boardCondition.startColor != null && shooterBubbleCreateCount < currentLevel.boardCondition.startColor.Length)
            {
                bubbleData.c = currentLevel.boardCondition.startColor[shooterBubbleCreateCount++];
            }
            else
            {
                bubbleData.c = colors[UnityEngine.Random.Range(0, colors.Count)];
                colorList.Add(bubbleData.c);
                if (colorList.Count > 2)
                {
                    colorList.RemoveAt(0);
                }
            }
           
            nextShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            nextShooter.transform.position = nextPosition.transform.position;

            // At game start the bubble appears at its resting scale; later it grows from zero.
            if (startGame)
            {
                nextShooter.transform.localScale = Vector3.one * Coordinate.sizeX * nextScale;
            }
            else
            {
                nextShooter.transform.localScale = Vector3.zero;
                HOTween.To(nextShooter.gameObject.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX));
                HOTween.To(nextShooter.gameObject.transform, 0.15f, "localScale", Vector3.one * Coordinate.sizeX * nextScale);
            }

            nextShooter.name = "shooter";
            nextShooter.SetData(bubbleData, BubbleState.Stay);


            // With one move left only the firing slot can be used, so the next bubble stays
            // hidden.
            if (remainCount <= 1)
            {
                nextShooter.gameObject.SetActive(false);
            }
            else
            {
                nextShooter.gameObject.SetActive(true);
            }

            SetReadyEffect(nextShooter, false);
        }
    }

    /// <summary>
    /// Replaces the color of each Normal queue bubble whose color is no longer in the top rows with
    /// a random remaining one; other types keep their data. Does nothing once the grid is empty.
    /// </summary>
    void CheckRemainShooter()
    {
        if (grid.GetRemainCount() <= 0)
        {
            return;
        }

        List<int> remainColors = grid.GetRemainColor(calculateColorLineCount);
        if (remainColors.Count <= 0)
        {
            for (int i = 0; i < currentLevel.boardCondition.color.Length; i++)
            {
                remainColors.Add(currentLevel.boardCondition.color[i]);
            }
        }

        // The firing-slot bubble must exist here; only the other slots are checked for null.
        if (shooter.bubbleInfo.t == (int)BubbleType.Normal && remainColors.FindIndex((int c) => c == shooter.bubbleInfo.c) < 0)
        {
            Data.Bubble bubbleData = new Data.Bubble();
            bubbleData.c = remainColors[UnityEngine.Random.Range(0, remainColors.Count)];
            colorList.Add(bubbleData.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            shooter.SetData(bubbleData, BubbleState.Stay);
        }
        
        if (nextShooter != null && nextShooter.bubbleInfo.t == (int)BubbleType.Normal && remainColors.FindIndex((int c) => c == nextShooter.bubbleInfo.c) < 0)
        {
            Data.Bubble bubbleData = new Data.Bubble();
            bubbleData.c = remainColors[UnityEngine.Random.Range(0, remainColors.Count)];
            colorList.Add(bubbleData.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            nextShooter.SetData(bubbleData, BubbleState.Stay);
        }

        if (thirdShooter != null && thirdShooter.bubbleInfo.t == (int)BubbleType.Normal && remainColors.FindIndex((int c) => c == thirdShooter.bubbleInfo.c) < 0)
        {
            Data.Bubble bubbleData = new Data.Bubble();
            bubbleData.c = remainColors[UnityEngine.Random.Range(0, remainColors.Count)];
            colorList.Add(bubbleData.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            thirdShooter.SetData(bubbleData, BubbleState.Stay);
        }

        if (fourthShooter != null && fourthShooter.bubbleInfo.t == (int)BubbleType.Normal && remainColors.FindIndex((int c) => c == fourthShooter.bubbleInfo.c) < 0)
        {
            Data.Bubble bubbleData = new Data.Bubble();
            bubbleData.c = remainColors[UnityEngine.Random.Range(0, remainColors.Count)];
            colorList.Add(bubbleData.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            fourthShooter.SetData(bubbleData, BubbleState.Stay);
        }
    }

    /// <summary>
    /// 조준슈터 , 다음슈터 삭제
    /// </summary>
    void CreateItemShooter(Data.Bubble initShooter, bool isActiveCancel)
    {
        // Puts an item bubble in the firing slot: unless a queue tween is running, it fades the
        // item in, saves the data of each visible queue bubble and fades them out, then shows the
        // cancel button as asked and hides the item form.
        if(ballChangeState != BallChangeState.None)
        {
            return;
        }
        ballChangeState = BallChangeState.Change;

        if (itemShooter == null)
        {
            itemShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            itemShooter.transform.localScale = Vector3.one * Coordinate.sizeX;
            itemShooter.name = "shooter";
        }
        itemShooter.SetData(initShooter, BubbleState.Stay);
        // Vector3.back draws the item bubble in front of the firing-slot bubble being hidden.
        itemShooter.transform.position = currentPosition.transform.position + Vector3.back;
        StartCoroutine(itemShooter.CoAppearBubble(() => {
            ballChangeState = BallChangeState.None;

        }, 1f));

        if (shooter != null)
        {
            // A hidden queue bubble has its reference dropped, so ItemCancel has nothing to bring
            // back for that slot.
            if (!shooter.gameObject.activeSelf)
            {
                shooter = null;
            }
            else
            {
                shooterBubble = shooter.bubbleInfo;
                StartCoroutine(shooter.CoDisappearBubble(()=> {
                    shooter.gameObject.SetActive(false);
                }));
            }
        }

        if (nextShooter != null)
        {
            if (!nextShooter.gameObject.activeSelf)
            {
                nextShooter = null;
            }
            else
            {
                nextShooterBubble = nextShooter.bubbleInfo;
                StartCoroutine(nextShooter.CoDisappearBubble(() => {
                    nextShooter.gameObject.SetActive(false);
                }));
            }
        }

        if (thirdShooter != null)
        {
            if (!thirdShooter.gameObject.activeSelf)
            {
                thirdShooter = null;
            }
            else
            {
                thirdShooterBubble = thirdShooter.bubbleInfo;
                StartCoroutine(thirdShooter.CoDisappearBubble(() => {
                    thirdShooter.gameObject.SetActive(false);
                }));
            }
        }

        if (fourthShooter != null)
        {
            if (!fourthShooter.gameObject.activeSelf)
            {
                fourthShooter = null;
            }
            else
            {
                fourthShooterBubble = fourthShooter.bubbleInfo;
                StartCoroutine(fourthShooter.CoDisappearBubble(() => {
                    fourthShooter.gameObject.SetActive(false);
                }));
            }
        }

        btnCancel.SetActive(isActiveCancel);
        itemForm.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Grants a beam: when none is held, the beam combo is set to full and a beam bubble is brought
    /// into the firing slot; when one is already held, one beam is added to the Wallet instead.
    /// </summary>
    public void SetBeamShooter()
    {
        if (!hasBeamBubble)
        {
            scoreInfo.boosterPopCombo = boosterComboCount;
            hasBeamBubble = true;
            StartCoroutine(CoCreateComboShooter(true, true));
        }
        else
        {
            PriveLio.Wallet.Gain("beam", 1);
            PriveLio.Wallet.Save();

        }
    }

    /// <summary>
    /// Brings a booster bubble from its gauge into the firing slot after a 0.3 s pause, first
    /// copying queue data one slot back so the booster goes in front. Existing queue bubbles are
    /// reused, so their data changes and their tweens start from the slot they are copied from.
    /// </summary>
    IEnumerator CoCreateComboShooter(bool isBeam, bool isChangeBallState)
    {
        // The aim line is hidden because the bubble it was drawn for is about to move back.
        if (directions[0].activeSelf) {
            DirectionActive(false);
            GuideAreaActive(false);
        }
        ballChangeState = BallChangeState.Change;
        yield return new WaitForSeconds(0.3f);
        Sequence seq = new Sequence(new SequenceParms().OnComplete(() => {
            if (isChangeBallState)
            {
                ballChangeState = BallChangeState.None;
            }
        }));

        float time = 0.3f;
        Vector3 scale = Vector3.one * Coordinate.sizeX;
        Data.Bubble tmpBubbleInfo = new Data.Bubble();
        Vector3[] path;
        TweenParms parms;
        if (shooter != null)
        {
            // With a next bubble, its data goes to the third slot when a fourth exists, otherwise
            // to a newly made fourth bubble.
            if (nextShooter != null)
            {
                tmpBubbleInfo = nextShooter.bubbleInfo;
                if (fourthShooter != null)
                {
                    if (thirdShooter == null)
                    {
                        thirdShooter = BMPool.GetItem<BubbleHandler> ("Bubble", shooterBoard.transform);
                        thirdShooter.transform.localScale = scale * nextScale;
                        thirdShooter.name = "shooter";
                    }

                    thirdShooter.SetData(tmpBubbleInfo, BubbleState.Stay);
                    thirdShooter.transform.position = nextPosition.transform.position;

                    path = new Vector3[3];
                    path[0] = nextPosition.transform.position;
                    path[2] = thirdPosition.transform.position;
                    path[1] = (path[0] + path[2]) * 0.5f + new Vector3(-0.05f, -0.05f, 0);
                    parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved));
                    seq.Insert(0, HOTween.To(thirdShooter.transform, time, parms));
                    seq.Insert(0, HOTween.To(thirdShooter.transform, time, "localScale", scale * thirdScale));
                }
                else
                {
                    fourthShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
                    fourthShooter.transform.localScale = scale * nextScale;
                    fourthShooter.name = "shooter";
                    fourthShooter.SetData(tmpBubbleInfo, BubbleState.Stay);
                    fourthShooter.transform.position = nextPosition.transform.position;

                    path = new Vector3[3];
                    path[0] = nextPosition.transform.position;
                    path[2] = fourthPosition.transform.position;
                    path[1] = thirdPosition.transform.position;
                    parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved));
                    seq.Insert(0, HOTween.To(fourthShooter.transform, time, parms));
                    seq.Insert(0, HOTween.To(fourthShooter.transform, time, "localScale", scale * fourthScale));
                }
            }

            // The firing bubble's data moves to the next slot, which is created if missing.
            tmpBubbleInfo = shooter.bubbleInfo;
            if (nextShooter == null)
            {
                nextShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
                nextShooter.transform.localScale = scale;
                nextShooter.name = "shooter";
            }
            nextShooter.SetData(tmpBubbleInfo, BubbleState.Stay);
            nextShooter.transform.position = currentPosition.transform.position;

            Vector3[] path_n = new Vector3[3];
            path_n[0] = currentPosition.transform.position;
            path_n[2] = nextPosition.transform.position;
            path_n[1] = (path_n[0] + path_n[2]) * 0.5f + new Vector3(0.2f, 0.2f, 0);
            TweenParms parms_n = new TweenParms().Prop("position", new PlugVector3Path(path_n, PathType.Curved));
            seq.Insert(0, HOTween.To(nextShooter.transform, time, parms_n));
            seq.Insert(0, HOTween.To(nextShooter.transform, time, "localScale", scale * nextScale));
        }
        else
        {
            // With no firing bubble, a fresh one is made to carry the booster.
            shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            shooter.transform.localScale = scale;
            shooter.name = "shooter";
        }

        path = new Vector3[3];
        Data.Bubble initShooter = new Data.Bubble();
        if (isBeam)
        {
            initShooter.t = (int)BubbleType.Beam;
            // x and y of -1 mark the beam as off the grid; GetGridPointsGameObject maps that point
            // to the firing bubble.
            initShooter.x = -1;
            initShooter.y = -1;
            shooter.transform.position = beamComboProgress.transform.position;
            path[0] = beamComboProgress.transform.position + new Vector3(0, 0, -5);
            // The beam gauge is emptied as its bubble leaves it.
            beamComboProgress.InitGauge();

            if (State == GAMESTATE.PLAY && onBoosterBeam != null)
                onBoosterBeam();

            Scene.SendMessage<PlaySceneHandler>("ShowTutorial", 4);
        }
        else
        {
            initShooter.t = (int)BubbleType.Fire;
            shooter.transform.position = fireComboProgress.transform.position;
            path[0] = fireComboProgress.transform.position + new Vector3(0, 0, -5);
            // The fire drop count restarts so the gauge fills again from empty.
            scoreInfo.dropCount = 0;
            fireComboProgress.InitGauge();

            if (State == GAMESTATE.PLAY && onBoosterFire != null)
                onBoosterFire();
            Scene.SendMessage<PlaySceneHandler>("ShowTutorial", 2);
    }
        shooter.SetData(initShooter, BubbleState.Stay);

        path[2] = currentPosition.transform.position;
        path[1] = (path[0] + path[2]) * 0.5f;
        path[1].z = shooter.transform.position.z;
        parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved)).Ease(EaseType.Linear).OnComplete(() => { });
        seq.Insert(0, HOTween.To(shooter.transform, time, parms));
        seq.Insert(0, HOTween.To(shooter.transform, time, "localScale", scale));
        seq.Play();

        SetReadyEffect(shooter, true);

        if (nextShooter != null && nextShooter.gameObject.activeSelf)
        {
            SetReadyEffect(nextShooter, false);
        }
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            SetReadyEffect(thirdShooter, false);
        }
        if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            SetReadyEffect(fourthShooter, false);
        }

        if (onItemReset != null)
            onItemReset();
    }
    #endregion board
    #region touch
    /// <summary>
    /// 마우스 입력
    /// </summary>
    void MouseTouch()
    {
        // Aims while the button is held over the play area and fires on release; the item bubble,
        // when present, is aimed in place of the firing bubble.
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        ///////////////////////////////////////////////////////////////
        // 마우스 입력으로 슈터 이동 시 조준
        ///////////////////////////////////////////////////////////////
        // 터치 다운 && 터치가 슈터 위에 있을 때 
        Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] cols = Physics.RaycastAll(ray);
        if (cols.Length > 0 && cols[0].collider.gameObject.CompareTag("_PlayTouchArea"))
        {
            BubbleHandler _shooter = shooter;
            if (itemShooter != null)
            {
                _shooter = itemShooter;
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Release fires only when an aim line is showing, so a tap without aiming does
                // nothing.
                if (directions[0].activeSelf == false)
                {
                    return;
                }
                // For Normal bubbles the destination is traced again at release; other types keep
                // the path traced by the last DirectionMove.
                if (_shooter.bubbleInfo.t == (int)BubbleType.Normal)
                {
                    SetDestPosition(_shooter);    // 도착지점 계산

                }

                DirectionActive(false); // 조준선 off
                GuideAreaActive(false); // 가이드 에리어 off
                // Move makes the next Update call Shoot.
                shooterState = ShooterState.Move;
            }
            else if (Input.GetMouseButton(0))
            {
                // 조준선 오브젝트 초기화 & 그림
                Vector3 pos = viewCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
                Vector3 startPos = _shooter.gameObject.transform.position;

                // 조준선 방향 값 구함
                SetShooterDirection(pos, startPos);
                // 벽에 직접 반사 되는 위치 값 구함 & 조준선 보여줌
                DirectionMove(_shooter);
            }
        }
        else
        {
            // Leaving the play area hides the aim line, so a release there does not fire.
            if (directions[0].activeSelf)
            {
                DirectionActive(false);
                GuideAreaActive(false);
            }
        }
    }

    /// <summary>
    /// Draws the aim line toward a point given relative to the camera position, using the
    /// firing-slot bubble even if an item bubble is held.
    /// </summary>
    public void TutorialGuide(Vector3 pos)
    {
        Vector3 ppos = viewCamera.transform.position + pos;
        Vector3 startPos = shooter.gameObject.transform.position;

        SetShooterDirection(ppos, startPos);
        DirectionMove(shooter);
    }

    /// <summary>
    /// The shine hint stops while the button is pressed and restarts on release.
    /// </summary>
    void SetShine()
    {
        if (Input.GetMouseButtonUp(0))
        {
            changeShine.StartAnimation();
        }
        else if (Input.GetMouseButtonDown(0))
        {
            changeShine.StopAnimation();
        }
    }

    /// <summary>
    /// 슈팅
    /// </summary>
    void Shoot()
    {
        // Fires the held item bubble if UseItem accepts it, otherwise the firing-slot bubble, then
        // starts CoShoot.
        commonShootCount++;
        changeShine.StopAnimation();

        bool isUseItem = UseItem();
        if (isUseItem == true)
        {
            btnCancel.SetActive(false);
            moveShooter = itemShooter;
            onUseItem(((BubbleType)moveShooter.bubbleInfo.t).ToString(), false);

            if (currentLevel.levelNumber == 11)
            {
                // Firing the scripted item on level 11 (Rainbow) or level 18 (Lightning) restarts
                // the tutorial shot count.
                if (IsRainbowBubble(moveShooter.bubbleInfo.t))
                {
                    commonShootCount = 0;
                }
            }
            else if (currentLevel.levelNumber == 18)
            {
                if (IsLightningBubble(moveShooter.bubbleInfo.t))
                {
                    commonShootCount = 0;
                }
            }
        }
        else
        {
            moveShooter = shooter;

            if (IsChargingBubble(moveShooter.bubbleInfo.t) == true)
            {
                if (onUseItem != null)
                    onUseItem(((BubbleType)moveShooter.bubbleInfo.t).ToString(), true);
            }
        }

        // One path point per sixtieth of a second: 45 points give a 0.75 s flight.
        float realTime = movePaths.Count / 60.0f;
        shooterState = ShooterState.None;
        StartCoroutine(CoShoot(realTime));
    }

    /// <summary>
    /// 슈팅
    /// </summary>
    IEnumerator CoShoot(float time)
    {
        // Beam shots play a rotated animation and are not placed in the grid; other shots follow
        // movePaths, are placed at parkingStateInfo.destPoint and then set Park.
        if (moveShooter.bubbleInfo.t == (int)BubbleType.Beam)
        {
            if (onFireReset != null)
            {
                onFireReset(false);
            }
            BMSoundHelper.Play("bubble_beam");
            var beamComposite = moveShooter.GetAnimator();
            Vector3 beamAnimPos = moveShooter.transform.position;
            // Moved 5 units toward the camera so the beam draws over the board.
            beamAnimPos.z = beamAnimPos.z - 5;
            beamComposite.transform.parent = transform;
            beamComposite.transform.position = beamAnimPos;
            beamComposite.Play("play");

            // CoWaitAnimation returns the animator's object to the pool once its clip has played
            // through.
            StartCoroutine(CoWaitAnimation(beamComposite));
            shooterState = ShooterState.Park;
            // atan2 gives 90 for straight up, so a straight-up shot gets rotation 0 and a
            // 45-degree shot gets -45.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(shooterDirection.y, shooterDirection.x) - 90f;
            beamComposite.transform.localRotation = Quaternion.Euler(0f, 0f, angle);

            // The booster is spent; -1 restarts the combo so the next popping shot shows the gauge
            // at its first step.
            if (hasBeamBubble)
            {
                hasBeamBubble = false;
                scoreInfo.boosterPopCombo = -1;
            }
        }
        else
        {
            if (IsFireBubble(moveShooter.bubbleInfo.t))
            {
                hasFireBubble = false;
            }

            PlayShootSound(moveShooter.bubbleInfo.t);

            // Each point is due at interval times its index; the inner loop waits frames until
            // that time has passed, so at 30 frames per second two points pass per frame and the
            // flight keeps its set length.
            float intervalTime = time / movePaths.Count;     //슈팅 한 frame당 시간
            float addedTime = 0.0f;     //영점을 기준으로 nintervalTime이 얼마나 지났는지

            moveShooter.StartTail();
            for (int i = 0; i < movePaths.Count; i++)
            {
                moveShooter.transform.position = movePaths[i];

                if (bounceSound.Contains(i) == true)
                {
                    BMSoundHelper.Play("bubble_bounce");
                }

                while (addedTime < intervalTime * i)
                {
                    yield return null;
                    addedTime += UnityEngine.Time.deltaTime;
                }
            }

            BMSoundHelper.Play("bubble_join");
            moveShooter.StopTail();
            // The bubble joins the grid at the landing cell only when the flight ends.
            grid.Set(parkingStateInfo.destPoint, moveShooter);

            shooterState = ShooterState.Park;
        }
    }

    /// <summary>
    /// Plays the same sound for every bubble type.
    /// </summary>
    void PlayShootSound(int type)
    {
        BMSoundHelper.Play("bubble_shoot");
    }
    #endregion

    /// <summary>
    /// Clears the per-shot pop and drop sums, combo positions and pending match list before the
    /// next shot is resolved.
    /// </summary>
    void InitComboScore()
    {
        scoreInfo.popScore = 0;
        scoreInfo.dropScore = 0;
        scoreInfo.popComboPositions.Clear();
        scoreInfo.dropComboPositions.Clear();
        scoreInfo.matchBubbles.Clear();
        prevMatchBubbleCount = 0;
        testTime = 0;
    }

    /// <summary>
    /// Advances or resets the beam gauge from this shot's result, then refills the shooter queue
    /// through GenerateShooter.
    /// </summary>
    void CheckBooster(List<BubbleHandler> dropBubbles)
    {
        
            // beam Booster
            if (scoreInfo.popScore > 0)
            {
                // A popping Normal shot adds one step up to boosterComboCount; a shot that pops
                // nothing resets the combo to -1 and empties the gauge unless a beam is already
                // held.
                if (isUnlockBeam && hasBeamBubble == false && moveShooter.bubbleInfo.t == (int)BubbleType.Normal && scoreInfo.boosterPopCombo < boosterComboCount)
                {
                    scoreInfo.boosterPopCombo++;
                }
            }
            else
            {
                if (hasBeamBubble == false)
                {
                    scoreInfo.boosterPopCombo = -1;
                    beamComboProgress.InitGauge();
                }
            }

            if (isUnlockBeam && hasBeamBubble == false && moveShooter.bubbleInfo.t == (int)BubbleType.Normal)
            {
                if (scoreInfo.boosterPopCombo + 1 == 1)
                {
                    Scene.SendMessage<PlaySceneHandler>("ShowTutorial", 3);
                }
                // The gauge shows combo + 1. Example: from -1 the first popping Normal shot makes
                // it 0 and shows 1 of 7; the seventh makes it 6, shows 7 of 7 and readies the
                // beam.
                beamComboProgress.SetGauge(boosterComboCount, scoreInfo.boosterPopCombo + 1);
                if (scoreInfo.boosterPopCombo + 1 >= boosterComboCount)
                {
                    hasBeamBubble = true;
                    if (State == GAMESTATE.PLAY && onBoosterBeam != null)
                        onBoosterBeam();

                    // The arrow hint follows the saved first-beam flag.
                    bool isFirstBeamBooster = DataContainer<Root>.Data.userdata.record.isFirstBeamBooster;
                    beamComboProgress.SetArrow(isFirstBeamBooster);
                }
            }

          
        // The queue is refilled after the gauge update, so a beam readied here is already held
        // when the next shot is chosen.
        GenerateShooter(false, true);
    }
    int prevMatchBubbleCount;
    /// <summary>
    /// 콤보
    /// </summary>
    public void SetPopCombo()
    {      
        
        // Counts consecutive popping shots up to boosterComboCount and resets to -1 on a miss; the
        // popup runs from the second popping shot in a row, when popCombo is 1 or more.
        if (scoreInfo.popScore > 0)
        {
            if (scoreInfo.popCombo < boosterComboCount)
            {
                scoreInfo.popCombo++;
            }
                
             
        }
        else
        {
            scoreInfo.popCombo = -1;
        }

        if (scoreInfo.popScore > 0)
        {
            if (scoreInfo.popCombo > 0)
            {
                StartCoroutine(CoPopComboAnimation(0));
            }
        }
    }

    /// <summary>
    /// Counts consecutive shots that both popped and dropped, up to 2, and resets to -1 when a shot
    /// popped nothing; a shot that popped without dropping leaves it unchanged. The popup runs
    /// whenever drops scored and the count is 0 or more.
    /// </summary>
    public void SetDropCombo()
    {
        if (scoreInfo.popScore > 0 && scoreInfo.dropScore > 0)
        {
            if (scoreInfo.dropCombo < 2)
                scoreInfo.dropCombo++;
        }
        else if (scoreInfo.popScore <= 0)
        {
            scoreInfo.dropCombo = -1;
        }

        if (scoreInfo.dropScore > 0)
        {
            if (scoreInfo.dropCombo >= 0)
            {
                StartCoroutine(CoDropComboAnimation(0));
            }
        }
    }

    /// <summary>
    /// 같은 색으로 붙은 버블들 타입 처리
    /// </summary>
    public void Match()
    {
        // Resolves the landed shot: gathers its color group or special area, adds touching special
        // bubbles, applies spike and stone reactions when nothing matched, starts CoMatch, shows
        // any change in moves, marks unlinked bubbles for dropping, changes morph and ghost
        // bubbles and refills the queue.
        if (moveShooter == null)
        {
            Debug.LogError("moveShooter == null@@@@@@@@@@@@@@@@@@");
            return;
        }

        int remainBefore = remainCount;

        List<BubbleHandler> matchBubble = new List<BubbleHandler>();
        List<List<BubbleHandler>> matchBubbles = new List<List<BubbleHandler>>();   //색상이 같은 버블들
        // Step 0 exists from the start so touching special bubbles can be added even when nothing
        // matched.
        matchBubbles.Add(new List<BubbleHandler>());
        bool isMatchable = IsMatchable(moveShooter);
        // A color match needs three connected bubbles counting the shot; special shot types act
        // without one.
        if (isMatchable == true || IsMatchableWithoutColor(moveShooter.bubbleInfo.t) == true)
        {
            matchBubbles = GetMatchArea(moveShooter, moveShooter.bubbleInfo.c, 0, true);
        }
        

        List<BubbleHandler> neighbors = grid.GetNeighborBubbles(moveShooter);
        for (int i = 0; i < neighbors.Count; i++)
        {
            // A touching bubble of a type in IsMatchableWithoutColor is set off by any shot,
            // colored or not.
            if (IsMatchableWithoutColor(neighbors[i].bubbleInfo.t) == true)
            {
                matchBubbles[0].Add(neighbors[i]);

                if (!scoreInfo.matchBubbles.Contains(neighbors[i]))
                {
                    scoreInfo.matchBubbles.Add(neighbors[i]);
                }
            }

            // 나머지 노말 버블은 같은 색이 없어도 특수 조건에 의해 파괴 대상이 되는 버블들 검사 
            if (isMatchable == false)
            {
                // With no color match, a touching spike swallows the shot and a touching stone
                // pops it; setting the shot's state to Spike lets only the first such neighbor
                // act.
                if (IsSpikeBubble(neighbors[i].bubbleInfo.t))
                {
                    if (moveShooter != null)
                    {
                        if (moveShooter.state == BubbleState.None)
                        {
                            moveShooter.state = BubbleState.Spike;
                            StartCoroutine(CoSpikeBubble(neighbors[i]));
                        }
                    }
                }
                else if (IsWoodBubble(neighbors[i].bubbleInfo.t))
                {
                    if (moveShooter != null)
                    {
                        if (moveShooter.state == BubbleState.None)
                        {
                            moveShooter.state = BubbleState.Spike;
                            StartCoroutine(CoWoodBubble());
                        }
                    }
                }
            }
        }

        int matchLength = 0;
        for (int i = 0, iLen = matchBubbles.Count; i < iLen; i++)
        {
            matchLength += matchBubbles[i].Count;
        }

        if (matchLength > 0)
        {
            StartCoroutine(CoMatch(moveShooter, matchBubbles, 0, 0, matchBubble, isMatchable));
        }

        // StartCoroutine ran CoMatch, and the coroutines it started, up to their single yield, so
        // spike changes to remainCount are already applied here.
        if (remainBefore != remainCount)
        {
            StartCoroutine(CoAnimateRemainCount(remainCount - remainBefore));
        }

        SetRemainGhost();
        // Unlinked bubbles are marked Drop and handed to matchPump; if none exist,
        // GetUnlinkBubbles lets the player aim again at once.
        matchPump.SetUnlinkBubbles(GetUnlinkBubbles());

        // change bubbles
        ChangeMorphBubble((_returnPopTime) => {
            return;
        });
        ChangeGhostBubble((_returnPopTime) => {
            return;
        });
        // The queue refill comes last, after all board changes of this shot have been started.
        CheckBooster(matchPump.GetUnlinkBubbles());
    }

    /// <summary>
    /// Clamps remainCount at 0, then after 0.3 s shows a floating widget with the signed change,
    /// reports the count and rechecks queue colors. Example: two MinusSpike bubbles give -4.
    /// </summary>
    IEnumerator CoAnimateRemainCount(int changeCount)
    {
        if (remainCount < 0)
        {
            remainCount = 0;
        }

        yield return new WaitForSeconds(0.3f);

        RemainPlusMinusHandler remainPlusMinusWidget = BMPool.GetItem<RemainPlusMinusHandler>("RemainPlusMinus", currentPosition.transform);
        remainPlusMinusWidget.transform.localPosition = Vector3.zero + (Vector3.back * 50) + (Vector3.up * 1);
        remainPlusMinusWidget.SetData(changeCount);

        if (onRemainCount != null)
            onRemainCount(remainCount);

        if (onMoveLeft != null)
            onMoveLeft(remainCount);

        CheckRemainShooter();
    }

    /// <summary>
    /// 매치가 여러 step이 넘어갈 때 recursive하게 타입별 처리
    /// </summary>
    IEnumerator CoMatch(BubbleHandler hitBubble, List<List<BubbleHandler>> nextMatchBubbles, int soundIndex, float offsetTime, List<BubbleHandler> matchBubbles, bool isColorMatch)
    {
        // Processes one wave of a match. matchBubbles is shared by every recursive call, so a
        // bubble reached twice is handled once. Special bubbles destroy themselves and start a new
        // wave over their own area, delayed by their effectTime; other bubbles are handled by type
        // and, unless kept, destroyed with a match animation that adds score and returns them to
        // the pool.
        bool isDestroy = true;
        // soundIndex grows by one per wave, so each chained wave passes a higher index to
        // CoAnimationMatch.
        soundIndex++;
        for (int i = 0, iLen = nextMatchBubbles.Count; i < iLen; i++)
        {
            for (int j = 0, jLen = nextMatchBubbles[i].Count; j < jLen; j++)
            {
                if (matchBubbles.Contains(nextMatchBubbles[i][j])) // 이미 매치된 버블은 NEXT!!!!
                {
                    continue;
                }
                matchBubbles.Add(nextMatchBubbles[i][j]);
               
                int x = nextMatchBubbles[i][j].bubbleInfo.x;
                int y = nextMatchBubbles[i][j].bubbleInfo.y;

                if (IsSpecialBubble(nextMatchBubbles[i][j].bubbleInfo.t)) // 타입이 특수블록이면 자기 자신만 터짐, 다른 것을 터지게 한다.     
                { 
                    // A Beam is not placed in the grid by CoShoot, so there is no cell to clear
                    // for it.
                    if (nextMatchBubbles[i][j].bubbleInfo.t != (int)BubbleType.Beam)
                    {
                        grid.Destroy(new Point(x, y));
                    }

                    StartCoroutine(
                        nextMatchBubbles[i][j].CoAnimationSpecialMatch(nextMatchBubbles[i][j].effectTime, new Point(x, y), true,
                        (BubbleHandler handler, int _score) => {
                            if (scoreInfo.matchBubbles.Contains(handler))
                            {
                                scoreInfo.matchBubbles.Remove(handler);
                            }

                            scoreInfo.score += _score;
                            scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                            scoreProgress.SetProgress(scoreInfo);

                            if (handler != null)
                            {
                                BMPool.Abandon(handler.gameObject);
                            }
                        }
                        )
                    );

                    List<List<BubbleHandler>> nextNextMatchBubbles = new List<List<BubbleHandler>>();
                    // Color -1 is passed because special bubbles take their area from their type
                    // in GetMatchArea, not from a color.
                    nextNextMatchBubbles = GetMatchArea(nextMatchBubbles[i][j], -1, nextMatchBubbles[i][j].effectTime, true);
                    StartCoroutine(CoMatch(nextMatchBubbles[i][j], nextNextMatchBubbles, soundIndex, nextMatchBubbles[i][j].effectTime, matchBubbles, isColorMatch));

                }
                else///////////////////////////////////////////////////////////// 일반 버블이면
                {
                    // 특수 버블에 의해 움직임.
                    if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.MinusSpike)
                    {
                        // MinusSpike costs two moves and PlusSpike grants two; Match shows the
                        // change afterwards.
                        remainCount -= 2;
                    }
                    else if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.PlusSpike)
                    {
                        remainCount += 2;
                    }

                    // Types outside IsDestroyType are taken off both lists and left in place, so
                    // IsAllBubbleStable does not wait on them.
                    if (IsDestroyType(nextMatchBubbles[i][j].bubbleInfo.t) == false)
                    {
                        // 만약 매치순서가 특수블럭 <- 일반블럭 <- 특수블럭 이었다고 치면
                        // match list 에는 일반블럭이 매치바로 다음에 추가되고 특수블럭이 이어서 추가됨
                        // 이때 일블럭 -> 특블럭순서로 매치가 진행된다면 매치리스트에서 미리 일블럭을 제거 해줘야함.
                        if (scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
                        {
                            scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
                        }
                        matchBubbles.Remove(nextMatchBubbles[i][j]);
                    }
                    else
                    {
                        // Set for each bubble; the Stone, Cloud, Ice and Chain branches clear it
                        // when they keep the bubble or animate it themselves.
                        isDestroy = true;
                        if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Rainbow) // 타입이 레인보우이면
                        {
                            BMSoundHelper.Play("27_item rainbow paint");
                        }
                        else if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Paint) // 타입이 페인트이면
                        {
                            // Paint recolors each idle Normal neighbor with a color from the top
                            // 10 rows, then is destroyed like a normal bubble.
                            List<Point> neighborPoint = Coordinate.GetNeighborPoints(new Point(x, y));
                            List<int> remainColors = grid.GetRemainColor(10);
                            for (int index = 0; index < neighborPoint.Count; index++)
                            {
                                BubbleHandler neighborPaintChangeBubble = grid.Get(neighborPoint[index]);
                                if (neighborPaintChangeBubble == null)
                                {
                                    continue;
                                }
                                if(neighborPaintChangeBubble.bubbleInfo.t != (int)BubbleType.Normal)
                                {
                                    continue;
                                }
                                if(neighborPaintChangeBubble.state != BubbleState.None)
                                {
                                    continue; 
                                }
                                StartCoroutine(neighborPaintChangeBubble.CoChangePaintBubble(nextMatchBubbles[i][j].effectTime, remainColors));
                            }
                        }
                        else if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Stone) // 타입이 스톤이면
                        {
                            // Stone uses its color value as remaining hits: while above 0 it loses
                            // one, scores and stays; at 0 it breaks. Example: a value of 2 takes
                            // three hits.
                            isDestroy = false;
                            if (nextMatchBubbles[i][j].bubbleInfo.c > 0)
                            {
                                Data.Bubble bubbleData = nextMatchBubbles[i][j].bubbleInfo;
                                bubbleData.c--;

                                if (scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
                                {
                                    scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
                                }

                                scoreInfo.score += nextMatchBubbles[i][j].GetPopScore();
                                scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                BubbleScoreHandler bubbleScore = BMPool.GetItem<BubbleScoreHandler> ("BubbleScore", transform);
                                bubbleScore.transform.position = nextMatchBubbles[i][j].transform.position + (Vector3.back * 55);
                                bubbleScore.SetData(string.Format("{0}", nextMatchBubbles[i][j].GetPopScore()));

                                nextMatchBubbles[i][j].SetData(bubbleData, BubbleState.Wood);
                            }
                            else
                            {
                                StartCoroutine(nextMatchBubbles[i][j].CoAnimationWood(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, true, (BubbleHandler handler, int _score) => {
                                    if (scoreInfo.matchBubbles.Contains(handler))
                                    {
                                        scoreInfo.matchBubbles.Remove(handler);
                                    }
                                    scoreInfo.score += _score;
                                    scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                                    scoreProgress.SetProgress(scoreInfo);

                                    PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoStoneBubble handler == null");
                                    if(handler != null)
                                    {
                                        BMPool.Abandon(handler.gameObject);
                                    }
                                }));
                                grid.Destroy(new Point(x, y));
                            }
                        }
                        else if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Cloud) // 타입이 클라우드이면
                        {
                            // Clouds leave the cloud list and the grid here and play their own
                            // animation, so the shared match animation below is skipped.
                            isDestroy = false;
                            grid.RemoveCloud(nextMatchBubbles[i][j]);
                            grid.Destroy(new Point(x, y));
                            StartCoroutine(nextMatchBubbles[i][j].CoAnimationCloud(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, true, (BubbleHandler handler, int _score) => {
                                if (scoreInfo.matchBubbles.Contains(handler))
                                {
                                    scoreInfo.matchBubbles.Remove(handler);
                                }

                                scoreInfo.score += _score;
                                scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                PriveLio.Diagnostics.Debugger.Assert(handler != null, "CloudBubble handler == null");
                                if(handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                        }
                        else if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Ice) // 타입이 얼음이면
                        {
                            // Ice hit by a color match (Match or None state) becomes a Normal
                            // bubble in the Ice state and stays; ice hit by an area effect keeps
                            // isDestroy true and is destroyed below.
                            if (scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
                            {
                                scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
                            }

                            if (nextMatchBubbles[i][j].state == BubbleState.Match || nextMatchBubbles[i][j].state == BubbleState.None)
                            {
                                isDestroy = false;
                                if (matchBubbles.Contains(nextMatchBubbles[i][j]))
                                {
                                    matchBubbles.Remove(nextMatchBubbles[i][j]);
                                }
                                SetIceBubble(nextMatchBubbles[i][j]);
                            }
                        }
                        else if (nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Chain) // 타입이 체인이면
                        {
                            // A chain breaks into a Normal bubble that stays on the board; when
                            // its animation ends it is set back to Stay if it is still in the
                            // grid.
                            isDestroy = false;
                            nextMatchBubbles[i][j].state = BubbleState.Stay;
                            Data.Bubble bubbleData = nextMatchBubbles[i][j].bubbleInfo;
                            bubbleData.t = (int)BubbleType.Normal;
                            nextMatchBubbles[i][j].bubbleInfo = bubbleData;
                            StartCoroutine(nextMatchBubbles[i][j].CoAnimationChain(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, true, (BubbleHandler handler, int _score) => {
                                if (scoreInfo.matchBubbles.Contains(handler))
                                {
                                    scoreInfo.matchBubbles.Remove(handler);
                                }

                                scoreInfo.score += _score;
                                scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                PriveLio.Diagnostics.Debugger.Assert(handler != null, "ChainBubble handler == null");
                                if (grid.Get(handler.bubbleInfo.x, handler.bubbleInfo.y) != null)
                                    handler.SetData(handler.bubbleInfo, BubbleState.Stay);
                            }));
                        }

                        // Kept bubbles, and those that play their own animation, skip the shared
                        // match animation.
                        if (isDestroy == true)
                            grid.Destroy(new Point(x, y));
                        else
                            continue;

                        // The match animation receives the type and color of the bubble that
                        // started this wave.
                        StartCoroutine(nextMatchBubbles[i][j].CoAnimationMatch((BubbleType)hitBubble.bubbleInfo.t, nextMatchBubbles[i][j].effectTime, soundIndex, true, hitBubble.bubbleInfo.c, (BubbleHandler handler, int _score) =>
                        {
                            // Match에 있는 handler를 참조하여 score 설정
                            if (scoreInfo.matchBubbles.Contains(handler))
                            {
                                scoreInfo.matchBubbles.Remove(handler);
                            }
                            
                            scoreInfo.score += _score;
                            scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                            scoreProgress.SetProgress(scoreInfo);

                            PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoMatch handler == null");
                            if (handler != null)
                            {
                                BMPool.Abandon(handler.gameObject);
                            }
                        }));
                    }
                }
            }
        }
        // All work is done before this yield.
        yield return null;
    }

    /// <summary>
    /// Flies a copy of a dropped bubble to the fire gauge over 0.3 s, then updates the gauge; once
    /// dropCount reaches boosterDropCount the fire booster is ready, and the arrow hint follows the
    /// saved first-fire flag.
    /// </summary>
    IEnumerator CoChargeBooster(BubbleHandler handler)
    {
        BubbleHandler createBubble = BMPool.GetItem<BubbleHandler>("Bubble", transform);// 구슬을 나타낼 프리팹 호출
        createBubble.SetData(handler.bubbleInfo, BubbleState.Stay);
        createBubble.transform.position = handler.transform.position + new Vector3(0, 0, -20);
        createBubble.StartShooterComboTail();
        Vector3 position = fireComboProgress.transform.position + new Vector3(0, 0, -20);
        HOTween.To(createBubble.transform, 0.3f, "position", position);
        HOTween.To(createBubble.transform, 0.3f, "localScale", new Vector3(0.5f, 0.5f, 0.5f));
        yield return new WaitForSeconds(0.3f);

        fireComboProgress.SetGauge(boosterDropCount, scoreInfo.dropCount);
        if (hasFireBubble == false && scoreInfo.dropCount >= boosterDropCount)
        {
            hasFireBubble = true;

            if (State == GAMESTATE.PLAY && onBoosterFire != null)
                onBoosterFire();

            bool isFirstFireBooster = DataContainer<Root>.Data.userdata.record.isFirstFireBooster;
            fireComboProgress.SetArrow(isFirstFireBooster);

            if (onItemReset != null)
                onItemReset.Invoke();
        }
           
        createBubble.StopTail();
        if (createBubble != null)
        {
            BMPool.Abandon(createBubble.gameObject);
        }
    }

    /// <summary>
    /// 두 버블이 같은 색인지
    /// </summary>
    public bool IsMatchTarget(BubbleHandler targetBubble, int matchColor)
    {
        // Normal bubbles with a color value above 9 carry two colors as its tens and units digits
        // and match either. Example: 35 matches 3 and 5, while 7 matches only 7. Other types match
        // their exact value.
        Data.Bubble bubbleData = targetBubble.bubbleInfo;
        bool isMatchTarget = false;
        if (bubbleData.t == (int)BubbleType.Normal)
        {
            if (bubbleData.c > 9)
            {
                if (bubbleData.c / 10 == matchColor || bubbleData.c % 10 == matchColor)
                {
                    isMatchTarget = true;
                }
            }
            else
            {
                if (bubbleData.c == matchColor)
                {
                    isMatchTarget = true;
                }
            }
        }
        else
        {
            if (bubbleData.c == matchColor)
            {
                isMatchTarget = true;
            }
        }
        return isMatchTarget;
    }

    /// <summary>
    /// Flood-fills from the bubble through color, destroyable neighbors matching the bubble's own
    /// color and returns true as soon as the group holds three, the start included.
    /// </summary>
    public bool IsMatchable(BubbleHandler bubble)
    {
        List<BubbleHandler> match = new List<BubbleHandler>();
        match.Add(bubble);

        for (int i = 0; i < match.Count; i++)
        {
            // get neighbors
            List<Point> neighborPoints = Coordinate.GetNeighborPoints(new Point(match[i].bubbleInfo.x, match[i].bubbleInfo.y));

            for (int j = 0; j < neighborPoints.Count; j++)
            {
                BubbleHandler g = grid.Get(neighborPoints[j]);

                if (g != null &&
                    match.Contains(g) == false &&
                    IsColorType(g.bubbleInfo.t) && IsDestroyType(g.bubbleInfo.t) &&
                    IsMatchTarget(g, bubble.bubbleInfo.c))
                {
                    match.Add(g);
                    if(match.Count >= 3)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 같은 color bubble을 단계별로 가져온다.
    /// </summary>
    public List<List<BubbleHandler>> GetStepMatchBubble(BubbleHandler bubble, int matchColor, bool isContainIceBubble)
    {
        // Breadth-first search for the color group, returned as waves: list 0 holds the start
        // bubble and its direct matches, list k the matches k+1 cells away, timed 0.1 s per wave.
        // Ice neighbors join their wave and take the start bubble's color but do not spread the
        // search. A start bubble that is not a color type is returned alone.
        List<BubbleHandler> matched = new List<BubbleHandler>();
        List<BubbleHandler> curMatchBubbles = new List<BubbleHandler>();
        List<BubbleHandler> nextMatchBubbles = new List<BubbleHandler>();
        List<List<BubbleHandler>> stepMatchBubbles = new List<List<BubbleHandler>>();
        int step = 0;

        curMatchBubbles.Add(bubble);
        matched.Add(bubble);
        stepMatchBubbles.Add(new List<BubbleHandler>());
        stepMatchBubbles[step].Add(bubble);
        bubble.effectTime = 0;
        if (IsColorType(bubble.bubbleInfo.t) == false)
        {
            return stepMatchBubbles;
        }

        while (curMatchBubbles.Count > 0)
        {
            nextMatchBubbles.Clear();
            for (int i = 0; i < curMatchBubbles.Count; i++)
            {
                List<BubbleHandler> neighbors = grid.GetNeighborBubbles(curMatchBubbles[i]);

                for (int j = 0; j < neighbors.Count; j++)
                {
                    // for color type
                    if (matched.Contains(neighbors[j]) == false && IsColorType(neighbors[j].bubbleInfo.t) && IsMatchTarget(neighbors[j], matchColor))
                    {
                        // 다음 찾을
                        if (stepMatchBubbles.Count <= step)
                        {
                            stepMatchBubbles.Add(new List<BubbleHandler>());
                        }
                        nextMatchBubbles.Add(neighbors[j]);
                        matched.Add(neighbors[j]);
                        stepMatchBubbles[step].Add(neighbors[j]);
                        neighbors[j].effectTime = step * 0.1f;
                    }
                    // for chained ice type
                    else if (isContainIceBubble && matched.Contains(neighbors[j]) == false && neighbors[j].bubbleInfo.t == (int)BubbleType.Ice)
                    {
                        // 다음 찾을
                        if (stepMatchBubbles.Count <= step)
                        {
                            stepMatchBubbles.Add(new List<BubbleHandler>());
                        }
                        neighbors[j].bubbleInfo.c = bubble.bubbleInfo.c;
                        matched.Add(neighbors[j]);
                        stepMatchBubbles[step].Add(neighbors[j]);
                        neighbors[j].effectTime = step * 0.1f;
                    }
                }
            }
            curMatchBubbles.Clear();
            for (int i = 0; i < nextMatchBubbles.Count; i++)
            {
                curMatchBubbles.Add(nextMatchBubbles[i]);
            }
            step++;
        }
        return stepMatchBubbles;
    }

    /// <summary>
    /// 같은 color bubble을 가져온다.
    /// </summary>
    public List<BubbleHandler> GetMatchBubble(BubbleHandler bubble, int matchColor)
    {
        // Flat flood fill of the connected color bubbles matching matchColor; the start bubble is
        // included whatever its own color.
        List<BubbleHandler> match = new List<BubbleHandler>();
        match.Add(bubble);

        for (int i = 0; i < match.Count; i++)
        {
            // get neighbors
            List<Point> neighborPoints = Coordinate.GetNeighborPoints(new Point(match[i].bubbleInfo.x, match[i].bubbleInfo.y));

            for (int j = 0; j < neighborPoints.Count; j++)
            {
                BubbleHandler g = grid.Get(neighborPoints[j]);

                if (g != null &&
                    match.Contains(g) == false &&
                    IsColorType(g.bubbleInfo.t) &&
                    IsMatchTarget(g, matchColor))
                {
                    match.Add(g);
                }
            }
        }
        return match;
    }

    /// <summary>
    /// bubble 색상이 random일 경우 
    /// </summary>
    List<List<BubbleHandler>> GetMatchArea(BubbleHandler bubble, int matchColor, float offsetTime, bool isContainIceBubble)
    {
        // Collects what a bubble sets off, by type: Fire takes destroyable bubbles within two
        // cells and its own cell, Beam those along the aim line, Lightning its whole row, Rainbow
        // the color groups of its color neighbors plus adjacent ice, and other types the color
        // group from GetStepMatchBubble. Each result is then registered once in scoreInfo with its
        // pop score and position.
        List<BubbleHandler> matched = new List<BubbleHandler>();
        List<List<BubbleHandler>> matchBubbles = new List<List<BubbleHandler>>();
        if (bubble.bubbleInfo.t == (int)BubbleType.Fire) // 슈터의 type이 불이면 
        {
            matchBubbles.Add(new List<BubbleHandler>());
            bubble.state = BubbleState.Fire;
            bubble.effectTime = offsetTime;
            matched.Add(bubble);
            matchBubbles[0].Add(bubble);
            List<Point> matchArea = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 2);
            matchArea.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
            for (int i = 0; i < matchArea.Count; i++)
            {
                BubbleHandler matchBubble = grid.Get(matchArea[i]);
                if (matchBubble != null && IsDestroyType(matchBubble.bubbleInfo.t))
                {
                    matched.Add(matchBubble);
                    matchBubbles[0].Add(matchBubble);
                    matchBubble.state = BubbleState.FireMatch;
                    matchBubble.effectTime = offsetTime;
                }
            }
        }
        else if (bubble.bubbleInfo.t == (int)BubbleType.Beam)
        {
            matchBubbles.Add(new List<BubbleHandler>());
            bubble.state = BubbleState.Beam;
            bubble.effectTime = offsetTime;
            matched.Add(bubble);
            matchBubbles[0].Add(bubble);
            List<Point> matchArea = GetBeamArea();
            for (int i = 0, iLen = matchArea.Count; i < iLen; i++)
            {
                BubbleHandler matchBubble = grid.Get(matchArea[i]);
                if (matchBubble != null && IsDestroyType(matchBubble.bubbleInfo.t))
                {
                    matched.Add(matchBubble);
                    matchBubbles[0].Add(matchBubble);
                    matchBubble.state = BubbleState.BeamMatch;
                    matchBubble.effectTime = offsetTime;
                }
            }
        }
        else if (bubble.bubbleInfo.t == (int)BubbleType.Lightning) // 슈터의 type이 번개이면 
        {
            matchBubbles.Add(new List<BubbleHandler>());
            bubble.state = BubbleState.Lightning;
            bubble.effectTime = offsetTime;
            matched.Add(bubble);
            matchBubbles[0].Add(bubble);
            List<Point> matchArea = new List<Point>();
            for (int i = 0; i < Coordinate.width; i++)
            {
                matchArea.Add(new Point(i, bubble.bubbleInfo.y));    // 슈터가 한 점일 경우 연쇄 추가 되면 안됨.
            }

            for (int i = 0, iLen = matchArea.Count; i < iLen; i++)
            {
                BubbleHandler matchBubble = grid.Get(matchArea[i]);
                if (matchBubble != null && IsDestroyType(matchBubble.bubbleInfo.t))
                {
                    matchBubbles[0].Add(matchBubble);
                    matched.Add(matchBubble);
                    matchBubble.state = BubbleState.LightningMatch;
                    matchBubble.effectTime = offsetTime;
                }
            }
        }
        else if (bubble.bubbleInfo.t == (int)BubbleType.Rainbow) // 슈터의 type이 무지개이면 
        {
            List<Point> matchArea = Coordinate.GetNeighborPoints(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
            matchBubbles.Add(new List<BubbleHandler>());
            bubble.state = BubbleState.Rainbow;
            bubble.effectTime = offsetTime;
            matched.Add(bubble);
            matchBubbles[0].Add(bubble);
            
            for (int i = 0; i < matchArea.Count; i++)
            {
                BubbleHandler matchBubble = grid.Get(matchArea[i]);
                if (matchBubble == null)
                {
                    continue;
                }
                if (matchBubble.bubbleInfo.t == (int)BubbleType.Ice)
                {
                    matchBubbles[0].Add(matchBubble);
                    matchBubble.state = BubbleState.RainbowMatch;
                }
                else if (IsColorType(matchBubble.bubbleInfo.t))
                {
                    // Each neighbor's group is appended as further waves, so one rainbow can burst
                    // several colors.
                    matchBubbles.AddRange(GetColorTypeStepMatchBubbles(true, matchBubble, offsetTime));
                }
            }
        }
        else
        {
            matchBubbles = GetStepMatchBubble(bubble, matchColor, isContainIceBubble);
        }

        // This registration is what IsAllBubbleStable later waits on.
        for (int i = 0, iLen = matchBubbles.Count; i < iLen; i++)
        {
            for (int j = 0, jLen = matchBubbles[i].Count; j < jLen; j++)
            {
                if (scoreInfo.matchBubbles.Contains(matchBubbles[i][j]) == false)
                {
                    scoreInfo.matchBubbles.Add(matchBubbles[i][j]);
                    scoreInfo.popScore += matchBubbles[i][j].GetPopScore();
                    scoreInfo.popComboPositions.Add(matchBubbles[i][j].transform.position);
                }
            }
        }
        return matchBubbles;
    }

    /// <summary>
    /// 컬러 타입으로 사전 매칭 버블을 구함
    /// </summary>
    List<List<BubbleHandler>> GetColorTypeStepMatchBubbles(bool isMatch, BubbleHandler targetBubble, float offsetTime)
    {
        // Merges the color-group waves of a bubble, with one search per color for two-color
        // Normals, keeping each bubble once and timing it offsetTime plus 0.1 s per wave. isMatch
        // true marks them Match and lets the search take in ice; false is the preview used by
        // ShowGuideArea.
        List<BubbleHandler> matched = new List<BubbleHandler>();
        List<List<BubbleHandler>> matchBubbles = new List<List<BubbleHandler>>();

        List<int> colors = new List<int>();
        if (targetBubble.bubbleInfo.t == (int)BubbleType.Normal && targetBubble.bubbleInfo.c > 9)
        {   
            colors.Add(targetBubble.bubbleInfo.c / 10);
            colors.Add(targetBubble.bubbleInfo.c % 10);
        }
        else
        {
            colors.Add(targetBubble.bubbleInfo.c);
        }

        for (int k = 0, kLen = colors.Count; k < kLen; k++)
        {
            List<List<BubbleHandler>> stepMatchBubbles;
            stepMatchBubbles = GetStepMatchBubble(targetBubble, colors[k], isMatch);

            for (int i = 0; i < stepMatchBubbles.Count; i++)
            {
                if (matchBubbles.Count >= i)
                {
                    matchBubbles.Add(new List<BubbleHandler>());
                }

                for (int j = 0; j < stepMatchBubbles[i].Count; j++)
                {
                    if (matched.Contains(stepMatchBubbles[i][j]) == false)
                    {
                        matched.Add(stepMatchBubbles[i][j]);
                        matchBubbles[i].Add(stepMatchBubbles[i][j]);
                        if (isMatch)
                        {
                            stepMatchBubbles[i][j].state = BubbleState.Match;
                        }
                        stepMatchBubbles[i][j].effectTime = offsetTime + (i * 0.1f);
                    }
                }
            }
        }
        return matchBubbles;
    }

    void SetRemainGhost()
    {
        grid.SetRemainGhost();
    }

    /// <summary> 
    /// 매치 여부와 상관없이 슈터가 멈춘 위치의 이웃한 거품들을 중앙으로
    /// 잡아당기는 트윈(붙임니다에 활력을 넣어주기 위한...)
    /// </summary>
    void BounceBubbles()
    {
        // 해당 Point 주변 6개 좌표..
        List<Point> neighborPoints = Coordinate.GetNeighbor2Points(parkingStateInfo.destPoint, 1);

        // Nudges the bubbles around the landing cell away from the landing position, more the
        // closer they are. Example: sizeX 1 at distance 1 gives an offset of 1.25, which Bounce
        // scales by 0.1 to 0.125 units. Spike bubbles stay still and the shot bubble itself is
        // pushed the other way.
        for (int i = 0, iLen = neighborPoints.Count; i < iLen; i++)
        {
            BubbleHandler neighbor = grid.Get(neighborPoints[i]);

            // 슈터 이동중 처리가 필요 없는 몹들 goTo를 줄이기 위해 추가
            if (neighbor != null)
            {
                if(neighbor.bubbleInfo.t == (int)BubbleType.Spike)
                {
                    continue;
                }
                Vector3 tmp = Vector3.Normalize(neighbor.transform.position - parkingStateInfo.destPosition);

                // 주변으로 부터 도착 지점 까지의 거리
                float dist = Mathf.Abs(Vector3.Distance(neighbor.transform.position, parkingStateInfo.destPosition));

                tmp = tmp * (Coordinate.sizeX / dist) / 0.8f;

                if (neighbor == moveShooter)
                {
                    tmp = -tmp;
                }

                // 튕기기
                if (dist > 0)
                {
                    // A bubble exactly on the landing position has no direction to move in, so it
                    // is skipped.
                    Bounce(neighbor.gameObject, tmp, 1, 0.1f, dist);
                }
            }
        }
    }

    /// <summary>
    /// 튕기기 
    /// </summary>
    public void Bounce(GameObject go, Vector3 offset, int count, float offsetFloat, float distance)
    {
        // Completes any bounce already running on the same object, found by its instance id, so
        // the start position read next is its resting place; then waits distance/20, moves out in
        // 0.1 s and back in 0.3 s. Example: distance 2 waits 0.1 s, so nearer bubbles move first.
        if (go == null)
        {
            return;
        }

        HOTween.Complete(go.GetInstanceID().ToString());
        Vector3 startPos = go.transform.localPosition;
        Sequence seq = new Sequence(new SequenceParms().Id(go.GetInstanceID().ToString()));
        seq.AppendInterval(distance / 20);
        seq.Append(HOTween.To(go.transform, 0.1f, new TweenParms().
                                                            Prop("localPosition", new Vector3((startPos.x + offset.x * offsetFloat),
                                                                                                (startPos.y + offset.y * offsetFloat),
                                                                                                startPos.z)).
                                                            Ease(EaseType.EaseOutQuad)));
        seq.Append(HOTween.To(go.transform, 0.3f, "localPosition", startPos));
        seq.Play();
    }

    public void BoardPosition(bool isStart, System.Action<float> returnTime)
    {
        StartCoroutine(CoBoardPosition(isStart, returnTime));
    }

    /// <summary>
    /// 보드 내리기
    /// </summary>
    IEnumerator CoBoardPosition(bool isStart, System.Action<float> returnTime)
    {
        // Moves the grid so that, when grid.GetHighY() is 8 or more, it sits sizeY times (highY -
        // 7.6) up, else at 0. Example: highY 10 with sizeY 1 places it 2.4 units up. Speed is 10
        // units per second, and the coroutine waits until 0.5 s before the end only for moves
        // longer than one second.
        testTime = 0f;

        if (isStart == true)
        {
            /////////////////////////////////////////////////////////////////////
            // 보드 최초 이동시 슈팅 컨트롤 불가능하게 제한
            /////////////////////////////////////////////////////////////////////
            shooterState = ShooterState.None;
        }

        isTryBoardPosition = false;

        int highY = grid.GetHighY();
        Vector3 destPosition = Vector3.zero;

        if (highY >= 8) // 12가 맥스
        {
            destPosition = new Vector3(0, (Coordinate.sizeY * (highY - 7.6f)), 0);
            // The stored shot path holds world positions from before the move, so it is cleared.
            movePaths.Clear();
        }

        grid.SetIceShine(highY);

        if (isStart == true)
        {
            /////////////////////////////////////////////////////////////////////
            // 최초 게임이 시작될 때
            /////////////////////////////////////////////////////////////////////
            grid.transform.localPosition = grid.transform.localPosition + (Vector3.down * (Coordinate.sizeY * 15f));
        }
        // 일단 내림이 기준.
        float time = (Vector3.Distance(grid.transform.localPosition, destPosition)) / 10f;

        if (isStart == true)
        {
            /////////////////////////////////////////////////////////////////////
            // 최초 게임이 시작될 때
            // 슈터 보드도 시작위치 처리
            /////////////////////////////////////////////////////////////////////

            Vector3 sPosition = new Vector3(0, -(Coordinate.sizeY * 14.1f), 0);
            // At level start the grid begins 15 rows below its place and the shooter board 14.1
            // rows below the grid; both then tween in over the same time.
            Vector3 sPosW = grid.transform.position;
            sPosW.y = sPosW.y - ((Coordinate.sizeY * 14.1f));
            shooterBoard.transform.position = new Vector3(shooterBoard.transform.position.x, sPosW.y, shooterBoard.transform.position.z);
            HOTween.To(shooterBoard.transform, time, new TweenParms().Prop("localPosition", sPosition));
        }

        HOTween.To(grid.transform, time, new TweenParms().Prop("localPosition", destPosition));

        // Short moves do not wait, so the callbacks below run while the tween continues.
        if (time > 1)
        {
            yield return new WaitForSeconds(time - 0.5f);
        }

        if (isStart == true)
        {
            /////////////////////////////////////////////////////////////////////
            // 최초 게임이 시작될 때 보드이동 후 아이템 생성
            /////////////////////////////////////////////////////////////////////
            if (onPuzzleReady != null)
                onPuzzleReady.Invoke();
        }
        // IsStart is cleared here, so only the first call after InitInfo raises onPuzzleReady.
        IsStart = false;

        if (returnTime != null)
        {
            returnTime(0);
        }

        changeShine.StartAnimation();

        if (onItemReset != null)
            onItemReset.Invoke();
    }

    /// <summary>
    /// The shot leaves the grid, flies into the spike at half scale over 0.3 s and returns to the
    /// pool, scoring nothing.
    /// </summary>
    IEnumerator CoSpikeBubble(BubbleHandler spikeBubble)
    {
        int x = moveShooter.bubbleInfo.x;
        int y = moveShooter.bubbleInfo.y;
        grid.Destroy(new Point(x, y));
        Vector3 pos = spikeBubble.transform.position + Vector3.back;
        HOTween.To(moveShooter.transform, 0.3f, "position", pos);
        HOTween.To(moveShooter.transform, 0.3f, "localScale", new Vector3(0.5f, 0.5f, 0.5f));
        moveShooter.StartTail();
        yield return new WaitForSeconds(0.3f);
        BMPool.Abandon(moveShooter.gameObject);
    }

    /// <summary>
    /// The shot leaves the grid and plays its match animation without adding score.
    /// </summary>
    IEnumerator CoWoodBubble()
    {
        int x = moveShooter.bubbleInfo.x;
        int y = moveShooter.bubbleInfo.y;
        grid.Destroy(new Point(x, y));
        StartCoroutine(moveShooter.CoAnimationMatch((BubbleType)moveShooter.bubbleInfo.t, 0f, 1, false, moveShooter.bubbleInfo.c, (BubbleHandler handler, int _score) => {
            PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoWoodBubble handler == null");
            if(handler != null)
            {
                BMPool.Abandon(handler.gameObject);
            }
        }));
        yield break;
    }

    /// <summary>
    /// Gives each cloud bubble next to the landed shot the Cloud state.
    /// </summary>
    public void SetCloudState()
    {
        List<BubbleHandler> cloudBubbles = new List<BubbleHandler>();
        List<Point> neighborPoints = Coordinate.GetNeighborPoints(new Point(moveShooter.bubbleInfo.x, moveShooter.bubbleInfo.y));

        for (int i = 0; i < neighborPoints.Count; i++)
        {
            var bubbleHandler = grid.Get(neighborPoints[i]);

            if (bubbleHandler != null && cloudBubbles.FindIndex((BubbleHandler item) => item.gameObject == bubbleHandler.gameObject) < 0)
            {
                if (bubbleHandler.bubbleInfo.t == (int)BubbleType.Cloud)
                {
                    cloudBubbles.Add(bubbleHandler);
                }
            }
        }

        if (cloudBubbles.FindIndex((BubbleHandler item) => item.bubbleInfo.t == (int)BubbleType.Cloud) >= 0)
        {
            for (int i = 0; i < cloudBubbles.Count; i++)
            {
                cloudBubbles[i].state = BubbleState.Cloud;
            }
        }
    }

    public void SetRemainCloudState()
    {
        List<BubbleHandler> unLinkClouds = grid.GetUnLinkCloud();

        for (int i = 0; i < unLinkClouds.Count; i++)
        {
            unLinkClouds[i].state = BubbleState.Cloud;
        }
    }

    /// <summary>
    /// Destroys every cloud bubble with its animation and score and reports 0.5 s when any existed,
    /// else 0.
    /// </summary>
    public void CloudBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> cloudBubbles = grid.GetCloudBubbles();

        for (int i = 0, iLen = cloudBubbles.Count; i < iLen; i++)
        {
            cloudBubbles[i].effectTime = 0;
            int x = cloudBubbles[i].bubbleInfo.x;
            int y = cloudBubbles[i].bubbleInfo.y;
            grid.RemoveCloud(cloudBubbles[i]);
            grid.Destroy(new Point(x, y));
            StartCoroutine(cloudBubbles[i].CoAnimationCloud(0, new Point(x, y), 1, true, (BubbleHandler handler, int _score) => {
                if (scoreInfo.matchBubbles.Contains(handler))
                {
                    scoreInfo.matchBubbles.Remove(handler);
                }
                scoreInfo.score += _score;
                scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                scoreProgress.SetProgress(scoreInfo);

                PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoCloudBubble handler == null");
                if(handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));
        }

        if (returnTime != null && cloudBubbles.Count > 0)
        {
            returnTime(0.5f);
        }
        else
        {
            returnTime(0);
        }
    }

    void SetState(List<List<BubbleHandler>> matchBubbles, BubbleState state)
    {
        for (int i = 0, iLen = matchBubbles.Count; i < iLen; i++)
        {
            for (int j = 0, jLen = matchBubbles[i].Count; j < jLen; j++)
            {
                matchBubbles[i][j].state = state;
            }
        }
    }

    /// <summary>
    /// Waits at least one frame so the Play call has taken effect before the state is checked, then
    /// returns the animator's object to the pool.
    /// </summary>
    IEnumerator CoWaitAnimation(Animator animator)
    {
        do
        {
            yield return null;
        } while (AnimatorIsPlaying(animator));
        BMPool.Abandon(animator.gameObject);
    }

    /// <summary>
    /// The animator counts as playing while the current state's normalizedTime is below 1, that
    /// is until its clip has played once.
    /// </summary>
    bool AnimatorIsPlaying(Animator animator)
    {
        return 1 > animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    /// <summary>
    /// Places a combo popup centered between the leftmost and rightmost positions, 1.5 units below
    /// the lowest. Example: (-1, 2) and (3, 0) give (1, -1.5, 0).
    /// </summary>
    Vector3 GetComboPosition(List<Vector3> positions)
    {
        float maxX = -999, minX = 999, minY = 999;

        for (int i = 0; i < positions.Count; i++)
        {
            if (positions[i].x > maxX)
            {
                maxX = positions[i].x;
            }
            if (positions[i].x < minX)
            {
                minX = positions[i].x;
            }
            if (positions[i].y < minY)
            {
                minY = positions[i].y;
            }
        }

        return new Vector3((maxX + minX) / 2, minY - 1.5f, 0);
    }

    /// <summary>
    /// count에 따른 animation
    /// </summary>
    IEnumerator CoPopComboAnimation(float returnTime)
    {
        // After returnTime seconds, shows the pop combo popup and adds popScore times the
        // multiplier for popCombo. Example: popScore 300 with a multiplier of 2 adds 600.
        yield return new WaitForSeconds(returnTime);
        Vector3 position = GetComboPosition(scoreInfo.popComboPositions);
        BubbleComboScoreHandler bubbleComboScore = BMPool.GetItem<BubbleComboScoreHandler>("BubbleComboScore", transform.parent);
        bubbleComboScore.transform.position = position + (Vector3.back * 55);
        var comboScore = scoreInfo.popScore * scoreInfo.popComboMultiple[scoreInfo.popCombo];
        string[] comboText = new string[] { "GOOD!", "GREAT!", "COOL!", "NICE!", "AWESOME!", "AMAZING!" };
        string comboMessage = string.Format("{0}\n{1}", comboScore, comboText[UnityEngine.Random.Range(0, comboText.Length)]);
        bubbleComboScore.SetData(comboMessage);

        scoreInfo.score += comboScore;
        scoreProgress.SetProgress(scoreInfo);
        scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
    }

    /// <summary>
    /// 서로 연결되지 않은 버블 찾기, drop list생성
    /// </summary>
    public List<BubbleHandler> GetUnlinkBubbles()
    {
        // Returns the bubbles grid.GetUnLinkBubble reports for the landing row, marked Drop; when
        // there are none, aiming is allowed again. An empty grid gives an empty list and leaves
        // shooterState alone.
        if (grid.GetRemainCount() <= 0)
        {
            return new List<BubbleHandler>();
        }

        List<BubbleHandler> dropBubbles = grid.GetUnLinkBubble(parkingStateInfo.destPoint.y);
        for (int i = 0; i < dropBubbles.Count; i++)
        {
            dropBubbles[i].state = BubbleState.Drop;
        }
        
        if (dropBubbles.Count > 0)
        {
            Scene.SendMessage<PlaySceneHandler>("ShowTutorial", 1);
        }
        else
        {
            shooterState = ShooterState.Stay;
        }

        return dropBubbles;
    }

    public void Drop(List<BubbleHandler> dropBubbles)
    {
        StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) => {
            return;
        }));
    }
    /// <summary>
    /// Each bubble leaves the grid at once and falls to a random x within 3 units, kept between the
    /// walls, at the drop height, adding its drop value to dropScore. Fall time is height over 6.5,
    /// a non-positive time becomes 0.7 s and anything over 1 s becomes 1 s, plus up to 0.05 s
    /// jitter; example: 4 units gives about 0.62 s. Starts are 0.01 s apart, and returnTime gets
    /// the latest finish plus 0.3 s.
    /// </summary>
    IEnumerator CoDropBubble(List<BubbleHandler> dropBubbles, System.Action<float> returnTime, bool isClear = false)
    {
        if (dropBubbles.Count <= 0)
        {
            returnTime(0);
            yield break;
        }

        // moveShooter must be set here; drops feed the fire gauge only after Normal shots.
        bool isNormalBubble = moveShooter.bubbleInfo.t == (int)BubbleType.Normal;

        float tempTime = 0;
        float maxTime = 0;
        for (int i = 0; i < dropBubbles.Count; i++)
        {
            if (scoreInfo.matchBubbles.Contains(dropBubbles[i]))
            {
                scoreInfo.matchBubbles.Remove(dropBubbles[i]);
            }

            int x = dropBubbles[i].bubbleInfo.x;
            int y = dropBubbles[i].bubbleInfo.y;
            Vector3 destPosition = dropBubbles[i].transform.position;
            Vector3 sPosition = new Vector3(Mathf.Clamp(UnityEngine.Random.Range(destPosition.x - 3, destPosition.x + 3), minX, maxX), dropPosition.transform.position.y, dropPosition.transform.position.z);
            sPosition.y += UnityEngine.Random.Range(0, 0.5f);
            grid.Destroy(new Point(x, y));

            float time = (destPosition.y - sPosition.y) / 6.5f;
            time = time <= 0 ? 0.7f : time > 1 ? 1f : time;
            time += UnityEngine.Random.Range(-0.05f, 0.05f);

            if (maxTime < time + 0.3f + tempTime)
            {
                maxTime = time + 0.3f + tempTime;
            }

            scoreInfo.dropScore += dropBubbles[i].GetDropScore();
            scoreInfo.dropComboPositions.Add(sPosition);

            StartCoroutine(dropBubbles[i].CoAnimationDrop(tempTime, time, destPosition, sPosition, new Point(x, y), (BubbleHandler handler, int _score) => {
                scoreInfo.score += _score;
                scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                scoreProgress.SetProgress(scoreInfo);

                PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoDropBubble handler == null");

                // Drops charge fire only during PLAY, with fire unlocked and not already held.
                if (State == GAMESTATE.PLAY)
                {
                    if (isUnlockFire == true && hasFireBubble == false && isNormalBubble && scoreInfo.dropCount <= boosterDropCount)
                    {
                        scoreInfo.dropCount++;
                        StartCoroutine(CoChargeBooster(handler));
                    }
                }

                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));
            tempTime += 0.01f;
        }
        returnTime(maxTime);
    }

    /// <summary>
    /// Drop combo popup: dropScore times the multiplier for dropCombo, which is 0 to 2 when this
    /// runs.
    /// </summary>
    IEnumerator CoDropComboAnimation(float returnTime)
    {
        yield return new WaitForSeconds(returnTime);
        Vector3 position = GetComboPosition(scoreInfo.dropComboPositions);
        BubbleComboScoreHandler bubbleComboScore = BMPool.GetItem<BubbleComboScoreHandler> ("BubbleComboScore", transform.parent);
        bubbleComboScore.transform.position = position + (Vector3.back * 55);
        var comboScore = scoreInfo.dropScore * scoreInfo.dropComboMultiple[scoreInfo.dropCombo];

        string[] comboText = new string[] { "GOOD!", "GREAT!", "COOL!", "NICE!", "AWESOME!", "AMAZING!" };
        string comboMessage = string.Format("{0}\n{1}", comboScore, comboText[UnityEngine.Random.Range(0, comboText.Length)]);

        bubbleComboScore.SetData(comboMessage);
        scoreInfo.score += comboScore;
        scoreProgress.SetProgress(scoreInfo);
        scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
    }

    /// <summary>
    /// Clear sequence: every remaining bubble falls, then each move left becomes a burst bubble,
    /// taken from the queue slots in order and then made new in a random level color, one every 0.1
    /// s. The last burst is awaited, and after one more second EndGame reports the score.
    /// </summary>
    IEnumerator CoClearAnimation()
    {
        /////////////////////////////////////////////////////////////////
        // 모든 블럭 드스롭
        /////////////////////////////////////////////////////////////////
        List<BubbleHandler> dropBubbles = grid.GetAllDropBubbles();
        float returnDropTime = 0;

        if (onClearAnimation != null)
            onClearAnimation();

        yield return StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) => {
            returnDropTime = _returnDropTime;
        }, true));

        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(returnDropTime);
        /////////////////////////////////////////////////////////////////
        // remain 개수로 슈터 터지기
        /////////////////////////////////////////////////////////////////
        int soundIndex = 0;
        int clearIndex = 1;

        for (int i = remainCount; i > 0; i--)
        {
            BubbleHandler createBubble;
            if (shooter != null)
            {
                createBubble = shooter;
                shooter = null;
                createBubble.transform.parent = transform;
            }
            else if(nextShooter != null)
            {
                createBubble = nextShooter;
                nextShooter = null;
                createBubble.transform.parent = transform;
            }
            else if (thirdShooter != null)
            {
                createBubble = thirdShooter;
                thirdShooter = null;
                createBubble.transform.parent = transform;
            }
            else if (fourthShooter != null)
            {
                createBubble = fourthShooter;
                fourthShooter = null;
                createBubble.transform.parent = transform;
            }
            else
            {
                Data.Bubble bubbleData = new Data.Bubble();
                bubbleData.x = 0;
                bubbleData.y = 0;
                bubbleData.c = currentLevel.boardCondition.color[UnityEngine.Random.Range(0, currentLevel.boardCondition.color.Length)];
                bubbleData.t = (int)BubbleType.Normal;

                createBubble = BMPool.GetItem<BubbleHandler>("Bubble", transform);
                createBubble.SetData(bubbleData, BubbleState.Stay);
                createBubble.transform.position = nextPosition.transform.position;
            }

            createBubble.name = "clearbubble";

            createBubble.transform.localScale = Vector3.one * Coordinate.sizeX;

            clearBubbles.Add(createBubble);

            if (onClearRemainCount != null)
                onClearRemainCount(i - 1);


            if(i == 1)
            {
                yield return StartCoroutine(createBubble.CoClearAnimation(soundIndex, clearIndex, (BubbleHandler handler, int _score) => {
                    scoreInfo.score += _score;
                    scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                    scoreProgress.SetProgress(scoreInfo);

                    PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoClearAnimation handler == null");
                    if(handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                }));
            }
            else
            {
                StartCoroutine(createBubble.CoClearAnimation(soundIndex, clearIndex, (BubbleHandler handler, int _score) => {
                    scoreInfo.score += _score;
                    scoreText.text = scoreInfo.score == 0 ? "0" : string.Format("{0:#,###}", scoreInfo.score);
                    scoreProgress.SetProgress(scoreInfo);

                    PriveLio.Diagnostics.Debugger.Assert(handler != null, "CoClearAnimation handler == null");

                    if(handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                }));
            }
            // The sound index stops rising at 4 while clearIndex keeps counting.
            soundIndex = Mathf.Min(4, soundIndex + 1);
            clearIndex++;

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1);
        EndGame();
    }

    #region type
    public bool IsRainbowBubble(int type)
    {
        bool isRainbowItem = false;
        if(type == (int)BubbleType.Rainbow)
        {
            isRainbowItem = true;
        }
        return isRainbowItem;
    }

    public bool IsLightningBubble(int type)
    {
        bool isLightningItem = false;
        if (type == (int)BubbleType.Lightning)
        {
            isLightningItem = true;
        }
        return isLightningItem;
    }

    public bool IsFireBubble(int type)
    {
        bool isFireItem = false;
        if (type == (int)BubbleType.Fire)
        {
            isFireItem = true;
        }
        return isFireItem;
    }

    public bool IsBeamBubble(int type)
    {
        bool isBeamItem = false;
        if (type == (int)BubbleType.Beam)
        {
            isBeamItem = true;
        }
        return isBeamItem;
    }

    /// <summary>
    /// Lightning and Rainbow; their ready effect is the etc object.
    /// </summary>
    public bool IsItemBubble(int type)
    {
        bool isItemType = false;
        switch (type)
        {
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Rainbow:
                isItemType = true;
                break;
            default:
                break;
        }
        return isItemType;
    }

    /// <summary>
    /// Fire and Beam, the bubbles earned from gauges.
    /// </summary>
    public bool IsChargingBubble(int type)
    {
        bool isChargingItem = false;
        switch (type)
        {
            case (int)BubbleType.Fire:
            case (int)BubbleType.Beam:
                isChargingItem = true;
                break;
            default:
                break;
        }
        return isChargingItem;
    }

    /// <summary>
    /// 같은 색이 아니더라도 매칭 될 수 있는 버블
    /// </summary>
    public bool IsMatchableWithoutColor(int type)
    {
        // Types that set off a match on contact whatever their color; checked for the shot and for
        // bubbles touching it.
        bool isMatchable = false;
        switch (type)
        {
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Fire:
            case (int)BubbleType.Rainbow:
            case (int)BubbleType.Cloud:
            case (int)BubbleType.Stone:
            case (int)BubbleType.Beam:
                isMatchable = true;
                break;
            default:
                break;
        }
        return isMatchable;
    }

    /// <summary>
    /// 특수 버블
    /// </summary>
    public bool IsSpecialBubble(int type)
    {
        // Types that destroy themselves and start a new wave over their own area in CoMatch.
        bool isSpecialType = false;
        switch (type)
        {
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Fire:
            case (int)BubbleType.Beam:
                isSpecialType = true;
                break;
            default:
                break;
        }
        return isSpecialType;
    }

    /// <summary>
    /// 찾은 지역에서 같은 색으로 지형지물이나, 멈춰있는 버블일 때 false
    /// </summary>
    public bool IsDestroyType(int type)
    {
        // Types a match or area effect may remove; others, such as Spike, SpikeChange or Ghost,
        // stay in place.
        bool isMoveableType = false;
        switch (type)
        {
            case (int)BubbleType.Normal:
            case (int)BubbleType.Ice:
            case (int)BubbleType.MorphNormal:
            case (int)BubbleType.Four:
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Fire:
            case (int)BubbleType.Rainbow:
            case (int)BubbleType.Cloud:
            case (int)BubbleType.Stone:
            case (int)BubbleType.Chain:
            case (int)BubbleType.Beam:
            case (int)BubbleType.Squirrel:
            case (int)BubbleType.LeadTheDove:
            case (int)BubbleType.MinusSpike:
            case (int)BubbleType.PlusSpike:
            case (int)BubbleType.Paint:
            case (int)BubbleType.Ghost_Normal:
            case (int)BubbleType.Rotation_Cw:
                isMoveableType = true;
                break;
            default:
                break;
        }
        return isMoveableType;
    }

    /// <summary>
    /// 색상을 가지고 있는 버블들 체크
    /// </summary>
    public bool IsColorType(int type)
    {
        // Types that join color groups; Ghost is one, though it is not destroyable.
        bool isColorType = false;
        switch (type)
        {
            case (int)BubbleType.PlusSpike:
            case (int)BubbleType.MinusSpike:
            case (int)BubbleType.Paint:
            case (int)BubbleType.Chain:
            case (int)BubbleType.Ghost:
            case (int)BubbleType.Ghost_Normal:
            case (int)BubbleType.Squirrel:
            case (int)BubbleType.Normal:
            case (int)BubbleType.LeadTheDove:
            case (int)BubbleType.MorphNormal:
            case (int)BubbleType.Four:
                isColorType = true;
                break;
        }
        return isColorType;
    }

    /// <summary>
    /// 스파이크 타입의 버블일 때
    /// </summary>
    public bool IsSpikeBubble(int type)
    {
        bool isSpikeType = false;
        switch (type)
        {
            case (int)BubbleType.Spike:
            case (int)BubbleType.SpikeChange:
                isSpikeType = true;
                break;
            default:
                break;
        }
        return isSpikeType;
    }

    /// <summary>
    /// True for Stone bubbles.
    /// </summary>
    public bool IsWoodBubble(int type)
    {
        bool isWoodType = false;
        if(type == (int)BubbleType.Stone)
        {
            isWoodType = true;
        }
        return isWoodType;
    }

    /// <summary>
    /// 지금 상황에서 우선순위로 처리해야될 특수 버블들
    /// </summary>
    List<BubbleHandler> GetSpecialBubbles()
    {
        // Collects the shot when it is a special type, plus special bubbles next to the landing
        // cell.
        List<BubbleHandler> specialBubbles = new List<BubbleHandler>();
        if (moveShooter != null && IsSpecialBubble(moveShooter.bubbleInfo.t))
        {
            specialBubbles.Add(moveShooter);
        }

        List<Point> neighborPoints = Coordinate.GetNeighborPoints(parkingStateInfo.destPoint);
        for (int i = 0; i < neighborPoints.Count; i++)
        {
            var bubbleHandler = grid.Get(neighborPoints[i]);

            if (bubbleHandler != null && IsSpecialBubble(bubbleHandler.bubbleInfo.t))
            {
                specialBubbles.Add(bubbleHandler);
            }
        }
        return specialBubbles;
    }

    /// <summary>
    /// Ice becomes a Normal bubble in the Ice state, keeping its color.
    /// </summary>
    void SetIceBubble(BubbleHandler iceBubble)
    {
        Data.Bubble bubbleData = iceBubble.bubbleInfo;
        bubbleData.t = (int)BubbleType.Normal;
        iceBubble.SetData(bubbleData, BubbleState.Ice);
    }

    /// <summary>
    /// Gives each MorphNormal bubble a random level color.
    /// </summary>
    public void ChangeMorphBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> morphBubbles = grid.GetBubbles((int)BubbleType.MorphNormal);
        if(morphBubbles.Count <= 0)
            returnTime(0);

        for (int i = 0; i < morphBubbles.Count; i++)
        {
            StartCoroutine(morphBubbles[i].CoChangeMorphBubble(0, currentLevel.boardCondition.color[UnityEngine.Random.Range(0, currentLevel.boardCondition.color.Length)]));
        }

        if(returnTime != null)
        {
            returnTime(0.3f);
        }
    }
    
    /// <summary>
    /// Starts the change animation on each bubble grid.GetChangeSpikeBubbles returns.
    /// </summary>
    public void ChangeSpikeBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> unlinkSpikes = grid.GetChangeSpikeBubbles();
        if(unlinkSpikes.Count <= 0)
            returnTime(0);

        for (int i = 0; i < unlinkSpikes.Count; i++)
        {
            StartCoroutine(unlinkSpikes[i].CoChangeSpikeBubble(0));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
    }

    public void ChangeGhostBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> ghostBubbles = grid.GetGhostBubbles();
        if(ghostBubbles.Count <= 0)
            returnTime(0);

        for (int i = 0; i < ghostBubbles.Count; i++)
        {
            StartCoroutine(ghostBubbles[i].CoChangeGhostBubble(0));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
    }

    /// <summary>
    /// True from InitInfo until CoBoardPosition has finished its first move.
    /// </summary>
    [HideInInspector]public bool IsStart = false;
    #endregion type

    #region direction

    void GuideAreaActive(bool isActive)
    {
        for (int i = 0; i < guideAreas.Count; i++)
        {
            guideAreas[i].gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Sets each shown dot's sprite for the shooter's type and shows the first directionCount dots,
    /// or hides them; dots from directionCount on are always hidden. A shooter must be passed when
    /// showing.
    /// </summary>
    public void DirectionActive(bool isActive, BubbleHandler _shooter = null)
    {
        // Hidden dots are shown again by the next aim, even along the same direction.
        if (!isActive)
            prevShooterDirection = Vector3.zero;
        for (int i = 0; i < directionCount; i++)
        {
            if (isActive)
            {
                if (_shooter.bubbleInfo.t == (int)BubbleType.Lightning)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideline_lightning";
                }
                else if (_shooter.bubbleInfo.t == (int)BubbleType.Fire)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideline_bomb";
                }
                else if (_shooter.bubbleInfo.t == (int)BubbleType.Beam)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideline_beam";
                }
                else if (_shooter.bubbleInfo.t == (int)BubbleType.Rainbow)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideline_rainbow";
                }
                else
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = _shooter.bubbleInfo.t == (int)BubbleType.Normal ? normalSpriteNames[_shooter.bubbleInfo.c] : "obj_guideline";
                }
            }
            directions[i].gameObject.SetActive(isActive);
        }
        for (int i = directionCount; i < directions.Count; i++)
        {
            directions[i].gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// 슈팅 방향 벡터
    /// </summary>
    void SetShooterDirection(Vector3 touchPos, Vector3 startPos)
    {
        // Turns a touch into a unit aim vector from the shooter. Angles within 10 degrees of
        // horizontal are pushed to 10 or 170, so -5 becomes 10; touches between -170 and -10
        // degrees keep the previous direction, so the vector's y is always positive.
        float _shooterAngle = Mathf.Rad2Deg * Mathf.Atan2((touchPos.y - startPos.y), (touchPos.x - startPos.x));

        if (Mathf.Abs(_shooterAngle) < 10)
        {
            _shooterAngle = 10;
        }

        if (Mathf.Abs(_shooterAngle) > 170)
        {
            _shooterAngle = 170;
        }

        if (_shooterAngle < 0) return;

        shooterDirection = new Vector3(Mathf.Cos(Mathf.Deg2Rad * _shooterAngle), Mathf.Sin(Mathf.Deg2Rad * _shooterAngle), 0);
    }

    /// <summary>
    /// 이동 목적지 계산
    /// </summary>
    void SetDestPosition(BubbleHandler _shooter)
    {
        // Traces the shot from the shooter in half-cell steps, reflecting off the side walls,
        // until it hits a bubble, reaches half a cell below the grid's origin height, or has
        // bounced more than 20 times. Each step adds a point to movePaths and its cell to
        // allMatchedPoint; afterward cells are walked back from the end until an empty or Ghost
        // cell is found, dropping path points on the way.
        reflectCount = 0;
        movePaths.Clear();
        bounceSound.Clear();

        Vector3 s = _shooter.transform.position;
        Vector3 d = shooterDirection;
        List<Point> allMatchedPoint = new List<Point>();

        while (true)
        {
            Vector3 e = s + (d * (Coordinate.sizeY / 2));
            bool isColliding = false;

            // 라인의 최고 높이가 슈터보다 같거나 아래일 경우
            if ((grid.gameObject.transform.position.y - (Coordinate.sizeY / 2)) <= s.y)
            {
                isColliding = true;
            }
            else
            {
                // The code treats Vector3.zero from GetIntersectPoint as no crossing; a crossing
                // becomes the step's end point.
                Vector3 leftWall = Coordinate.GetIntersectPoint(s, e, new Vector3(minX, -10f, 0), new Vector3(minX, 200f, 0));
                Vector3 rightWall = Coordinate.GetIntersectPoint(s, e, new Vector3(maxX, -10f, 0), new Vector3(maxX, 200f, 0));

                if (s != leftWall && leftWall != Vector3.zero)
                {
                    if (IsCollidingBubble(s, e))
                    {
                        isColliding = true;
                    }
                    e = leftWall;
                    // Reflecting on normal (1, 0, 0) flips only the x direction.
                    d = Vector3.Reflect(d, new Vector3(1, 0, 0).normalized);
                    reflectCount++;
                    bounceSound.Add(movePaths.Count);
                }
                else if (s != rightWall && rightWall != Vector3.zero)
                {
                    if (IsCollidingBubble(s, e))
                    {
                        isColliding = true;
                    }
                    e = rightWall;
                    d = Vector3.Reflect(d, new Vector3(1, 0, 0).normalized);
                    bounceSound.Add(movePaths.Count);
                    reflectCount++;
                }

                if (IsCollidingBubble(s, e))
                {
                    isColliding = true;
                }
            }

            if (isColliding || reflectCount > 20)
            {
                // movePaths and allMatchedPoint grow together, so index i removes the path point
                // of the rejected cell.
                for (int i = allMatchedPoint.Count - 1; i >= 0; i--)
                {
                    if (grid.Get(allMatchedPoint[i]) == null || grid.Get(allMatchedPoint[i]).bubbleInfo.t == (int)BubbleType.Ghost)
                    {
                        parkingStateInfo.destPoint = allMatchedPoint[i];
                        break;
                    }
                    else
                    {
                        movePaths.RemoveAt(i);
                    }
                }
                // destPosition is the landing cell's world centre moved half a cell along the
                // final direction.
                parkingStateInfo.destPosition = grid.transform.position + Coordinate.PuzzleToWorld(parkingStateInfo.destPoint) + d * (Coordinate.sizeY / 2);

                break;
            }
            else
            {
                s = e;
            }

            movePaths.Add(s);

            // Cells are clamped into their row: even rows allow x up to width-1, odd rows up to
            // width-2.
            Point current = Coordinate.WorldToPuzzle(grid.transform.InverseTransformPoint(s));
            if (current.x < 0)
            {
                current.x = 0;
            }

            if (current.y % 2 == 0 && current.x > Coordinate.width - 1)
            {
                current.x = Coordinate.width - 1;
            }
            if (current.y % 2 != 0 && current.x > Coordinate.width - 2)
            {
                current.x = Coordinate.width - 2;
            }
            allMatchedPoint.Add(current);
        }
    }

    #endregion

    #region direction
    /// <summary>
    /// Places aim dots 2/3 unit apart from just in front of the shooter, with a dot on each wall
    /// hit, until a bubble is hit, the line passes above the grid or the dots run out; Beam lines
    /// stop at the first wall and at a set height. When the direction differs from the last one
    /// computed, the destination, guide area and dot sprites are refreshed.
    /// </summary>
    void DirectionMove(BubbleHandler _shooter)
    {
        // 슈팅 방향 벡터에 슈팅 속도 곱해주기.
        Vector3 d = Vector3.Normalize(shooterDirection);
        d *= 2f / 3f;


        Vector3 s = _shooter.gameObject.transform.position + Vector3.back;
        bool isReflect = false;
        // Height of the grid above its parent, in rows.
        float gridDistance = ((grid.gameObject.transform.position.y - grid.transform.parent.position.y) / Coordinate.sizeY);

        int i = 0;
        for (; i < directions.Count; i++)
        {
            Vector3 e = s + d;
            Vector3 prevE = s;
            Vector3 prevS = e;
            bool isPrevReflect = false;

            // 라인의 최고 높이가 슈터보다 같거나 아래일 경우에는 바로 끝내주기
            if ((grid.gameObject.transform.position.y + Coordinate.sizeY) < e.y)
            {
                isReflect = true;
            }
            else
            {
                Vector3 leftWall = Coordinate.GetIntersectPoint(s, e, new Vector3(minX, -100f, 0), new Vector3(minX, 200f, 0));
                Vector3 rightWall = Coordinate.GetIntersectPoint(s, e, new Vector3(maxX, -100f, 0), new Vector3(maxX, 200f, 0));

                if (s != leftWall && leftWall != Vector3.zero)
                {
                    if (IsCollidingBubble(s, e) == true)
                    {
                        break;
                    }

                    if (_shooter.bubbleInfo.t == (int)BubbleType.Beam)
                    {
                        break;
                    }

                    s = leftWall;   // 부딪힌 곳을 알려주는 벡터.
                    d = Vector3.Reflect(d, new Vector3(1, 0, 0).normalized);    // 부딪혔을 경우 반사 벡터
                    isPrevReflect = true;
                    directions[i].transform.position = leftWall;    //벽에 부딪히는 부분을 계산해 찍어준다.
                    // The wall dot takes slot i; the later i -= 1 and the loop's i++ leave the
                    // next dot starting from the wall point.
                    i++;
                }
                else if (s != rightWall && rightWall != Vector3.zero)
                {
                    if (IsCollidingBubble(s, e) == true)
                    {
                        break;
                    }

                    if (_shooter.bubbleInfo.t == (int)BubbleType.Beam)
                    {
                        break;
                    }

                    s = rightWall;
                    d = Vector3.Reflect(d, new Vector3(1, 0, 0).normalized);
                    isPrevReflect = true;
                    directions[i].transform.position = rightWall;
                    i++;
                }

            }

            if (IsBeamBubble(_shooter.bubbleInfo.t))
            {
                // grid y minus sizeY times (gridDistance - 2) equals the parent's y plus two rows,
                // so beam dots stop two rows above the grid's parent once the grid sits more than
                // 2.5 rows up.
                if (gridDistance > 2.5)
                {
                    if (((grid.gameObject.transform.position.y - (Coordinate.sizeY * (gridDistance - 2))) < e.y))
                    {
                        break;
                    }
                }
                if ((grid.gameObject.transform.position.y + Coordinate.sizeY) < e.y)
                {
                    break;
                }
            }
            else if (IsCollidingBubble(s, e) || isReflect)
            {
                break;
            }
                

            if (isPrevReflect)
            {
                i -= 1;
            }
            else
            {
                directions[i].transform.position = e;
                s = e;
            }
        }

        // Dots move every frame, but the destination trace and guide markers are redone only when
        // the direction changes.
        if (shooterDirection == prevShooterDirection)
        {
            return;
        }
        prevShooterDirection = shooterDirection;

        // Dots 0 to i-2 are shown.
        directionCount = i-1;

        SetDestPosition(_shooter); // 도착지점 계산.
        ShowGuideArea(parkingStateInfo.destPoint, _shooter);
        GuideAreaActive(true);
        DirectionActive(true, _shooter);
    }

    bool IsCollidingBubble(Vector3 startPos, Vector3 endPos)
    {
        return grid.IsCollidingBubble(startPos, endPos);
    }

    /// <summary>
    /// Marks the cells an item shot would affect from the landing point: Lightning its row, Fire
    /// two rings, Beam the aim line, Rainbow adjacent ice and stone plus the neighbors' color
    /// groups; other types mark nothing. Markers are reused from guideAreas.
    /// </summary>
    void ShowGuideArea(Point point, BubbleHandler _shooter)
    {
        Data.Bubble item = _shooter.bubbleInfo;
        List<Point> guideAreaPoints = new List<Point>();
        if (item.t == (int)BubbleType.Lightning)
        {
            for (int i = 0; i < Coordinate.width; i++)
            {
                guideAreaPoints.Add(new Point(i, point.y));
            }
        }
        else if (item.t == (int)BubbleType.Fire)
        {
            guideAreaPoints = Coordinate.GetNeighbor2Points(point, 2);
        }
        else if (item.t == (int)BubbleType.Beam)
        {
            guideAreaPoints = GetBeamArea();
        }
        else if (item.t == (int)BubbleType.Rainbow)
        {
            List<Point> matchArea = Coordinate.GetNeighborPoints(point);
            List<List<BubbleHandler>> matchBubbles = new List<List<BubbleHandler>>();
            for (int i = 0; i < matchArea.Count; i++)
            {
                BubbleHandler matchBubble = grid.Get(matchArea[i]);
                if (matchBubble == null)
                {
                    continue;
                }
                if (matchBubble.bubbleInfo.t == (int)BubbleType.Ice)
                {
                    guideAreaPoints.Add(matchArea[i]);
                }
                else if (matchBubble.bubbleInfo.t == (int)BubbleType.Stone)
                {
                    guideAreaPoints.Add(matchArea[i]);
                }
                else if (IsColorType(matchBubble.bubbleInfo.t))
                {
                    matchBubbles.AddRange(GetColorTypeStepMatchBubbles(false, matchBubble, 0));
                }
            }
            for (int i = 0, iLen = matchBubbles.Count; i < iLen; i++)
            {
                for (int j = 0, jLen = matchBubbles[i].Count; j < jLen; j++)
                {
                    guideAreaPoints.Add(new Point(matchBubbles[i][j].bubbleInfo.x, matchBubbles[i][j].bubbleInfo.y));
                }
            }
        }

        // Runs guideAreas.Count minus the point count times, removing markers from the front.
        for (int i = guideAreaPoints.Count, iLen = guideAreas.Count; i < iLen; i++)
        {
            BMPool.Abandon(guideAreas[0].gameObject);
            guideAreas.RemoveAt(0);
        }

        // set guide
        for (int i = 0; i < guideAreaPoints.Count; i++)
        {
            var bubble = grid.Get(guideAreaPoints[i]);
            var worldPosition = Coordinate.PuzzleToWorld(guideAreaPoints[i]);
            GuideArea guideArea;
            if (guideAreas.Count <= i)
            {
                guideArea = BMPool.GetItem<GuideArea>("GuideArea", grid.transform);
                guideAreas.Add(guideArea);
            }
            else
            {
                guideArea = guideAreas[i];
            }
            // Markers are children of the grid, so their local positions come straight from
            // PuzzleToWorld.
            guideArea.transform.localPosition = worldPosition + Vector3.back;
            if (bubble != null)
            {
                guideArea.ShowGuideArea();
            }
            else
            {
                guideArea.ShowGuideAreaEmpty();
            }
            guideArea.transform.localScale = Vector3.one * Coordinate.sizeX;
        }
    }

    /// <summary>
    /// Lists each bubble whose centre lies within 0.7 units of the line from the firing slot
    /// through a point 20 units along shooterDirection.
    /// </summary>
    List<Point> GetBeamArea()
    {
        List<Point> beamArea = new List<Point>();
        List<BubbleHandler> bubbles = grid.GetRemainBubbles();
        Vector3 enePoint;
        for (int i = 0, iLen = bubbles.Count; i < iLen; i++)
        {
            enePoint = bubbles[i].transform.position;
            float distance = CalcDistance(currentPosition.transform.position, currentPosition.transform.position + (shooterDirection * 20), enePoint);

            if (distance <= 0.7f)
            {
                beamArea.Add(new Point(bubbles[i].bubbleInfo.x, bubbles[i].bubbleInfo.y));
            }
        }
        return beamArea;
    }

    /// <summary>
    /// Distance from c to the line through a and b: Heron's formula gives the triangle's area, and
    /// twice the area over base ab gives its height. Example: a (0,0), b (20,0), c (5,0.5) give
    /// area 5 and distance 0.5. Where c lies along the line does not matter.
    /// </summary>
    public float CalcDistance(Vector3 a, Vector3 b, Vector3 c)
    {
        float lengthA = Vector3.Distance(a, b);
        float lengthB = Vector3.Distance(b, c);
        float lengthC = Vector3.Distance(c, a);
        float sp = (lengthA + lengthB + lengthC) / 2;
        float sarea = Mathf.Sqrt(sp * (sp - lengthA) * (sp - lengthB) * (sp - lengthC));
        return 2 * sarea / lengthA;
    }

    #endregion

    /// <summary>
    /// grid position에 해당하는 BubbleHandler 반환
    /// </summary>
    /// <param name="point">grid position</param>
    /// <returns>bubble이 없을 경우 null</returns>
    public BubbleHandler GetGridPointGameObject(Point point)
    {
        return grid.Get(point);
    }

    /// <summary>
    /// gird position에 해당하는 BubbleHandler 리스트 반환
    /// </summary>
    /// <param name="points">grid positions</param>
    public List<GameObject> GetGridPointsGameObject(Point[] points)
    {
        // Point (-1, -1) stands for the firing bubble; any other point must hold a bubble, as its
        // gameObject is read directly.
        List<GameObject> bubbles = new List<GameObject>();
        for (int i = 0, iLen = points.Length; i < iLen; i++)
        {
            if (points[i].x == -1 && points[i].y == -1)
            {
                bubbles.Add(shooter.gameObject);
            }
            else
            {
                bubbles.Add(grid.Get(points[i]).gameObject);
            }
        }
        return bubbles;
    }

    #region game control
    /// <summary>
    /// play 시작
    /// </summary>
    public void GameStart()
    {
        // Entering PLAY lets CoPump start advancing the pump.
        State = GAMESTATE.PLAY;
    }

    void EndGame()
    {
        if (onPuzzleClear != null)
            onPuzzleClear(scoreInfo);
    }

    /// <summary>
    /// Adds moves and reports the count, without touching the queue or shooterState.
    /// </summary>
    public void InitAddMove(int addMoveCount)
    {
        remainCount += addMoveCount;

        if (onRemainCount != null)
            onRemainCount(remainCount);

        if (onMoveLeft != null)
            onMoveLeft(remainCount);
    }

    /// <summary>
    /// 무브(recover) 증가
    /// </summary>
    public void AddMove(int addMoveCount)
    {
        // Adds moves only while aiming; a firing bubble is built when moves rise from 0 and a next
        // bubble when they rise from below 2, slot visibility is reset to the new count and aiming
        // stays enabled.
        if (shooterState != ShooterState.Stay)
        {
            return;
        }
        int remainBefore = remainCount;
        remainCount += addMoveCount;

        if (onRemainCount != null)
            onRemainCount(remainCount);

        if (onMoveLeft != null)
            onMoveLeft(remainCount);

        if (remainBefore == 0 && remainCount > 0)
        {
            List<int> remainColors = grid.GetRemainColor(calculateColorLineCount);
            CreateShooter(true, remainColors, true);
        }
        if (remainBefore < 2 && remainCount > 1)
        {
            List<int> remainColors = grid.GetRemainColor(calculateColorLineCount);
            CreateNextShooter(true, remainColors);
        }

        if (remainCount <= 0)
        {
            shooter.gameObject.SetActive(false);
        }
        else
        {
            shooter.gameObject.SetActive(true);
        }

        if (remainCount <= 1)
        {
            nextShooter.gameObject.SetActive(false);
        }
        else
        {
            nextShooter.gameObject.SetActive(true);
        }

        shooterState = ShooterState.Stay;
    }
    #endregion

    /// <summary>
    /// Returns to PLAY with idlePump current and restarts CoPump.
    /// </summary>
    public void ContinueGame()
    {
        enabledPump = false;
        Pump = idlePump;
        State = GAMESTATE.PLAY;

        StopCoroutine("CoPump");
        StartCoroutine("CoPump");
    }

    #region item
    /// <summary>
    /// Swaps only while aiming in PLAY with no item bubble, no tween and a visible next bubble.
    /// With a third bubble the queue rotates: next to firing, third to next, fourth to third and
    /// firing to fourth; with only a fourth, fourth goes to next and firing to fourth; otherwise
    /// firing and next trade places.
    /// </summary>
    public void BallChange()
    {
        if (itemShooter != null)
        {
            return;
        }

        if (State != GAMESTATE.PLAY)
        {
            return;
        }

        if (shooterState != ShooterState.Stay)
        {
            return;
        }
        if (ballChangeState != BallChangeState.None)
        {
            return;
        }

        if (nextShooter == null || nextShooter.gameObject.activeSelf == false)
        {
            return;
        }
        BMSoundHelper.Play("bubble_switch");
        ballChangeState = BallChangeState.Change;

        BubbleHandler temp = shooter;

        Vector3[] path = new Vector3[3];

        Sequence seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
            shooter.transform.position = currentPosition.transform.position;
            nextShooter.transform.position = nextPosition.transform.position;
            ballChangeState = BallChangeState.None;
        }));

        // current bubble move
        shooter = nextShooter;
        path[0] = nextPosition.transform.position;
        path[2] = currentPosition.transform.position;
        path[2].z = shooter.transform.position.z;
        path[1] = (path[0] + path[2]) * 0.5f + new Vector3(0.2f, 0.2f, 0);
        seq.Insert(0, HOTween.To(shooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
        seq.Insert(0, HOTween.To(shooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX));

        // next bubble move
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf == true)
        {
            nextShooter = thirdShooter;
            path = new Vector3[3];
            path[0] = thirdPosition.transform.position;
            path[2] = nextPosition.transform.position;
            path[1] = (path[0] + path[2]) * 0.5f + new Vector3(0.05f, -0.05f, 0);
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * nextScale)));

            // third bubble move
            thirdShooter = fourthShooter;
            path = new Vector3[3];
            path[0] = fourthPosition.transform.position;
            path[2] = thirdPosition.transform.position;
            path[1] = (path[0] + path[2]) * 0.5f + new Vector3(-0.05f, -0.05f, 0);
            seq.Insert(0, HOTween.To(thirdShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(thirdShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * thirdScale)));

            // fouth bubble move
            fourthShooter = temp;
            path = new Vector3[3];
            path[0] = currentPosition.transform.position;
            path[2] = fourthPosition.transform.position;
            path[1] = (path[0] + path[2]) * 0.5f + new Vector3(-0.2f, 0.2f, 0);
            seq.Insert(0, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * fourthScale)));
        }
        else if (fourthShooter != null && fourthShooter.gameObject.activeSelf == true)
        {
            nextShooter = fourthShooter;
            path = new Vector3[3];
            path[0] = fourthPosition.transform.position;
            path[2] = nextPosition.transform.position;
            path[1] = thirdPosition.transform.position;
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * nextScale)));

            // fouth bubble move
            fourthShooter = temp;
            path = new Vector3[3];
            path[0] = currentPosition.transform.position;
            path[2] = fourthPosition.transform.position;
            path[1] = (path[0] + path[2]) * 0.5f + new Vector3(-0.2f, 0.2f, 0);
            seq.Insert(0, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * fourthScale)));
        }
        else
        {
            nextShooter = temp;
            path = new Vector3[3];
            path[0] = currentPosition.transform.position;
            path[2] = nextPosition.transform.position;
            path[1] = (path[0] + path[2]) * 0.5f + new Vector3(-0.2f, -0.2f, 0);
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))));
            seq.Insert(0, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * nextScale)));
        }
        seq.Play();

        SetReadyEffect(shooter, true);
        SetReadyEffect(nextShooter, false);

        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            SetReadyEffect(thirdShooter, false);
        }

        if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            SetReadyEffect(fourthShooter, false);
        }

        if (onItemReset != null)
            onItemReset.Invoke();
    }

    /// <summary>
    /// Turns the ready effect on for the firing slot and off elsewhere: item and Fire bubbles use
    /// etc, Beam its animator, and Normal bubbles have none.
    /// </summary>
    void SetReadyEffect(BubbleHandler bubble, bool isActive)
    {
        if (IsItemBubble(bubble.bubbleInfo.t))
        {
            bubble.etc.SetActive(isActive);
        }
        else if (IsFireBubble(bubble.bubbleInfo.t))
        {
            bubble.etc.SetActive(isActive);
        }
        else if (IsBeamBubble(bubble.bubbleInfo.t))
        {
            bubble.animator.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Removes the item bubble and brings back the saved data of each remaining queue bubble with
    /// an appear effect; the firing bubble's effect ends the Change state. Ignored while a tween
    /// runs.
    /// </summary>
    public void ItemCancel()
    {
        if (ballChangeState != BallChangeState.None)
        {
            return;
        }
        ballChangeState = BallChangeState.Change;

        if (itemShooter != null)
        {
            BMPool.Abandon(itemShooter.gameObject);
            itemShooter = null;
        }

        if (shooter != null)
        {
            shooter.gameObject.SetActive(true);
            shooter.SetData(shooterBubble, BubbleState.Stay);
            StartCoroutine(shooter.CoAppearBubble(() => {
                ballChangeState = BallChangeState.None;
            }, 1f));
        }

        if (nextShooter != null)
        {
            nextShooter.gameObject.SetActive(true);
            nextShooter.SetData(nextShooterBubble, BubbleState.Stay);
            StartCoroutine(nextShooter.CoAppearBubble(null, nextScale));
        }

        if (thirdShooter != null)
        {
            thirdShooter.gameObject.SetActive(true);
            thirdShooter.SetData(thirdShooterBubble, BubbleState.Stay);
            StartCoroutine(thirdShooter.CoAppearBubble(null, thirdScale));
        }

        if (fourthShooter != null)
        {
            fourthShooter.gameObject.SetActive(true);
            fourthShooter.SetData(fourthShooterBubble, BubbleState.Stay);
            StartCoroutine(fourthShooter.CoAppearBubble(null, fourthScale));
        }

        btnCancel.SetActive(false);
        itemForm.SetActive(true);
        SetReadyEffect(shooter, true);

        if(nextShooter != null && nextShooter.gameObject.activeSelf)
        {
            SetReadyEffect(nextShooter, false);
        }
        
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            SetReadyEffect(thirdShooter, false);
        }

        if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            SetReadyEffect(fourthShooter, false);
        }

        CheckRemainShooter();
    }

    /// <summary>
    /// Decides whether the shot uses an item and pays for it: a held Fire or Beam booster is spent
    /// by emptying its gauge, otherwise one is taken from the Wallet, and Lightning on level 18 or
    /// Rainbow on level 11 is free. Returns false when no item bubble is held.
    /// </summary>
    bool UseItem()
    {
        if (CurrentItemType() == (int)BubbleType.Fire)
        {
            if (hasFireBubble == true)
            {
                scoreInfo.dropCount = 0;
                fireComboProgress.InitGauge();
                return true;
            }
            else
            {
                PriveLio.Wallet.Use("fire", 1);
                PriveLio.Wallet.Save();

                return true;
            }

        }
        else if (CurrentItemType() == (int)BubbleType.Lightning)
        {
            if (currentLevel.levelNumber != 18)
            {
                PriveLio.Wallet.Use("lightning", 1);
                PriveLio.Wallet.Save();                
            }
            return true;
        }
        else if (CurrentItemType() == (int)BubbleType.Rainbow)
        {
            if (currentLevel.levelNumber != 11)
            {
                PriveLio.Wallet.Use("rainbow", 1);
                PriveLio.Wallet.Save();
            }
            
            return true;
        }
        else if (CurrentItemType() == (int)BubbleType.Beam)
        {
            if (hasBeamBubble == true)
            {
                beamComboProgress.InitGauge();
                return true;
            }
            else
            {
                PriveLio.Wallet.Use("beam", 1);
                PriveLio.Wallet.Save();

                return true;
            }

        }

        return false;
    }

    /// <summary>
    /// Each Ball method works only while aiming and puts an item bubble of its type in the firing
    /// slot.
    /// </summary>
    public void BallFire(bool isActiveCancel = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }
        // Input is blocked (None) while the item bubble is made, then the shooter rests in Stay,
        // where the player aims again.
        shooterState = ShooterState.None;
        Data.Bubble initShooter = new Data.Bubble();
        initShooter.t = (int)BubbleType.Fire;
        CreateItemShooter(initShooter, isActiveCancel);
        shooterState = ShooterState.Stay;
	}

    public void BallBeam(bool isActiveCancel = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }
        shooterState = ShooterState.None;
        Data.Bubble initShooter = new Data.Bubble();
        initShooter.t = (int)BubbleType.Beam;
        CreateItemShooter(initShooter, isActiveCancel);
        shooterState = ShooterState.Stay;
    }

    public void BallLightning(bool isActiveCancel = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }
        shooterState = ShooterState.None;
        Data.Bubble initShooter = new Data.Bubble();
        initShooter.t = (int)BubbleType.Lightning;
        CreateItemShooter(initShooter, isActiveCancel);
        shooterState = ShooterState.Stay;
    }

    public void BallRainbow(bool isActiveCancel = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }
        shooterState = ShooterState.None;
        Data.Bubble initShooter = new Data.Bubble();
        initShooter.t = (int)BubbleType.Rainbow;
        
        CreateItemShooter(initShooter, isActiveCancel);
        shooterState = ShooterState.Stay;
    }

    /// <summary>
    /// 0 when no item bubble is held.
    /// </summary>
    public int CurrentItemType()
    {
        if (itemShooter == null)
        {
            return 0;
        }

        return itemShooter.bubbleInfo.t;
    }

    /// <summary>
    /// Hides the aim line and guide markers if they are showing.
    /// </summary>
    public void SetAimDisable()
    {
        if (directions[0].activeSelf)
        {
            DirectionActive(false);
            GuideAreaActive(false);
        }
    }
    #endregion
}
