/*
 * Makes sprites flash by giving the selected sprite renderers one shared flash material and
 * swinging its _FlashAmount between 0 and 0.45 every Duration seconds. Renderers come from this
 * object's children, or from its parent's children when there are none, and are optionally
 * filtered by tag. On destroy they get a newly created default-sprite material. Any failed load or
 * empty renderer set disables the component in Start, so Update does not run.
 */
using UnityEngine;
using System.Linq;
using FendaDex;

namespace Valroren.CityBuilding
{
	public class BlinkEffect : MonoBehaviour
	{
		private const string MATERIAL_SPRITES_DEFAULT_COLOR_FLASH = "Materials/Sprite-DefaultColorFlash";
		private const string MATERIAL_SPRITES_DEFAULT = "Sprites/Default";
		
		public float Duration = 1f;
		public Material FlashMaterial;
		public string FilterTag = string.Empty;

		private SpriteRenderer[] spriteRenderers;
		private Material defaultSpriteMaterial;
		private const float MIN_VALUE = 0f;
		private const float MAX_VALUE = 0.45f;
		
		private float minValue = MIN_VALUE;
		private float maxValue = MAX_VALUE;
		private float currentInterval = 0.0f;
		private bool invert = false;
		
		void Start()
		{
			// material is optional, loads the default one from Resources
			if(FlashMaterial == null)
			{
				FlashMaterial = Resources.Load<Material>(MATERIAL_SPRITES_DEFAULT_COLOR_FLASH);
				
				if(FlashMaterial == null)
				{
					FenleLix.LogError(string.Format("BlinkEffect: Could not load {0} material.", MATERIAL_SPRITES_DEFAULT_COLOR_FLASH));
					enabled = false;
					return;
				}
			}
			
			// load the default sprite material to be replaced when the effect ends
			defaultSpriteMaterial = new Material(Shader.Find(MATERIAL_SPRITES_DEFAULT));
			
			if(defaultSpriteMaterial == null)
			{
				FenleLix.LogError(string.Format("BlinkEffect: Could not load {0} material.", MATERIAL_SPRITES_DEFAULT));
				enabled = false;
				return;
			}
			
			// GetComponentsInChildren also includes this object itself.
			spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
			if(spriteRenderers == null || spriteRenderers.Length <= 0)
			{
				// The fallback searches the whole parent hierarchy, so sibling sprites can be
				// picked up.
				spriteRenderers = transform.parent.GetComponentsInChildren<SpriteRenderer>();
				if (spriteRenderers == null || spriteRenderers.Length <= 0)
				{
					enabled = false;
					return;
				}
			}
			
			if(!string.IsNullOrEmpty(FilterTag))
			{
				// Only renderers whose GameObject has exactly FilterTag are kept.
				spriteRenderers = spriteRenderers.Where(spriteRenderer => spriteRenderer.gameObject.CompareTag(FilterTag)).ToArray();
				
				if(spriteRenderers == null || spriteRenderers.Length <= 0)
				{
					enabled = false;
					return;
				}
			}
			
			foreach(var spriteRenderer in spriteRenderers)
			{
				// Using sharedMaterial lets the single SetFloat in Update drive every selected
				// renderer at once.
				spriteRenderer.sharedMaterial = FlashMaterial;
			}
		}
		
		private void OnDestroy()
		{
			// The list stays null when Start bailed out before collecting renderers.
			if (spriteRenderers == null)
				return;
			
			foreach(var spriteRenderer in spriteRenderers)
			{
				spriteRenderer.sharedMaterial = defaultSpriteMaterial;
			}
		}
		
		void Update()
		{
			// Example: with Duration 1 and currentInterval 0.5, Lerp(0, 0.45, 0.5) gives 0.225.
			// After one full Duration the bounds swap, so the next cycle runs from 0.45 down to 0.
			float interpolationVal = currentInterval / Duration;
			var newValue = Mathf.Lerp(minValue, maxValue, interpolationVal);
			FlashMaterial.SetFloat("_FlashAmount", newValue);
			currentInterval += Time.deltaTime;
			if(currentInterval >= Duration) {
				invert = !invert;
				minValue = !invert ? 0f : MAX_VALUE;
				maxValue = !invert ? MAX_VALUE : 0f;
				currentInterval = 0;
			}
		}
	}
} // NAMESPACE
