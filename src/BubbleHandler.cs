/*
 * Renders one pooled bubble and plays its effects. SetData stores a Data.Bubble record, where t
 * holds the BubbleType as an int and c holds a color code, and it remembers the transform's
 * parent. DoDataExchange then releases whatever child objects the last setup created and picks a
 * per-type Set method, which sets sprite names and takes effect objects from BMPool. The
 * coroutines run pop, break, drop, clear, change and appear animations; every scoring one ends by
 * passing this handler and a score to its returnPoint callback. OnDisable finishes tweens and
 * resets visuals so a recycled instance starts blank.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;

public class BubbleHandler : BMRecycler
{
    /// <summary>
    /// Per-type position and scale tables; both hold entries only for Lightning, Beam, Rainbow and
    /// Fire.
    /// </summary>
    Dictionary<BubbleType, Vector3> _animatorPosition = new Dictionary<BubbleType, Vector3>()
    {
        {BubbleType.Lightning, new Vector3(-0.008f, -0.03f, -0.1f)},
        {BubbleType.Beam, new Vector3(-0.003f, -0.036f, -0.1f)},
        {BubbleType.Rainbow, new Vector3( 0.0f,  0.0f, -0.1f)},
        {BubbleType.Fire, new Vector3(-0.003f, -0.036f, -0.1f)}
    };
    Dictionary<BubbleType, Vector3> _animatorScale = new Dictionary<BubbleType, Vector3>()
    {
        {BubbleType.Lightning, new Vector3(1f, 1f, 1f)},
        {BubbleType.Beam, new Vector3(1f, 1f, 1f)},
        {BubbleType.Rainbow, new Vector3(1f, 1f, 1f)},
        {BubbleType.Fire, new Vector3(1f, 1f, 1f)}
    };

    /// <summary>
    /// Indexed by a color digit from 0 to 5. It is used for a single color c and for the ones digit
    /// of a two-color code.
    /// </summary>
    string[] bubbleName = { "bbl_red", "bbl_green", "bbl_blue", "bbl_orange", "bbl_pink", "bbl_sky" };
    /// <summary>
    /// Indexed by the tens digit of a two-color code; the matching sprite is drawn on sprite2 over
    /// the base color.
    /// </summary>
    string[] bubbleDuoName = { "bbl_red_duo", "bbl_green_duo", "bbl_blue_duo", "bbl_orange_duo", "bbl_pink_duo", "bbl_sky_duo" };
    string[] bubbleGhostName = { "bbl_ghost_red", "bbl_ghost_green", "bbl_ghost_blue", "bbl_ghost_orange", "bbl_ghost_pink", "bbl_ghost_sky" };
    /// <summary>
    /// Indexed directly by c, so only 0 to 2 are valid: 0 gives "bbl_wood03" and 2 gives
    /// "bbl_wood01".
    /// </summary>
    string[] bubbleWoodName = { "bbl_wood03", "bbl_wood02", "bbl_wood01" };

    /// <summary>
    /// Sprite names for types whose look does not depend on color. Looking up a type that has no
    /// entry throws KeyNotFoundException. SpikeEnable and SpikeDisable share one name; the bool
    /// passed to the blackhole tells them apart.
    /// </summary>
    Dictionary<BubbleType, string> _bubbleName = new Dictionary<BubbleType, string>()
    {
        {BubbleType.Carrot,"bbl_carrot"},
        {BubbleType.Metal, "bbl_metal"},
        {BubbleType.Ice, "bbl_ice"},
        {BubbleType.Spike, "bbl_spike"},
        {BubbleType.Morph, "bbl_morph"},
        {BubbleType.Lightning, "icon_lightning"},
        {BubbleType.Fire, "booster_bomb"},
        {BubbleType.Rainbow, "icon_rainbow"},
        {BubbleType.Beam, "icon_beam"},
        {BubbleType.Chain, "bbl_chain"},
        {BubbleType.Cloud, "bbl_cloud"},
        {BubbleType.SpikeEnable, "bbl_switchspike"},
        {BubbleType.SpikeDisable, "bbl_switchspike"},
        {BubbleType.Plus, "bbl_plus"},
        {BubbleType.Minus, "bbl_minus"},
        {BubbleType.Paint, "bbl_rainbow-paint"}
    };

    #region [Local Variable]
    /// <summary>
    /// Shared by every method. The CoChange coroutines rewrite t or c in place.
    /// </summary>
    public Data.Bubble bubbleInfo;
    /// <summary>
    /// SetData always resets this to Stay. CoAnimationMatch checks it for FireMatch, so any other
    /// value has to be set from outside this class.
    /// </summary>
    public BubbleState state;
    /// <summary>
    /// Set by SetSpike and used later by CoChangeSpikeBubble. The same object is also held in etc,
    /// and that is how it gets returned to the pool.
    /// </summary>
    private BlackholeHandler blackhole;
    private TailParticleHandler tailParticle;
    /// <summary>
    /// Captured in SetData. Effects spawn under parent or under parent.parent, so those calls need
    /// SetData to have run first.
    /// </summary>
    private Transform parent;
    [HideInInspector]
    public tk2dSpriteAnimator spriteAnimator;
    /// <summary>
    /// Only SetBeam fills this. InitAnimatorObj returns it to the pool unless GetAnimator has
    /// already taken it.
    /// </summary>
    public Animator animator;
    public tk2dSprite sprite;
    public tk2dSprite sprite2;
    public tk2dSprite bubbleIn;
    public IceShineHandler iceShine;
    public bool isComboBubble;
    public ParticleSystem smokeParticle;
    public ParticleSystem cloudDeathParticle;
    /// <summary>
    /// Holds the single extra pooled object for the current type, either a "Ready" effect or the
    /// spike blackhole. InitEtcObj abandons it on the next reset.
    /// </summary>
    public GameObject etc = null;
    /// <summary>
    /// Cached from BubbleScore.matchScore on every DoDataExchange, and read by all the pop
    /// coroutines.
    /// </summary>
    private int matchScore;
    /// <summary>
    /// Cached from BubbleScore.dropScore. CoAnimationDrop may overwrite it, with 50 or 0, before
    /// reporting it.
    /// </summary>
    public int dropScore;
    public float effectTime;
    #endregion

    /// <summary>
    /// Completes the tweens on the sprites and the transform before InitBubble resets them, so they
    /// land on their end values and cannot write over the reset afterwards. The cloud sequence
    /// loops forever, so it is also killed by the same id string CoCloudAnimation gives it.
    /// </summary>
    private void OnDisable()
    {
        HOTween.Complete(GetInstanceID().ToString() + "Cloud");
        HOTween.Kill(GetInstanceID().ToString() + "Cloud");
        HOTween.Complete(sprite);
        HOTween.Complete(sprite2);
        HOTween.Complete(bubbleIn);
        HOTween.Complete(transform);

        InitBubble();
        StopTail();
    }

    /// <summary>
    /// The _state argument only picks a one-time effect, Ice or Wood. The stored state is always
    /// set to Stay. The asserts report a problem but do not stop; the null check is what returns
    /// early.
    /// </summary>
    public void SetData(Bubble _bubbleInfo, BubbleState _state)
    {
        Debugger.Assert(_bubbleInfo != null, "BubbleHandler _bubbleInfo != null");
        Debugger.Assert(gameObject != null, string.Format("bubble is null", "(SetData)"));
        if (gameObject == null) { return; }

        // Remembered here because the later effect methods place their objects relative to this
        // parent and its parent.
        parent = transform.parent;

        bubbleInfo = _bubbleInfo;

        state = BubbleState.Stay;
        DoDataExchange();

        // Plays the crack effect as the bubble appears; Stay and other values play nothing extra.
        if (_state == BubbleState.Ice) { AnimationIce(); }
        else if (_state == BubbleState.Wood) { AnimationWood(); }
    }

    /// <summary>
    /// Public so a caller can re-render after changing bubbleInfo. It first clears every visual and
    /// child object, then the type chain below makes exactly one sprite setup. A type with no
    /// branch here must appear in _bubbleName, or the lookup in the else branch throws.
    /// </summary>
    public void DoDataExchange()
    {
        InitBubble();
        StopTail();

        if (bubbleInfo.t == (int)BubbleType.Melee) { SetNormal(); }
        else if (bubbleInfo.t == (int)BubbleType.Duo) { SetDuo(); }
        else if (bubbleInfo.t == (int)BubbleType.GhostRed || bubbleInfo.t == (int)BubbleType.GhostBlue) { SetGhost(); }
        else if (bubbleInfo.t == (int)BubbleType.Morph) { SetMorph(); }
        else if (bubbleInfo.t == (int)BubbleType.Plus) { SetPlus(); }
        else if (bubbleInfo.t == (int)BubbleType.Minus) { SetMinus(); }
        else if (bubbleInfo.t == (int)BubbleType.Paint) { SetPaint(); }
        else if (bubbleInfo.t == (int)BubbleType.Fire) { SetFire(); }
        else if (bubbleInfo.t == (int)BubbleType.Beam) { SetBeam(); }
        else if (bubbleInfo.t == (int)BubbleType.Lightning) { SetLightning(); }
        else if (bubbleInfo.t == (int)BubbleType.Rainbow) { SetRainbow(); }
        else if (bubbleInfo.t == (int)BubbleType.Wood) { SetWood(); }
        else if (bubbleInfo.t == (int)BubbleType.Cloud) { SetCloud(); }
        else if (bubbleInfo.t == (int)BubbleType.Chain) { SetChain(); }
        else if (bubbleInfo.t == (int)BubbleType.Spike) { SetSpike(true); }
        else if (bubbleInfo.t == (int)BubbleType.SpikeEnable) { SetSpike(true); }
        else if (bubbleInfo.t == (int)BubbleType.SpikeDisable) { SetSpike(false); }
        else
        {
            // Covers the plain types such as Carrot, Metal and Ice, which need only a fixed sprite
            // name.
            sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
            sprite.gameObject.SetActive(true);
        }

        // Both tables are keyed by type. Any type missing from either table throws
        // KeyNotFoundException here, after the visuals have already been set.
        matchScore = BubbleScore.matchScore[(BubbleType)bubbleInfo.t];
        dropScore = BubbleScore.dropScore[(BubbleType)bubbleInfo.t];
        effectTime = 0f;
    }

    /// <summary>
    /// Creates the shine only once. It sits 5 units back in world z from the bubble and stays until
    /// InitIceShineObj returns it to the pool.
    /// </summary>
    public void SetIceShine()
    {
        if (iceShine == null)
        {
            iceShine = BMPool.GetItem<IceShineHandler>("IceShine", transform);
            iceShine.transform.position = transform.position + Vector3.back * 5f;
        }
    }

    /// <summary>
    /// Resets everything a Set method or an effect may have changed: sprite state first, then each
    /// pooled or created child is released and its reference cleared.
    /// </summary>
    private void InitBubble()
    {
        InitBubbleInObj();
        InitSpriteObj();
        InitFireObj();
        InitIceShineObj();
        InitEtcObj();
        InitAnimatorObj();
    }

    private void InitEtcObj()
    {
        if (etc != null)
        {
            BMPool.Abandon(etc);
            etc = null;
        }
    }

    private void InitAnimatorObj()
    {
        if (animator != null)
        {
            BMPool.Abandon(animator.gameObject);
            animator = null;
        }
    }

    private void InitBubbleInObj()
    {
        Debugger.Assert(gameObject != null, string.Format("{0} bubble is null", "(InitBubbleInObj)"));
        bubbleIn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Colors go back to opaque white because the ghost and fade tweens change alpha. Scale goes
    /// back to one because the match tweens grow it to 1.5. Only sprite gets its local position
    /// reset, since Rainbow, Cloud and Chain move it 0.1 back.
    /// </summary>
    private void InitSpriteObj()
    {
        Debugger.Assert(gameObject != null, string.Format("{0} bubble is null", "(InitSpriteObj)"));
        sprite.color = new Color(1f, 1f, 1f, 1f);
        sprite2.color = new Color(1f, 1f, 1f, 1f);
        bubbleIn.color = new Color(1f, 1f, 1f, 1f);

        // Setting eulerAngles also clears the rotation the cloud loop leaves on sprite.
        sprite.transform.eulerAngles = new Vector3(0, 0, 0);
        sprite.transform.localScale = Vector3.one;
        sprite.transform.localPosition = Vector3.zero;

        sprite2.transform.eulerAngles = new Vector3(0, 0, 0);
        sprite2.transform.localScale = Vector3.one;

        bubbleIn.transform.eulerAngles = new Vector3(0, 0, 0);
        bubbleIn.transform.localScale = Vector3.one;

        // All three sprites end hidden, so each Set method must turn on the ones it uses.
        sprite.gameObject.SetActive(false);
        sprite2.gameObject.SetActive(false);
        bubbleIn.gameObject.SetActive(false);
    }

    private void InitFireObj()
    {
        Debugger.Assert(gameObject != null, string.Format("{0} bubble is null", "(InitFireObj)"));

        // The null check makes this a no-op when no sprite animator was attached.
        if (spriteAnimator != null)
        {
            UnityEngine.Object.Destroy(spriteAnimator.gameObject);
            spriteAnimator = null;
        }
    }

    private void InitIceShineObj()
    {
        Debugger.Assert(gameObject != null, string.Format("{0} bubble is null", "(InitIceShineObj)"));
        if (iceShine != null)
        {
            BMPool.Abandon(iceShine.gameObject);
            iceShine = null;
        }
    }

    /// <summary>
    /// Decodes c. Valid values are 0 to 5, 99, or two digits that are each 0 to 5. Example: c = 13
    /// gives base bubbleName[13 % 10] = "bbl_orange" and overlay bubbleDuoName[13 / 10] =
    /// "bbl_green_duo". c = 4 gives "bbl_pink" alone, and c = 99 gives "bubble_6".
    /// </summary>
    private void SetNormal()
    {
        if (bubbleInfo.c > 99)
        {
            // Only asserts. The sprite is still turned on below, showing whatever name it had
            // before.
            Debugger.Assert(false, "bubble color is not match - " + bubbleInfo.c);
        }
        else if (bubbleInfo.c == 99)
        {
            sprite.spriteName = string.Format("bubble_{0}", 6);
        }
        else if (bubbleInfo.c > 9)
        {
            sprite.spriteName = bubbleName[bubbleInfo.c % 10];
            sprite2.spriteName = bubbleDuoName[bubbleInfo.c / 10];
            sprite2.gameObject.SetActive(true);
        }
        else
        {
            sprite.spriteName = bubbleName[bubbleInfo.c];
        }
        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only code 99 is drawn, as a fixed pink base with an orange overlay. Any other code asserts
    /// and leaves both sprites hidden.
    /// </summary>
    private void SetDuo()
    {
        if (bubbleInfo.c == 99)
        {
            sprite.spriteName = "bbl_pink";
            sprite.gameObject.SetActive(true);
            sprite2.spriteName = "bbl_orange_duo";
            sprite2.gameObject.SetActive(true);
        }
        else
        {
            Debugger.Assert(false, "SetDuo color is error- " + bubbleInfo.c);
        }
    }

    /// <summary>
    /// Needs the animator that SetBeam creates; on any other type the field is null and this
    /// throws.
    /// </summary>
    public void PlayAnimator(string animatorName)
    {
        animator.Play(animatorName);
    }

    /// <summary>
    /// Hands the animator over to the caller and clears the field. After this, InitAnimatorObj will
    /// not return it to the pool.
    /// </summary>
    public Animator GetAnimator()
    {
        Animator ani = animator;
        animator = null;
        return ani;
    }

    private void SetLightning()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        // Vector3.back as a local position puts the effect one unit back in z. The same placement
        // is used for the rainbow and bomb effects.
        etc = BMPool.GetItem("ReadyShock", transform);
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;

    }

    private void SetBeam()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        // Kept in animator rather than etc, so GetAnimator and PlayAnimator can reach it.
        animator = BMPool.GetItem("BubbleBeam", transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;

        animator.Play("idle");
    }

    private void SetRainbow()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        // InitSpriteObj moves this back to zero on the next reset.
        sprite.transform.localPosition = Vector3.back * 0.1f;
        sprite.gameObject.SetActive(true);
        etc = BMPool.GetItem("ReadyRainbow", transform);
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    private void SetFire()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        etc = BMPool.GetItem("ReadyBomb", transform);
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// Code 99 uses a fixed "ghost" sprite; any other c must be 0 to 5. GhostRed is drawn opaque
    /// and GhostBlue partly transparent. CoChangeGhostBubble tweens between these same two alpha
    /// values.
    /// </summary>
    private void SetGhost()
    {
        if (bubbleInfo.c == 99)
        {
            sprite.spriteName = "ghost";
        }
        else
        {
            sprite.spriteName = bubbleGhostName[bubbleInfo.c];
        }

        if (bubbleInfo.t == (int)BubbleType.GhostRed)
        {
            sprite.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            sprite.color = new Color(1f, 1f, 1f, 0.47058824f);
        }
        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// The inner color is drawn on bubbleIn and the type's frame on sprite. SetPlus, SetMinus and
    /// SetPaint follow the same pattern.
    /// </summary>
    private void SetMorph()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }


        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    private void SetPlus()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }


        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    private void SetMinus()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }


        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    private void SetPaint()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }

        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike the color types, there is no 99 case here; c must be 0 to 2.
    /// </summary>
    private void SetWood()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = bubbleWoodName[bubbleInfo.c];
    }

    /// <summary>
    /// The looping sway starts after a random delay. OnDisable stops it through the sequence id.
    /// </summary>
    private void SetCloud()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.transform.localPosition = Vector3.back * 0.1f;
        StartCoroutine(CoCloudAnimation());
    }

    private void SetChain()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.transform.localPosition = Vector3.back * 0.1f;

        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }
        // The inner color is shrunk to 0.95 in x and y; InitSpriteObj sets it back to one.
        bubbleIn.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
    }

    /// <summary>
    /// The blackhole is stored in both blackhole and etc, so InitEtcObj can return it to the pool.
    /// It sits at local z +0.1, the opposite side from the other effects.
    /// </summary>
    private void SetSpike(bool isActive)
    {
        blackhole = BMPool.GetItem<BlackholeHandler>("BlackHole", transform);
        blackhole.SetSprite(_bubbleName[(BubbleType)bubbleInfo.t], isActive);
        etc = blackhole.gameObject;
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.forward * 0.1f;
    }

    /// <summary>
    /// Parented to the bubble's parent rather than to the bubble, and placed 5 units back in world
    /// z. It needs parent from SetData.
    /// </summary>
    public void AnimationIce()
    {
        IceCrackerHandler iceCracker = BMPool.GetItem<IceCrackerHandler>("IceCracker", parent.transform);
        iceCracker.transform.position = transform.position + Vector3.back * 5f;
        iceCracker.Play();
        BMSoundHelper.Play("bubble_ice", false);
    }

    /// <summary>
    /// Waits offsetTime, plays a sound when soundIndex &gt; 0, and moves 5 units back. It then
    /// picks an effect: Paint gets its own effect, Plus and Minus spawn a PlusMinus marker, and
    /// every other type scales its sprites to 1.5 over 0.11 s and spawns a burn, ice or match
    /// effect. The score is reported after the scale time.
    /// </summary>
    public IEnumerator CoAnimationMatch(BubbleType hitType, float offsetTime, int soundIndex, bool isScore, int matchColor, Action<BubbleHandler, int> returnPoint)
    {
        // Finishes any tween tagged with the GameObject's instance id, so an earlier move ends at
        // its target before the pop starts.
        HOTween.Complete(gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        if (soundIndex > 0)
        {
            BMSoundHelper.Play("bubble_pop1", false);
        }
        transform.position = transform.position + Vector3.back * 5f;

        if (bubbleInfo.t == (int)BubbleType.Paint)
        {
            PaintMatchEffectHandler paintMatchEffect = BMPool.GetItem<PaintMatchEffectHandler>("PaintMatchEffect", transform);
            paintMatchEffect.transform.localPosition = Vector3.zero + Vector3.back * 1f;
            paintMatchEffect.StartAnimation();
        }
        else if (bubbleInfo.t == (int)BubbleType.Minus || bubbleInfo.t == (int)BubbleType.Plus)
        {
            // Placed under the grandparent, 50 back and 0.5 up, relative to the bubble's world
            // position.
            PlusMinusHandler plusMinus = BMPool.GetItem<PlusMinusHandler>("PlusMinus", parent.transform.parent);
            plusMinus.transform.position = transform.position + Vector3.back * 50f + Vector3.up * 0.5f;
            plusMinus.SetData(bubbleInfo.t);
        }
        else
        {
            Sequence seq = new Sequence();
            seq.Insert(0, HOTween.To(sprite.transform, 0.11f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
            seq.Insert(0, HOTween.To(sprite2.transform, 0.11f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
            seq.Insert(0, HOTween.To(bubbleIn.transform, 0.11f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
            seq.Play();

            if (transform == null)
            {
                Debug.Log("this.transform == null");
            }

            if (state == BubbleState.FireMatch)
            {
                BurningSmallHandler burning = BMPool.GetItem<BurningSmallHandler>("BurningSmall", transform.parent);
                burning.transform.position = transform.position + Vector3.back * 20f;
                burning.transform.localScale = Vector3.one * 0.3f;
                burning.Play();
            }
            else if (bubbleInfo.t == (int)BubbleType.Ice)
            {
                AnimationIce();
            }
            else
            {
                MatchAnimationHandler matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", transform.parent);
                matchAnimation.transform.position = transform.position + Vector3.back * 1f;
                switch (hitType)
                {
                    case BubbleType.Rainbow:
                        {
                            matchAnimation.StartRainbowAnimation();
                        }
                        break;
                    case BubbleType.Lightning:
                    case BubbleType.Beam:
                        {
                            // For Lightning and Beam hits, the color comes from the bubble itself
                            // rather than the caller. For example, c = 24 gives 24 % 10 = 4. The
                            // default case uses the caller's matchColor unchanged. Types that are
                            // not color types use 0 in both cases.
                            if (Coordinate.PC.IsColorType(bubbleInfo.t))
                            {
                                matchColor = bubbleInfo.c % 10;
                                matchAnimation.StartAnimation(matchColor);
                            }
                            else
                            {
                                matchAnimation.StartAnimation(0);
                            }
                        }
                        break;
                    default:
                        {
                            if (Coordinate.PC.IsColorType(bubbleInfo.t))
                            {
                                matchAnimation.StartAnimation(matchColor);
                            }
                            else
                            {
                                matchAnimation.StartAnimation(0);
                            }
                        }
                        break;
                }

            }
        }

        // Matches the 0.11 s length of the scale tweens above.
        yield return new WaitForSeconds(0.11f);

        // Reports 0 unless isScore is set and the cached score is positive. The popup appears only
        // in the scoring case.
        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            if (this != null)
            {
                BubbleScoreHandler bubbleScore = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
                bubbleScore.transform.position = transform.position + Vector3.back * 50f;
                bubbleScore.SetData(score + string.Empty);
            }
        }
        else
        {
            score = 0;
        }

        // Waits for the end of the frame so the callback runs after this frame's rendering.
        yield return new WaitForEndOfFrame();

        // A null callback is skipped.
        returnPoint?.Invoke(this, score);
    }

    /// <summary>
    /// Hides the cloud sprite and instantiates a new copy of the death particle under the
    /// grandparent, not a pooled one. It waits 0.5 s before scoring, using the same score rule as
    /// CoAnimationMatch.
    /// </summary>
    public IEnumerator CoAnimationCloud(float offsetTime, Point point, int soundIndex, bool isScore, Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(gameObject.GetInstanceID().ToString());
        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        var cloudDeath = UnityEngine.Object.Instantiate(cloudDeathParticle);
        cloudDeath.transform.parent = this.parent.transform.parent;
        cloudDeath.transform.position = this.transform.position + Vector3.back * 5f;
        if (soundIndex > 0)
        {
            BMSoundHelper.Play("bubble_pop1", false);
        }

        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler bubbleScore = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
            bubbleScore.transform.position = transform.position + Vector3.back * 50f;
            bubbleScore.SetData(score + string.Empty);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, score);
    }

    /// <summary>
    /// Used both when a bubble arrives in the Wood state and when a wood bubble breaks. It needs
    /// parent from SetData.
    /// </summary>
    public void AnimationWood()
    {
        WoodCrashHandler woodCrash = BMPool.GetItem<WoodCrashHandler>("WoodCrash", parent.transform);
        woodCrash.transform.position = transform.position + Vector3.back * 5f;
        woodCrash.Play(true);
    }

    /// <summary>
    /// Unlike the cloud and chain versions, this one scores in the same frame as the break effect,
    /// with no wait in between.
    /// </summary>
    public IEnumerator CoAnimationWood(float offsetTime, Point point, int soundIndex, bool isScore, Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(gameObject.GetInstanceID().ToString());
        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        AnimationWood();

        if (soundIndex > 0)
        {
            BMSoundHelper.Play("bubble_pop1", false);
        }

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler bubbleScore =
                BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
            bubbleScore.transform.position = transform.position + Vector3.back * 50f;
            bubbleScore.SetData(score + string.Empty);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, score);
    }

    public void AnimationIron()
    {
        IronCrashHandler ironCrash = BMPool.GetItem<IronCrashHandler>("IronCrash", parent.transform);
        ironCrash.transform.position = transform.position + Vector3.back * 5f;
        ironCrash.Play();
    }

    /// <summary>
    /// Same flow as CoAnimationWood, except it plays no sound, and soundIndex is not read.
    /// </summary>
    public IEnumerator CoAnimationIron(float offsetTime, Point point, int soundIndex, bool isScore, Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(gameObject.GetInstanceID().ToString());
        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        AnimationIron();

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler bubbleScore =
                BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
            bubbleScore.transform.position = transform.position + Vector3.back * 50f;
            bubbleScore.SetData(score + string.Empty);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, score);
    }

    //체인
    public IEnumerator CoAnimationChain(float offsetTime, Point point, int soundIndex, bool isScore,
        Action<BubbleHandler, int> returnPoint)
    {
        // Hides the chain sprite, plays the cracker effect under parent, then waits 0.5 s before
        // the usual score step.
        HOTween.Complete(gameObject.GetInstanceID().ToString());
        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        ChainCrackerHandler effect = BMPool.GetItem<ChainCrackerHandler>("ChainCracker", parent.transform);
        effect.transform.position = transform.position + Vector3.back * 5f;
        effect.Play();

        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler bubbleScore =
                BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
            bubbleScore.transform.position = transform.position + Vector3.back * 50f;
            bubbleScore.SetData(score + string.Empty);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, score);
    }

    /// <summary>
    /// Returns the value cached by the last DoDataExchange.
    /// </summary>
    public int GetPopScore()
    {
        return matchScore;
    }

    /// <summary>
    /// offsetTime is waited twice, before the effect and again after it. Lightning also adds 0.3 s.
    /// Example: with offset 0.2, Lightning starts its scale tween at 0.2 + 0.3 + 0.2 = 0.7 s and
    /// scores 0.11 s later. sprite2 is not scaled here.
    /// </summary>
    public IEnumerator CoAnimationSpecialMatch(float offsetTime, Point point, bool isScore, Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(gameObject.GetInstanceID().ToString());
        yield return new WaitForSeconds(offsetTime);

        if (bubbleInfo.t == (int)BubbleType.Lightning)
        {
            BMSoundHelper.Play("bubble_lightning", false);
            LightningFullHandler lightningFull = BMPool.GetItem<LightningFullHandler>("LightningFull", transform.parent);
            Vector3 position = transform.position;
            // Both effects are placed at a fixed world z of -20, whatever the bubble's depth.
            position.z = -20f;
            lightningFull.transform.position = position;
            // Keeps the y and z just placed but moves the local x to 0, so the bolt lines up with
            // the parent's x origin.
            lightningFull.transform.localPosition = new Vector3(0, lightningFull.transform.localPosition.y, lightningFull.transform.localPosition.z);
            lightningFull.Play();

            yield return new WaitForSeconds(0.3f);
        }
        else if (bubbleInfo.t == (int)BubbleType.Fire)
        {
            BMSoundHelper.Play("bubble_fire", false);
            BurningBigHandler burning = BMPool.GetItem<BurningBigHandler>("BurningBig", transform.parent);
            Vector3 position = transform.position;
            position.z = -20f;
            burning.transform.position = position;
            burning.Play();
        }

        yield return new WaitForSeconds(offsetTime);

        transform.position = transform.position + Vector3.back * 5f;

        Sequence seq = new Sequence();
        seq.Insert(0, HOTween.To(sprite.transform, 0.11f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
        seq.Insert(0, HOTween.To(bubbleIn.transform, 0.11f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
        // The fire sprite animator joins the scale tween only when one exists.
        if (spriteAnimator != null)
        {
            seq.Insert(0, HOTween.To(spriteAnimator.transform, 0.11f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
        }
        seq.Play();

        yield return new WaitForSeconds(0.11f);

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler bubbleScore = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
            bubbleScore.transform.position = transform.position + Vector3.back * 50f;
            bubbleScore.SetData(score + string.Empty);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, score);
    }

    public void AnimationDrop(float offsetTime, float animationTime, Vector3 position1, Vector3 position2, Point point, Action<BubbleHandler, int> returnPoint)
    {
        // Runs the drop on this component, so the coroutine stops if the object is disabled.
        StartCoroutine(CoAnimationDrop(offsetTime, animationTime, position1, position2, point, returnPoint));
    }

    /// <summary>
    /// Kills, rather than completes, tweens with this id, so the bubble falls from wherever it
    /// currently is. The path passes a midpoint 0.5 below the start. Example: start (0,3,0) and end
    /// (2,-4,0) give a midpoint at (1,2.5,0), followed linearly with an ease-in.
    /// </summary>
    public IEnumerator CoAnimationDrop(float offsetTime, float animationTime, Vector3 position1, Vector3 position2, Point point, Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Kill(gameObject.GetInstanceID().ToString());
        yield return new WaitForSeconds(offsetTime);

        DropAnimationHandler dropAnimation = BMPool.GetItem<DropAnimationHandler>("DropAnimation", transform.parent);
        dropAnimation.transform.position = transform.position;
        dropAnimation.StartAnimation();

        Vector3[] path = new Vector3[3];
        path[0] = position1;
        path[1] = new Vector3((position1.x + position2.x) / 2, position1.y - (0.5f), position1.z);
        path[2] = position2;

        Sequence seq = new Sequence();

        TweenParms parms = new TweenParms().Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, PathType.Linear)).Ease(EaseType.EaseInSine)
            .OnComplete(() =>
            {
                // 도착
            });

        seq.Insert(0, HOTween.To(transform, animationTime, parms));
        seq.Play();

        yield return new WaitForSeconds(animationTime);

        BMSoundHelper.Play("bubble_fall", false);
        // Returns the beam animator before the fade; etc effects stay attached.
        InitAnimatorObj();

        FadeOut(sprite, 0.3f);
        FadeOut(bubbleIn, 0.3f);
        FadeOut(sprite2, 0.3f);

        // Covers the 0.3 s fade plus a small margin.
        yield return new WaitForSeconds(0.41f);

        if (dropScore > 0)
        {
            BubbleScoreHandler bubbleScore = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
            bubbleScore.transform.position = transform.position + Vector3.back * 50f;
            // A two-color normal bubble overrides the table value with 50. Because this writes the
            // field, GetDropScore returns 50 afterwards. A table value of 0 or below stores and
            // reports 0.
            if (bubbleInfo.t == (int)BubbleType.Melee && bubbleInfo.c > 9)
            {
                dropScore = 50;
            }
            bubbleScore.SetData(dropScore + string.Empty);
        }
        else
        {
            dropScore = 0;
        }

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, dropScore);
    }

    /// <summary>
    /// Tweens to transparent white, so any tint is also forced to white as alpha falls.
    /// </summary>
    private void FadeOut(tk2dSprite _sprite, float duration)
    {
        HOTween.To(_sprite, duration, "color", new Color(1f, 1f, 1f, 0f));
    }

    /// <summary>
    /// Copies the list so the caller's list is not changed, then picks new colors that avoid the
    /// current ones while enough choices remain. A single color stays single and a pair stays a
    /// pair. An empty list makes the index lookup throw.
    /// </summary>
    public IEnumerator CoChangePaintBubble(float offsetTime, List<int> _colors)
    {
        List<int> colors = new List<int>(_colors);

        yield return new WaitForSeconds(offsetTime);

        int c1 = bubbleInfo.c / 10;
        int c2 = bubbleInfo.c % 10;

        if (bubbleInfo.c > 9)
        {
            // Trace for c = 13 with colors [0,1,2,3,4]: c1 = 1 and c2 = 3, and 1 is removed. If 4
            // is picked for c1 it is removed too, giving [0,2,3]. Removing 3 leaves [0,2]. If 0 is
            // picked, 0 > 4 is false, so c becomes 40.
            if (colors.Count > 2) { colors.Remove(c1); }
            c1 = colors[UnityEngine.Random.Range(0, colors.Count)];
            colors.Remove(c1);
        }

        // With one color left it is not removed, so the same color can come back.
        if (colors.Count > 1) { colors.Remove(c2); }
        c2 = colors[UnityEngine.Random.Range(0, colors.Count)];

        if (bubbleInfo.c < 10) { bubbleInfo.c = c2; }
        else
        {
            // Puts the larger digit in the tens place, so a pair always has the same code
            // whichever digit was picked first.
            if (c2 > c1)
            {
                bubbleInfo.c = c2 * 10 + c1;
            }
            else
            {
                bubbleInfo.c = c1 * 10 + c2;
            }
        }

        // Redraws with the new code; SetNormal leaves sprite2 on for a pair.
        SetNormal();
    }

    /// <summary>
    /// c changes at once, before the delay, so game logic sees the new color while the old one is
    /// still drawn. The inner sprite shrinks to zero over 0.2 s, swaps name, then grows back over
    /// 0.1 s. color must be 0 to 5.
    /// </summary>
    public IEnumerator CoChangeMorphBubble(float offsetTime, int color)
    {
        bubbleInfo.c = color;

        yield return new WaitForSeconds(offsetTime);

        HOTween.To(bubbleIn.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));

        yield return new WaitForSeconds(0.2f);

        bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        HOTween.To(bubbleIn.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one));
    }

    /// <summary>
    /// Toggles between SpikeEnable and SpikeDisable and updates the blackhole from SetSpike. A
    /// plain Spike bubble is not changed.
    /// </summary>
    public IEnumerator CoChangeSpikeBubble(float offsetTime)
    {
        yield return new WaitForSeconds(offsetTime);

        if (bubbleInfo.t == (int)BubbleType.SpikeEnable)
        {
            bubbleInfo.t = (int)BubbleType.SpikeDisable;
            blackhole.SetEffect(_bubbleName[(BubbleType)bubbleInfo.t], false);
        }
        else if (bubbleInfo.t == (int)BubbleType.SpikeDisable)
        {
            bubbleInfo.t = (int)BubbleType.SpikeEnable;
            blackhole.SetEffect(_bubbleName[(BubbleType)bubbleInfo.t], true);
        }
    }

    /// <summary>
    /// The type flips at once; the alpha change follows after the delay. The alpha snaps to the old
    /// value first, so the 0.3 s tween always runs its full range.
    /// </summary>
    public IEnumerator CoChangeGhostBubble(float offsetTime)
    {
        if (bubbleInfo.t == (int)BubbleType.GhostRed)
        {
            bubbleInfo.t = (int)BubbleType.GhostBlue;
            yield return new WaitForSeconds(offsetTime);

            sprite.color = new Color(1f, 1f, 1f, 1f);
            HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.47058824f)));
        }
        else if (bubbleInfo.t == (int)BubbleType.GhostBlue)
        {
            bubbleInfo.t = (int)BubbleType.GhostRed;
            yield return new WaitForSeconds(offsetTime);

            sprite.color = new Color(1f, 1f, 1f, 0.47058824f);
            HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        }
    }

    public int GetDropScore() { return dropScore; }

    /// <summary>
    /// Flies to a random local point (x from -5 to 5, y from 4 to 7, z -7) over 0.7 s, fades, pops
    /// and shows a score. The callback arrives after about 1.2 s. Charging bubbles are worth 2500
    /// and all others 500, and the popup and callback use the same test.
    /// </summary>
    public IEnumerator CoClearAnimation(int soundIndex, int clearIndex, Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(gameObject.GetInstanceID().ToString());

        Sequence seq = new Sequence();
        float time = 0.7f;
        Vector3 dest = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(4f, 7f), -7f);
        seq.Insert(0, HOTween.To(gameObject.transform, time, new TweenParms().Prop("localPosition", dest)));
        seq.Play();

        yield return new WaitForSeconds(time);

        FadeOut(sprite, 0.1f);
        FadeOut(sprite2, 0.1f);

        // Random.Range with int arguments excludes its upper bound, so the suffix runs from 1 to
        // 6.
        BMSoundHelper.Play(string.Format("clear_bubbles{0}", UnityEngine.Random.Range(1, 7)), false);
        MatchAnimationHandler matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", transform.parent);
        matchAnimation.transform.position = transform.position + Vector3.back * 1f;
        // Passes the whole c value as the color.
        matchAnimation.StartAnimation(bubbleInfo.c);

        yield return new WaitForSeconds(0.15f);

        BubbleScoreHandler score = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", parent.transform.parent);
        score.transform.position = transform.position + Vector3.back * 50f;
        if (Coordinate.PC.IsChargingBubble(bubbleInfo.t))
        {
            score.SetData(2500 + string.Empty);
        }
        else
        {
            score.SetData(500 + string.Empty);
        }

        yield return new WaitForSeconds(0.35f);

        yield return new WaitForEndOfFrame();

        returnPoint?.Invoke(this, Coordinate.PC.IsChargingBubble(bubbleInfo.t) ? 2500 : 500);
    }

    /// <summary>
    /// Starts at 0.1 and grows over 0.3 s to Coordinate.sizeX times scale. For example, scale 2
    /// targets twice sizeX. EaseOutBack briefly overshoots the target before settling.
    /// </summary>
    public IEnumerator CoAppearBubble(Action callback, float scale = 1)
    {
        transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale",
            Vector3.one * Coordinate.sizeX * scale).Ease(EaseType.EaseOutBack));

        yield return new WaitForSeconds(0.3f);
        callback?.Invoke();
    }

    public IEnumerator CoDisappearBubble(Action callback)
    {
        HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.1f, 0.1f, 0.1f)));
        yield return new WaitForSeconds(0.3f);
        // Called without a null check, unlike CoAppearBubble, so the callback must not be null.
        callback();
    }

    public void PlaySmoke()
    {
        // Instantiates a new copy rather than taking one from the pool, and parents it to this
        // bubble 5 units back.
        ParticleSystem smoke = UnityEngine.Object.Instantiate(smokeParticle);
        smoke.transform.parent = this.transform;
        smoke.transform.localPosition = Vector3.zero + Vector3.back * 5f;
        smoke.Play();
    }

    /// <summary>
    /// Waits one frame and then a random 0.1 to 1.2 s, so clouds created together do not sway in
    /// step. Each 2.4 s loop rotates from +5 to -5 degrees and back. Each half also squashes y to
    /// 0.9 and back in 0.6 s steps. It loops until OnDisable kills the id.
    /// </summary>
    private IEnumerator CoCloudAnimation()
    {
        yield return null;

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 1.2f));

        sprite.transform.localRotation = Quaternion.Euler(0f, 0f, 5f);

        Sequence seq = new Sequence(new SequenceParms().Id(this.GetInstanceID().ToString() + "Cloud").Loops(-1, LoopType.Restart));
        seq.Insert(0f, HOTween.To(sprite.transform, 1.2f, new TweenParms().Prop("localRotation", Quaternion.Euler(0f, 0f, -5f)).Ease(EaseType.EaseInOutQuad)));
        seq.Insert(1.2f, HOTween.To(sprite.transform, 1.2f, new TweenParms().Prop("localRotation", Quaternion.Euler(0f, 0f, 5f)).Ease(EaseType.EaseInOutQuad)));

        seq.Insert(0f, HOTween.To(sprite.transform, 0.6f, new TweenParms().Prop("localScale", new Vector3(1f, 0.9f, 1f))));
        seq.Insert(0.6f, HOTween.To(sprite.transform, 0.6f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));

        seq.Insert(1.2f, HOTween.To(sprite.transform, 0.6f, new TweenParms().Prop("localScale", new Vector3(1f, 0.9f, 1f))));
        seq.Insert(1.8f, HOTween.To(sprite.transform, 0.6f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));

        seq.Play();
    }

    /// <summary>
    /// Reuses an existing tail and clears its particles on each call.
    /// </summary>
    public void StartTail()
    {
        if (tailParticle == null)
        {
            tailParticle = BMPool.GetItem<TailParticleHandler>("Tail", transform);
            tailParticle.transform.localPosition = new Vector3(0f, 0f, 0.1f);
            tailParticle.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        tailParticle.Clear();
    }

    public bool HasTail()
    {
        return tailParticle != null;
    }

    /// <summary>
    /// Returns the tail to the pool and clears the field, so HasTail becomes false and StartTail
    /// will fetch a new one.
    /// </summary>
    public void StopTail()
    {
        if (tailParticle != null)
        {
            BMPool.Abandon(tailParticle.gameObject);
            tailParticle = null;
        }
    }


    /// <summary>
    /// Grows a new tail to twice its size over 0.5 s. When a tail already exists, the call does
    /// nothing: no growth and no Clear.
    /// </summary>
    public void StartShooterComboTail()
    {
        if (tailParticle == null)
        {
            tailParticle = BMPool.GetItem<TailParticleHandler>("Tail", transform);
            tailParticle.transform.localPosition = new Vector3(0f, 0f, 0.1f);
            tailParticle.transform.localScale = new Vector3(1f, 1f, 1f);

            HOTween.To(tailParticle.transform, 0.5f, "localScale", new Vector3(2, 2, 2));
        }
    }
}
