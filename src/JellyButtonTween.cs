/*
 * Gives a tk2d UI button a springy press. On down it scales to a pressed size and on up it returns
 * to the rest size, using an elastic HOTween, or instantly when tweenDuration is zero or less.
 * FENCY scales this object's tk2d sprite through its scale property, and CHILD scales the assigned
 * target Transform. The rest scale is captured once in Awake. OnEnable and OnDisable subscribe and
 * unsubscribe the down and up handlers.
 */
using UnityEngine;
using Holoville.HOTween;

public class JellyButtonTween : tk2dUIBaseItemControl
{	
    private const string TWEEN_KEY = "BUTTON_TWEEN_";
    public enum TWEEN_MODE
    { 
        FENCY,
        CHILD
    }
    
    public TWEEN_MODE mode;
	
    /// <summary>
    /// Chooses the pressed multiplier: onDownScale when set, onUpScale otherwise.
    /// </summary>
    public bool isDownScale;

    public float onDownScale = 0.9f;
    public float onUpScale = 1.1f;
    public float tweenDuration = 1.3f;
    /// <summary>
    /// Direction of the last tween. It starts true, so an up before any down tweens nothing.
    /// </summary>
    private bool isTweeningUp = true;

    [SerializeField]
    private bool useOnReleaseInsteadOfOnUp = false;
    public bool UseOnReleaseInsteadOfOnUp { get { return useOnReleaseInsteadOfOnUp; } }

    /// <summary>
    /// Set while a tween started here is running, so TweenButton can finish it before starting the
    /// opposite one.
    /// </summary>
    private bool internalTweenInProgress = false;

    public Transform target;
    private Vector3 targetUpScale;
    private tk2dBaseSprite targetSprite;

    void Awake()
    {
        InitData();
    }

    void OnEnable()
    {
        if (uiItem)
        {
            uiItem.OnDown += ButtonDown;
            if (useOnReleaseInsteadOfOnUp)
            {
                uiItem.OnRelease += ButtonUp;
            }
            else
            {
                uiItem.OnUp += ButtonUp;
            }
        }
        internalTweenInProgress = false;
        isTweeningUp = true;
        // Resets to the rest scale, so a button disabled mid-press comes back unpressed.
        SetUpScale();
    }

    void OnDisable()
    {
        if (uiItem)
        {
            uiItem.OnDown -= ButtonDown;
            if (useOnReleaseInsteadOfOnUp)
            {
                uiItem.OnRelease -= ButtonUp;
            }
            else
            {
                uiItem.OnUp -= ButtonUp;
            }
        }
    }

    private void ButtonDown()
    {
        if (tweenDuration <= 0)
        {
            if (isDownScale)
            {
                SetDownScale();
            }
            else
            {
                SetUpScale();
            }
        }
        else
        {
            // The start scale is set before tweening. With isDownScale the tween starts from rest,
            // otherwise from the onDownScale size, then runs to rest × pressScale.
            if (isDownScale)
            {
                SetUpScale();
            }
            else
            {
                SetDownScale();
            }
            TweenButton(false);
            internalTweenInProgress = true;
        }
    }

    private void ButtonUp()
    {
        if (tweenDuration <= 0)
        {
            if (isDownScale)
            {
                SetUpScale();
            }
            else
            {
                SetUpScale();
            }
        }
        else
        {
            TweenButton(true);
            internalTweenInProgress = true;
        }
    }

    private void TweenButton(bool forUp)
    {
        // Ignores a repeat in the same direction, such as a second down with no up between.
        if (isTweeningUp == forUp)
        {
            return;
        }
        if (internalTweenInProgress)
        {
            // Complete, unlike Kill, snaps the running tween to its end scale before the new one
            // starts. Both directions share the ID TWEEN_KEY plus the object name.
            HOTween.Complete(TWEEN_KEY + gameObject.name);
        }
        isTweeningUp = forUp;
        Vector3 targetScale = Vector3.zero;
   
        float pressScale = isDownScale ? onDownScale : onUpScale ;
        // With a rest scale of 1, the pressed target is 0.9 when isDownScale is set and 1.1
        // otherwise. Release always targets the rest scale.
        targetScale = (forUp) ? targetUpScale : (targetUpScale * (pressScale));

        TweenParms tp = new TweenParms().Id(TWEEN_KEY + gameObject.name)
            .Ease(EaseType.EaseOutElastic,1.2f,0.15f)
            .OnComplete(OnCompleteTween);
        switch (mode)
        {
            case TWEEN_MODE.FENCY:
                tp.Prop("scale", targetScale);
                HOTween.To(targetSprite, tweenDuration, tp);
                break;
            case TWEEN_MODE.CHILD:
                tp.Prop("localScale", targetScale);
                HOTween.To(target, tweenDuration, tp);
                break;
        }
        
    }

    private void OnCompleteTween()
    {
        internalTweenInProgress = false;
    }

    public void InternalSetUseOnReleaseInsteadOfOnUp(bool state)
    {
        useOnReleaseInsteadOfOnUp = state;
    }

    private void SetUpScale()
    {
        switch (mode)
        {
            case TWEEN_MODE.FENCY:
                targetSprite.scale = targetUpScale;
                break;
            case TWEEN_MODE.CHILD:
                target.localScale = targetUpScale;
                break;
        }
    }

    private void SetDownScale()
    {
        switch (mode)
        {
            case TWEEN_MODE.FENCY:
                targetSprite.scale = targetUpScale* (onDownScale);
                break;
            case TWEEN_MODE.CHILD:
                target.localScale = targetUpScale * (onDownScale);
                break;
        }
    }

    /// <summary>
    /// Must run before any Set*Scale call, since those read targetUpScale and targetSprite. CHILD
    /// mode needs target assigned in the Inspector.
    /// </summary>
    private void InitData()
    {
        switch (mode)
        {
            case TWEEN_MODE.FENCY:
                targetSprite = transform.GetComponent<tk2dBaseSprite>();
                targetUpScale = targetSprite.scale;
                break;
            case TWEEN_MODE.CHILD:
                targetUpScale = target.localScale;
                break;
        }
    }
}
