/*
 * A toggle that shows its on state through the pressed color or pressed sprite of its own
 * transition, and that starts at defaulValue. Start records the original sprite as the off sprite;
 * the value-change listener and the start-up switch then apply the same on/off choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class TPToggleButton : Toggle
{
    public bool defaulValue;
    private Sprite normalSprite;

    protected override void Start()
    {
        base.Start();
        // targetGraphic must be an Image, or this cast throws.
        this.normalSprite = ((Image)this.targetGraphic).sprite;
        this.onValueChanged.AddListener(delegate (bool value)
        {
            switch (this.transition)
            {
                case Transition.ColorTint:
                    this.image.color = isOn ? this.colors.pressedColor : this.colors.normalColor;
                    break;
                case Transition.SpriteSwap:
                    this.image.sprite = isOn ? this.spriteState.pressedSprite : this.normalSprite;
                    break;
            }
        });

        // Setting isOn fires the listener only when the value changes, so the switch below applies
        // the visuals even when defaulValue equals the current state.
        this.isOn = this.defaulValue;
        switch (this.transition)
        {
            case Transition.ColorTint:
                this.image.color = isOn ? this.colors.pressedColor : this.colors.normalColor;
                break;
            case Transition.SpriteSwap:
                this.image.sprite = isOn ? this.spriteState.pressedSprite : this.normalSprite;
                break;
        }
    }
}
