/*
 * Makes a content rect's height the child count times the grid cell height, with width zero; grid
 * spacing and padding are not counted. Start sets the size, and Update, in edit mode too, resets
 * it only when the child count has changed. Example: 5 children with cell height 80 give sizeDelta
 * (0, 400).
 */
using UnityEngine;
using UnityEngine.UI;

// set the size of the scroll rect content automatically based on the number of children
[ExecuteInEditMode]
public class TPGenericScrollableMenu : MonoBehaviour
{
    private GridLayoutGroup layoutElement;
    private RectTransform rectTransform;

    private int children;

    private void Start()
    {
        this.layoutElement = GetComponent<GridLayoutGroup>();
        this.rectTransform = GetComponent<RectTransform>();
        this.children = layoutElement.transform.childCount;
        this.rectTransform.sizeDelta = Vector2.up * this.children * this.layoutElement.cellSize.y;
    }

    private void Update()
    {
        if (this.children != this.layoutElement.transform.childCount)
        {
            this.children = this.layoutElement.transform.childCount;
            this.rectTransform.sizeDelta = Vector2.up * this.children * this.layoutElement.cellSize.y;
        }
    }
}
