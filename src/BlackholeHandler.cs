/*
 * Switches a pooled blackhole visual between two looks: an active one with full opacity, the
 * effect object shown and rotation running, and a dimmed inactive one. SetSprite applies the state
 * at once. SetEffect starts from the opposite opacity and tweens to the new one over 0.3 seconds.
 */
using UnityEngine;
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;


public class BlackholeHandler : BMRecycler
{
    public tk2dSprite sprite;
    public ShineRotate rotate;
    public GameObject effect;

    public void SetSprite(string _spriteName, bool isActive)
    {
        sprite.spriteName = _spriteName;

        if (isActive)
        {
            effect.SetActive(true);
            rotate.enabled = true;
            sprite.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            effect.SetActive(false);
            rotate.enabled = false;
            // The inactive state uses this reduced alpha, and SetEffect tweens to and from the
            // same value.
            sprite.color = new Color(1f, 1f, 1f, 0.47058824f);
        }
    }

    public void SetEffect(string _spriteName, bool isActive)
    {
        sprite.spriteName = _spriteName;

        if(isActive)
        {
            effect.SetActive(true);
            rotate.enabled = true;

            sprite.color = new Color(1f, 1f, 1f, 0.47058824f);
           
            HOTween.To(sprite, 0.3f, "color", new Color(1f, 1f, 1f, 1f));
        }
        else
        {
            effect.SetActive(false);
            rotate.enabled = false;

            sprite.color = new Color(1f, 1f, 1f, 1f);
            HOTween.To(sprite, 0.3f, "color", new Color(1f, 1f, 1f, 0.47058824f));
        }
    }
}
