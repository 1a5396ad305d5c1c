/*
 * Level editor board. Holding the left mouse button paints the current brush into a grid of 100
 * hex-offset rows, holding the right button erases, and the arrow keys scroll and zoom the board.
 * Init must run first: it sizes cells from the camera width, allocates grid and lays out
 * background cells. LevelLoad then places a saved level, and GetBubbles reads the grid back out.
 * Bubbles and background cells are pooled objects parented to board. Odd rows have one cell fewer
 * than Coordinate.width, and all placement checks and DefaultBoardMake follow that rule.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditCtrl : MonoBehaviour
{
    public Camera viewCamera;
    public GameObject board;
    /// <summary>
    /// Indexed as [x, y] with y from 0 to 99, where null means an empty cell. The array is created
    /// by Init, so Init must run before painting or loading.
    /// </summary>
    private BubbleHandler[,] grid;
    /// <summary>
    /// Brush for left-drag: each painted bubble copies its c and t, while x and y come from the
    /// cell under the mouse.
    /// </summary>
    public Data.Bubble currentBubble;
    public Data.Level currentLevel;

    /// <summary>
    /// Background cells laid out by DefaultBoardMake, kept in this list so Init and Delete can
    /// release them.
    /// </summary>
    private List<GameObject> defaultBoards = new List<GameObject>();

    private void Update()
    {
        // Painting and erasing repeat every frame the button is held, so dragging affects every
        // cell the pointer crosses. The left button takes priority if both are held.
        if (Input.GetKey(KeyCode.Mouse0))
        {
            var mousePosition = Vector3.zero;// 초기화
            mousePosition = Input.mousePosition;

            OnMouseLeftDrag(mousePosition);
        }
        else if (Input.GetKey(KeyCode.Mouse1))
        {
            var mousePosition = Vector3.zero;// 초기화
            mousePosition = Input.mousePosition;

            OnMouseRightDrag(mousePosition);
        }

        // Only one arrow key acts per frame. Down and up move the board one unit, and left and
        // right change its scale by 0.1, shrinking only while above 0.5 and growing only while
        // below 1.
        if(Input.GetKey(KeyCode.DownArrow))
        {
            board.transform.localPosition += Vector3.up * 1f;
        }
        else if(Input.GetKey(KeyCode.UpArrow))
        {
            board.transform.localPosition += Vector3.down * 1f;
        }
        else if(Input.GetKey(KeyCode.LeftArrow))
        {
            if(board.transform.localScale.x > 0.5f)
                board.transform.localScale -= Vector3.one * 0.1f;
        }
        else if(Input.GetKey(KeyCode.RightArrow))
        {
            if(board.transform.localScale.x < 1f)
                board.transform.localScale += Vector3.one * 0.1f;
        }
    }

    /// <summary>
    /// Needs grid and Coordinate sizes from Init. Each saved bubble is positioned and stored at its
    /// own x, y cell with the Stay state.
    /// </summary>
    public void LevelLoad(Data.Level _currentLevel)
    {
        currentLevel = _currentLevel;

        for (int i = 0; i < currentLevel.bubbles.Length; i++)
        {
            var point = Coordinate.PuzzleToWorld(currentLevel.bubbles[i].x, currentLevel.bubbles[i].y);
            point.z = 0;

            var bubble = BMPool.GetItem<BubbleHandler>("Bubble");
            bubble.transform.parent = board.transform;
            bubble.transform.localPosition = point;
            bubble.transform.localScale = Vector3.one * Coordinate.sizeX;
            bubble.name = "bubble";

            grid[currentLevel.bubbles[i].x, currentLevel.bubbles[i].y] = bubble;
            grid[currentLevel.bubbles[i].x, currentLevel.bubbles[i].y].SetData(currentLevel.bubbles[i], BubbleState.Stay);
        }
    }

    public void Init()
    {
        var screenSize = GetScreenSize();

        // Bubble width is the visible world width divided by the column count: 10 world units
        // across 10 columns gives 1. Rows are spaced at 0.866 of that width.
        var sizeX = screenSize.x / Coordinate.width; // 가로를 기준으로 본다.

        Coordinate.sizeX = 1.0f * sizeX;
        Coordinate.sizeY = 0.866f * sizeX;

        // Existing bubbles go back to the pool before grid is reallocated, so calling Init again
        // empties the board.
        if (grid != null)
        {
            for (int j = 0; j < Coordinate.width; j++)
            {
                for (int i = 0; i < 100; i++)
                {
                    if (grid[j, i] != null)
                    {
                        BMPool.Abandon(grid[j, i].gameObject);
                        grid[j, i] = null;
                    }
                }
            }
        }

        grid = new BubbleHandler[Coordinate.width, 100];

        // The brush resets to colour 0, type 0.
        currentBubble = new Data.Bubble();
        currentBubble.x = 0;
        currentBubble.y = 0;
        currentBubble.c = 0;
        currentBubble.t = 0;

        for (int i = 0; i < defaultBoards.Count; i++)
        {
            BMPool.Abandon(defaultBoards[i].gameObject);
        }

        defaultBoards.Clear();

        DefaultBoardMake();
    }

    /// <summary>
    /// Empties the board like Init but rebuilds nothing. Background cells are destroyed here rather
    /// than returned to the pool.
    /// </summary>
    public void Delete()
    {
        if (grid != null)
        {
            for (int j = 0; j < Coordinate.width; j++)
            {
                for (int i = 0; i < 100; i++)
                {
                    if (grid[j, i] != null)
                    {
                        BMPool.Abandon(grid[j, i].gameObject);
                        grid[j, i] = null;
                    }
                }
            }
        }

        for (int i = 0; i < defaultBoards.Count; i++)
        {
            Destroy(defaultBoards[i].gameObject);
        }

        defaultBoards.Clear();
    }

    /// <summary>
    /// Returns the world-space width and height the camera shows at its near clip plane; Init uses
    /// only the width.
    /// </summary>
    private Vector2 GetScreenSize()
    {
        var lowerLeft = viewCamera.ViewportToWorldPoint(new Vector3(0f, 0f, viewCamera.nearClipPlane));
        var upperRight = viewCamera.ViewportToWorldPoint(new Vector3(1f, 1f, viewCamera.nearClipPlane));
        return new Vector2(upperRight.x - lowerLeft.x, upperRight.y - lowerLeft.y);
    }

    private void OnMouseLeftDrag(Vector3 mousePosition)
    {
        // mouse to world 포지션~
        var mouseWorldPosition = viewCamera.ScreenToWorldPoint(mousePosition);

        // 매니져의 로컬포지션으로 변경
        var mouseCurrentPosition = board.transform.InverseTransformPoint(mouseWorldPosition);

        // The mouse is mapped into board-local space before conversion, so the board's scroll and
        // scale are taken into account. Cells off the grid are rejected, including the missing
        // last column of odd rows.
        var point = Coordinate.WorldToPuzzle(mouseCurrentPosition);

        if (point.x < 0 || point.x > Coordinate.width - 1)
            return;

        if (point.y < 0 || point.y >= 100)
            return;

        if (point.y % 2 == 1 && point.x > Coordinate.width - 2)
            return;

        Data.Bubble bubble = new Data.Bubble();
        bubble.x = point.x;
        bubble.y = point.y;
        bubble.c = currentBubble.c;
        bubble.t = currentBubble.t;

        // A type-0 brush on a type-0 bubble mixes the colours into a two-digit value, larger digit
        // first: existing 2 and brush 5 give 52. Brush colour 99, an already mixed colour above 9,
        // or the same colour leave the cell alone. Since a mixed colour is above 9, holding the
        // button over the cell cannot mix it again.
        if (bubble.t == 0 && grid[point.x, point.y] != null && grid[point.x, point.y].bubbleInfo.t == 0)
        {

            if (bubble.c == 99 || grid[point.x, point.y].bubbleInfo.c > 9)
                return;

            if (grid[point.x, point.y].bubbleInfo.c == bubble.c)
                return;

            if (grid[point.x, point.y].bubbleInfo.c > bubble.c)
                bubble.c = (grid[point.x, point.y].bubbleInfo.c * 10) + bubble.c;
            else
                bubble.c = (bubble.c * 10) + grid[point.x, point.y].bubbleInfo.c;

            grid[point.x, point.y].SetData(bubble, BubbleState.Stay);
        }
        else if (grid[point.x, point.y] == null)
        {
            // A type-1100 bubble needs a free ring around it. It is refused on the outer columns
            // and rows, in the last usable column of odd rows, or when any neighbour is occupied.
            if(bubble.t == 1100)
            {
                if (point.x < 1 || point.x > Coordinate.width - 2)
                    return;

                if (point.y < 1 || point.y >= 99)
                    return;

                if (point.y % 2 == 1 && point.x > Coordinate.width - 3)
                    return;

                var neighborPoints = Coordinate.GetNeighborPoints(new Point(point.x, point.y));
                for (int i = 0; i < neighborPoints.Count; i++)
                {
                    if (grid[neighborPoints[i].x, neighborPoints[i].y] != null)
                        return;
                }
            }

            var worldPoint = Coordinate.PuzzleToWorld(point.x, point.y);
            worldPoint.z = 0;
            var bubbleHandler = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
            bubbleHandler.transform.localPosition = worldPoint;
            bubbleHandler.transform.localScale = Vector3.one * Coordinate.sizeX;

            grid[point.x, point.y] = bubbleHandler;
            grid[point.x, point.y].SetData(bubble, BubbleState.Stay);

            // Every neighbour of a type-1100 bubble is filled with a type-1101, colour-0 bubble.
            // The eraser removes these only together with their centre.
            if (bubble.t == 1100)
            {
                var neighborPoints = Coordinate.GetNeighborPoints(new Point(point.x, point.y));
                for (int i = 0; i < neighborPoints.Count; i++)
                {
                    var neighborBubble = new Data.Bubble();
                    neighborBubble.x = neighborPoints[i].x;
                    neighborBubble.y = neighborPoints[i].y;
                    neighborBubble.c = 0;
                    neighborBubble.t = 1101;

                    var neighborWorldPoint = Coordinate.PuzzleToWorld(neighborBubble.x, neighborBubble.y);
                    neighborWorldPoint.z = 0;
                    var neighborHandler = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
                    neighborHandler.transform.localPosition = neighborWorldPoint;
                    neighborHandler.transform.localScale = Vector3.one * Coordinate.sizeX;

                    grid[neighborBubble.x, neighborBubble.y] = neighborHandler;
                    grid[neighborBubble.x, neighborBubble.y].SetData(neighborBubble, BubbleState.Stay);
                }
            }
        }
    }

    /// <summary>
    /// Erases the bubble under the mouse. Type-1101 cells are ignored when targeted directly, and
    /// erasing a type-1100 bubble also releases every occupied neighbour, so the whole group goes
    /// at once.
    /// </summary>
    private void OnMouseRightDrag(Vector3 mousePosition)
    {
        var mouseWorldPosition = viewCamera.ScreenToWorldPoint(mousePosition); // mouse to world 포지션~
        var mouseCurrentPosition = board.transform.InverseTransformPoint(mouseWorldPosition); // 매니져의 로컬포지션으로 변경

        var point = Coordinate.WorldToPuzzle(mouseCurrentPosition);

        if(point.x < 0 || point.x > Coordinate.width -1)
            return;

        if (point.y % 2 == 1 && point.x > Coordinate.width - 2)
            return;

        if (point.y < 0 || point.y >= 100)
            return;

        if (grid[point.x, point.y] != null && grid[point.x, point.y].bubbleInfo.t != 1101)
        {
            if (grid[point.x, point.y].bubbleInfo.t == 1100)
            {
                var neighborPoints = Coordinate.GetNeighborPoints(new Point(point.x, point.y));
                for (int i = 0; i < neighborPoints.Count; i++)
                {
                    if (grid[neighborPoints[i].x, neighborPoints[i].y] != null)
                    {
                        BMPool.Abandon(grid[neighborPoints[i].x, neighborPoints[i].y].gameObject);
                        grid[neighborPoints[i].x, neighborPoints[i].y] = null;
                    }
                }
            }

            BMPool.Abandon(grid[point.x, point.y].gameObject);
            grid[point.x, point.y] = null;
        }
    }

    /// <summary>
    /// Places one pooled "DefaultBoard" object per usable cell, row by row. On odd rows, the break
    /// skips the last column, matching the placement checks.
    /// </summary>
    void DefaultBoardMake()
    {
        for (int j = 0; j < 100; j++)
            for (int i = 0; i < Coordinate.width; i++)
            {
                if (j % 2 == 1 && i == Coordinate.width - 1)
                    break;

                var getPoint = Coordinate.PuzzleToWorld(i, j);
                getPoint.z = 0;

                var defaultBoard = BMPool.GetItem("DefaultBoard");

                defaultBoards.Add(defaultBoard);
                defaultBoards[defaultBoards.Count - 1].transform.parent = board.transform;
                defaultBoards[defaultBoards.Count - 1].transform.localPosition = getPoint;
                defaultBoards[defaultBoards.Count - 1].transform.localScale = Vector3.one * Coordinate.sizeX;
            }
    }

    /// <summary>
    /// Collects bubbleInfo from every occupied cell, including type-1101 cells. The order is row by
    /// row and left to right, which follows board position rather than placement order.
    /// </summary>
    public Data.Bubble[] GetBubbles()
    {
        List<Data.Bubble> bubbles = new List<Data.Bubble>();
        for (int j = 0; j < 100; j++)
            for (int i = 0; i < Coordinate.width; i++)
            {
                if (grid[i, j] != null)
                {
                    bubbles.Add(grid[i, j].bubbleInfo);
                }
            }

        return bubbles.ToArray();
    }
}
