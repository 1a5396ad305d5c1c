/*
 * Stores a fixed table of tutorial prompts and looks one up by its num and step. Each Tutorial
 * record carries the popup style, sprite, title and message, arrow target and direction, finger,
 * mask and background flags, a point and a vertical position, all set through its single
 * constructor. GetTutorial scans the static table for the first record matching both keys and
 * returns null when none does.
 */
using UnityEngine;

public class TutorialInfo
{

    /// <summary>
    /// Plain data record; the constructor copies each argument into the field of the same name with
    /// no checks, so nulls or any enum value are stored as given.
    /// </summary>
    public class Tutorial
    {
        public int num;
        public int step;
        /// <summary>
        /// The table uses only "small" and "full"; "small" rows leave spriteName and title empty.
        /// </summary>
        public string popupType = "full";
        public string spriteName = "level_1";
        public string title = string.Empty;
        public string message = string.Empty;
        /// <summary>
        /// In "full" rows this is the string "null" except row (19, 5), which uses "lightning".
        /// </summary>
        public string arrowType = "none";
        public ArrowDirection arrowDirection = ArrowDirection.None;
        /// <summary>
        /// Only the "guide" and "guide2" rows, (1, 0) and (4, 0), set this true; they also leave
        /// isMask and isShowBg false.
        /// </summary>
        public bool isFinger = false;
        /// <summary>
        /// Every row in the table passes Point(0, 0).
        /// </summary>
        public Point point = new Point(1, 1);
        /// <summary>
        /// True in every "small" row other than the two guide rows, each with maskSize 2; "full"
        /// rows use false and 1.
        /// </summary>
        public bool isMask = false;
        public int maskSize = 1;
        public bool isShowBg = true;
        /// <summary>
        /// Table values are 5.5 for the guide rows, 2 for the other "small" rows and 0 for every
        /// "full" row.
        /// </summary>
        public float posY = 5.5f;

        public Tutorial(int _num, int _step, string _popupType, string _spriteName, string _title, string _message, string _arrowType, ArrowDirection _arrowDirection, bool _isFinger, 
            Point _point, bool _isMask, int _maskSize, bool _isShowBg, float _posY)
        {
            this.num = _num;
            this.step = _step;
            this.popupType = _popupType;
            this.spriteName = _spriteName;
            this.title = _title;
            this.message = _message;
            this.arrowType = _arrowType;
            this.arrowDirection = _arrowDirection;
            this.isFinger = _isFinger;
            this.point = _point;
            this.isMask = _isMask;
            this.maskSize = _maskSize;
            this.isShowBg = _isShowBg;
            this.posY = _posY;
        }
    }

    /// <summary>
    /// Twenty-three records, and each (num, step) pair appears once, so the first match GetTutorial
    /// finds is the only one; some nums have several steps, such as 12 with steps 0, 5 and 6.
    /// </summary>
    public static Tutorial[] tutorials = new Tutorial[] { new Tutorial(1, 0, "small", string.Empty, string.Empty, "Tap to pop bubbles!", "guide", ArrowDirection.None, true, new Point(0,0), false, 2, false, 5.5f),
            new Tutorial(2, 1, "small", string.Empty, string.Empty, "If you dropped 20+ bubbles,\nyou can get the bomb!", "fire", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(2, 2, "small", string.Empty, string.Empty, "The bomb explodes\nnearby bubbles!", "shooter", ArrowDirection.None, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(3, 0, "small", string.Empty, string.Empty, "Tap here to switch bubbles!", "switch", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(4, 0, "small", string.Empty, string.Empty, "Bounce off walls\nto pop the bubbles!", "guide2", ArrowDirection.None, true, new Point(0, 0), false, 2, false, 5.5f),

            new Tutorial(6, 3, "small", string.Empty, string.Empty, "If you made 7 combo,\nyou can get the beam shot!", "beam", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(6, 4, "small", string.Empty, string.Empty, "The beam shot blasts\neverything in its way", "shooter", ArrowDirection.None, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(7, 0, "full", "img_tuto_metal", "Check It!", "Metal Bubbles can't be popped.\nTry to drop it!", "null", ArrowDirection.None, false, new Point(0, 0), false, 1, true, 0f),
            new Tutorial(10, 0, "full", "img_tuto_duo", "Check It!", "Duo Bubbles can be popped\nwith 2 colors!", "null", ArrowDirection.None, false, new Point(0, 0), false, 1, true, 0f),

            new Tutorial(12, 0, "small", string.Empty, string.Empty, "New item, Rainbow is unlocked.\nUnlimited use on this level only.", "rainbow", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(12, 5, "full", "img_tuto_rainbow", "New item!", "Rainbow Bubbles can be\nmatched with any color!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(12, 6, "small", string.Empty, string.Empty, "Don't forget to use the item!", "rainbow", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),

            new Tutorial(17, 0, "full", "img_tuto_chain", "Check It!", "Chains can be unlocked\nwith the same color!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),

            new Tutorial(19, 0, "small", string.Empty, string.Empty, "New item, Lightning is unlocked.\nUnlimited use on this level only.", "lightning", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),
            new Tutorial(19, 5, "full", "img_tuto_lightning", "New item!", "Lightning Bubbles remove\na row of bubbles when popped!", "lightning", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(19, 6, "small", string.Empty, string.Empty, "Don't forget to use the item!", "lightning", ArrowDirection.Down, false, new Point(0, 0), true, 2, true, 2f),

            new Tutorial(49, 0, "full", "img_tuto_ice", "Check It!", "Pop bubbles next to\nFrozen Bubble to reveal\nbubbles of the same color!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(71, 0, "full", "img_tuto_spike", "Check It!", "Black holes suck unmatched\nbubbles that are shot close to it.", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(131, 0, "full", "img_tuto_morph", "Check It!", "Morph Bubbles change color\nevery move!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(221, 0, "full", "img_tuto_ghost", "Check It!", "When the ghosts are\ntransparent you can't match it!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(281, 0, "full", "img_tuto_cloud", "Check It!", "Clouds can hold up other\nbubbles. Hit them to drop\neverything they're touching!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(341, 0, "full", "img_tuto_wood", "Check It!", "Hit Wood Bubbles with\nany bubble to weaken\nand break it!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f),
            new Tutorial(401, 0, "full", "img_tuto_switchspike", "Check It!", "Check out the Switch black hole!\nIt becomes dangerously\nsucking every other shot!", "null", ArrowDirection.None, false, new Point(0,0), false, 1, true, 0f)};

    public static Tutorial GetTutorial(int _num, int _step)
    {
        Tutorial[] tt = TutorialInfo.tutorials;

        // FindIndex returns -1 when nothing matches, which yields null; e.g. GetTutorial(12, 5)
        // returns the "img_tuto_rainbow" row, while (5, 0) finds nothing.
        int idx = System.Array.FindIndex(tt,
                          item => item.num == _num && item.step == _step);

        if (idx >= 0)
        {
            return tt[idx];
        }
        return null;
    }

}
