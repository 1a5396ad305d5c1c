/*
 * Shows one tutorial step as either a small message bubble or a full panel, optionally with a
 * spotlight mask, a pointing arrow and an animated finger placed over a target object.
 * OnEnterPopup reads the step, the scene camera and the target from its parameter. It converts the
 * target into camera-local coordinates and positions every element from that point. The guide
 * finger modes follow curved paths, and while one runs, Update passes the finger position to
 * Coordinate.PC each frame. Close requests are ignored until OnDidEnterPopup sets isCloseable, and
 * OnLeavePopup kills the arrow and finger tweens by id.
 */
using UnityEngine;

using System;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;

using PriveLio;

public class TutorialPopupHandler : MonoBehaviour,IPopupWnd,IHandlerBase
{
    [SerializeField]tk2dCamera cam;
    [SerializeField]GameObject curtain;

    public GameObject small;
    public GameObject smallBg;
    public BoxCollider smallBtnBoxCollider;
    public TMPro.TextMeshPro smallMessage;

    public GameObject full;
    public TMPro.TextMeshPro fullTitle;
    public TMPro.TextMeshPro fullMessage;
    public tk2dSprite fullSprite;
    public tk2dSprite fullBeamBg;

    public GameObject maskRoot;
    public GameObject mask;

    public GameObject arrow;
    public GameObject arrowImg;
    public GameObject finger;
    public GameObject fingerImg;

    public GameObject curtainBg;

    public GameObject smallBtnDown;
    public GameObject smallBtnClick;

    public PopupAnimation popupAnimation;

    private TutorialInfo.Tutorial tutorial;
    /// <summary>
    /// Camera-local position of the target. It is only assigned when a target is passed, so a null
    /// target leaves the previous value in use for the mask, arrow and finger.
    /// </summary>
    private Vector3 tutorialPosition;
    private UnityEngine.Camera sceneCamera;

    /// <summary>
    /// isGuide marks a running guide path; Update and every close path check it.
    /// </summary>
    private bool isGuide;
    private bool isCloseable;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        // Expects an object array holding the TutorialInfo.Tutorial step, the scene
        // UnityEngine.Camera and the target GameObject, which may be null.
        object[] args = (object[])param;

        tutorial = (TutorialInfo.Tutorial)args[0];

        arrow.gameObject.SetActive(false);
        finger.gameObject.SetActive(false);

        //마스크 사이즈는 1일때 기본 사이즈 2
        maskRoot.gameObject.SetActive(false);
        // Example: maskSize 1.5 gives a local scale of 3.
        mask.transform.localScale = Vector3.one * 2f * tutorial.maskSize;

        isGuide = false;
        // Reset on every entry so that input is blocked until OnDidEnterPopup, even when the
        // handler is reused.
        isCloseable = false;

        Coordinate.PC.DirectionActive(false);

        if(tutorial.popupType.Equals("small"))
        {
            full.SetActive(false);
            small.SetActive(true);

            smallMessage.text = tutorial.message;

            smallBtnBoxCollider.gameObject.transform.localPosition = new Vector3(0,0,0);
            smallBtnBoxCollider.size = new Vector3(30.0f, 30.0f, 1.0f);

            smallBg.transform.localPosition = new Vector3(0,tutorial.posY,-1);
            //버튼 범위 설정

            if (tutorial.arrowType == "guide2")
            {
                // The guide2 step always shows the click variant of the button. Other steps show
                // the click variant when the background is shown and the down variant otherwise.
                smallBtnDown.SetActive(false);
                smallBtnClick.SetActive(true);
            }
            else
            {
                smallBtnDown.SetActive(!tutorial.isShowBg);
                smallBtnClick.SetActive(tutorial.isShowBg);
            }
        }
        else if(tutorial.popupType.Equals("full"))
        {
            full.SetActive(true);
            small.SetActive(false);

            fullTitle.text = tutorial.title;
            fullMessage.text = tutorial.message;

            fullSprite.spriteName = tutorial.spriteName;

            if (tutorial.spriteName == "img_tuto_beam")
            {
                fullBeamBg.gameObject.SetActive(true);
            }
            else
            {
                fullBeamBg.gameObject.SetActive(false);
            }


        }

        sceneCamera = (UnityEngine.Camera)args[1];
        GameObject target = (GameObject)args[2];

        if(target != null)
        {
            // InverseTransformPoint gives the target's position in the scene camera's local space.
            // Its x and y are then used as local positions for the mask, arrow and finger.
            tutorialPosition = sceneCamera.transform.InverseTransformPoint(target.transform.position);
        }


        if(tutorial.isMask == true)
        {
            maskRoot.SetActive(true);
            maskRoot.gameObject.transform.localPosition = new Vector3(tutorialPosition.x,tutorialPosition.y,0);
        }

        if(tutorial.isShowBg)
        {
            // With a background, the popup slides up over 0.3 seconds when closing; without one,
            // it closes with no direction.
            popupAnimation.CloseDirection = DIRECTION.UP;
            popupAnimation.CloseDuration = 0.3f;
        }
        else
            popupAnimation.CloseDirection = DIRECTION.NONE;

        curtainBg.SetActive(tutorial.isShowBg);

        if(tutorial.arrowType.Equals("none"))
            StopArrow();
        else
            StartArrow(tutorial.arrowDirection);

        // guide and guide2 replace the pulsing finger with a moving path; any other arrow type
        // with isFinger set uses the pulse.
        if(tutorial.isFinger == true)
        {
            if (tutorial.arrowType.Equals("guide"))
                AnimateGuide();
            else if(tutorial.arrowType.Equals("guide2"))
                AnimateGuide2();
            else
                StartFinger();
        }
        else
            StopFinger();
    }

    public void OnDidEnterPopup()
    {
        isCloseable = true;
    }

    public void OnLeavePopup()
    {
        StopArrow();
        StopFinger();
    }

    private void StartArrow(ArrowDirection direction = ArrowDirection.Up)
    {
        arrow.gameObject.SetActive(true);

        arrow.transform.localPosition = new Vector3(tutorialPosition.x,tutorialPosition.y,-10);

        // Position is set before the direction check. None hides the arrow and returns before any
        // tween starts, and any unlisted direction keeps the rotation from the previous call.
        if (direction.Equals(ArrowDirection.None))
        {
            arrow.gameObject.SetActive(false);
            return;
        }
        else if (direction.Equals(ArrowDirection.Up))
            arrow.transform.eulerAngles = new Vector3(0, 0, 0);
        else if (direction.Equals(ArrowDirection.Down))
            arrow.transform.eulerAngles = new Vector3(0,0,180);
        else if (direction.Equals(ArrowDirection.RightUp))
            arrow.transform.eulerAngles = new Vector3(0, 0, 315);
        else if (direction.Equals(ArrowDirection.RightDown))
            arrow.transform.eulerAngles = new Vector3(0, 0, 225);
        else if(direction.Equals(ArrowDirection.Left))
            arrow.transform.eulerAngles = new Vector3(0, 0, 90);

        // Resetting arrowImg before building the tween fixes the bob range at y -2.5 to -1.5 each
        // time, even if an earlier loop was killed mid-way.
        arrowImg.transform.localPosition = new Vector3(0, -2.5f, 0);

        // The id lets StopArrow kill this endless back-and-forth loop without holding a reference.
        Sequence sequence = new Sequence(new SequenceParms().Loops(-1).Id("StartArrowAnimation").Loops(-1, LoopType.Yoyo));

		sequence.Insert(0, HOTween.To(arrowImg.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0,arrowImg.transform.localPosition.y+1,arrowImg.transform.localPosition.z)).Ease(EaseType.Linear)));

		sequence.Play();
    }

    private void StopArrow()
    {
        arrow.gameObject.SetActive(false);
        HOTween.Kill("StartArrowAnimation");
    }

    private void StartFinger()
    {
        finger.gameObject.SetActive(true);

        finger.transform.localPosition = new Vector3(tutorialPosition.x, tutorialPosition.y, -10);

        fingerImg.transform.localScale = Vector3.one;

        // Shares its id with the guide paths, so StopFinger stops whichever finger animation is
        // running.
        Sequence sequence = new Sequence(new SequenceParms().Loops(-1).Id("StartFingerAnimation").Loops(-1, LoopType.Yoyo));

        sequence.Insert(0, HOTween.To(fingerImg.transform, 0.5f, new TweenParms().Prop("localScale",Vector3.one * 0.8f).Ease(EaseType.Linear)));

        sequence.Play();
    }

    private void AnimateGuide()
    {
        isGuide = true;

        // The points form an arc above the target: left (-3,3), top (0,4), right (3,3). The path
        // goes there and back in 3 seconds, then repeats.
        Vector3 pos1 = tutorialPosition + new Vector3(-3f,3f,-10);
        Vector3 pos2 = tutorialPosition + new Vector3(0,4f,-10);
        Vector3 pos3 = tutorialPosition + new Vector3(3f,3f,-10);

        finger.SetActive(true);

        finger.transform.localPosition = pos1;

        fingerImg.transform.localScale = Vector3.one;

        Vector3[] wayPoints = new Vector3[5];
        wayPoints[0] = pos1;
        wayPoints[1] = pos2;
        wayPoints[2] = pos3;
        wayPoints[3] = pos2;
        wayPoints[4] = pos1;

        Sequence sequence = new Sequence(new SequenceParms().Loops(-1).Id("StartFingerAnimation"));

        TweenParms tweenParms = new TweenParms().
            Prop("localPosition", new PlugVector3Path(wayPoints, PathType.Curved)).
            Ease(EaseType.Linear);

        sequence.Insert(0, HOTween.To(finger.transform, 3f, tweenParms));

        sequence.Play();
    }


    private void AnimateGuide2()
    {
        isGuide = true;

        // A vertical stroke one unit right of the target, from 2 above down to 2 below and back,
        // taking 4 seconds per loop.
        Vector3 pos1 = tutorialPosition + new Vector3(1f, 2f, -10);
        Vector3 pos2 = tutorialPosition + new Vector3(1f, 0f, -10);
        Vector3 pos3 = tutorialPosition + new Vector3(1f, -2f, -10);

        finger.SetActive(true);

        finger.transform.localPosition = pos1;

        fingerImg.transform.localScale = Vector3.one;

        Vector3[] wayPoints = new Vector3[5];
        wayPoints[0] = pos1;
        wayPoints[1] = pos2;
        wayPoints[2] = pos3;
        wayPoints[3] = pos2;
        wayPoints[4] = pos1;

        Sequence sequence = new Sequence(new SequenceParms().Loops(-1).Id("StartFingerAnimation"));

        TweenParms tweenParms = new TweenParms().
            Prop("localPosition", new PlugVector3Path(wayPoints, PathType.Curved)).
            Ease(EaseType.Linear);

        sequence.Insert(0, HOTween.To(finger.transform, 4f, tweenParms));

        sequence.Play();
    }

    void Update()
    {
        if(isGuide == true)
        {
            // Passes the finger's current local position each frame while a guide path runs.
            Coordinate.PC.TutorialGuide(finger.transform.localPosition);
        }
    }

    private void StopFinger()
    {
        finger.gameObject.SetActive(false);
        HOTween.Kill("StartFingerAnimation");
    }

    void Close()
    {
        // Ignores the call until the entry animation has finished.
        if (!isCloseable)
            return;

        if(isGuide == true)
        {
            isGuide = false;
            // Clears isGuide so Update stops passing positions, and calls DirectionActive(false)
            // as on entry.
            Coordinate.PC.DirectionActive(false);
        }
        
        Scene.ClosePopup("TutorialPopup");
    }

    void Close2()
    {
        if (!isCloseable)
            return;

        // Same as Close, plus the button sound.
        BMSoundHelper.Play("common_button", false);

        if (isGuide == true)
        {
            isGuide = false;
            Coordinate.PC.DirectionActive(false);
        }

        Scene.ClosePopup("TutorialPopup");
    }

    void OnEscape()
    {
        // Escape uses the same guard and guide cleanup as Close, without a sound.
        if (!isCloseable)
            return;

        if (isGuide == true)
        {
            isGuide = false;
            Coordinate.PC.DirectionActive(false);
        }

        Scene.ClosePopup("TutorialPopup");
    }
}
