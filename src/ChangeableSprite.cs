/*
 * Swaps the sprite shown by this object, optionally spawning the changeFx object at its position
 * first. The SpriteRenderer on this object is looked up once and cached; when there is none, the
 * first SpriteRenderer found in its children is used instead.
 */
using UnityEngine;
using FendaDex;

public class ChangeableSprite : MonoBehaviour 
{
    [UniqueIdentifierAttribute]
    public string uniqueId;
    public GameObject changeFx;

    protected SpriteRenderer _spriteRenderer;

    public SpriteRenderer spriteRenderer
    {
        get
        {
            if(_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public virtual void ChangeSpriteTo(Sprite sprite, bool showFX=false)
    {
        if(changeFx != null)
        {
            if(showFX)
            {
                var obj = TalriDor.InstanceManager.Instantiate(changeFx);
                obj.transform.position = this.transform.position;
            }
        }

        // The property lookup runs here, so the cached renderer is filled on the first sprite
        // change.
        if(spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
        }
        else
        {
            var renderer = GetComponentInChildren<SpriteRenderer>();
            renderer.sprite = sprite;
        }
    }
}
public class UniqueIdentifierAttribute : PropertyAttribute
{
    public UniqueIdentifierAttribute()
    {

    }
}
