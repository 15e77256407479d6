/*
 * Hint window for a decoration's bonus. Open with an entity opens the window and, only if that
 * succeeds, fills a single description row with the bonus icon and percentage. OnOpen places the
 * hint next to the mouse, using the main interface canvas taken in Awake to convert screen points.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDecorHint : WindowBase {

    [SerializeField] protected Text titleText;
	
    [SerializeField] protected RectTransform hintTransform;
    [SerializeField] Transform hintBG;
    [SerializeField] protected GUIList componentsItems;
    private Canvas _myCanvas;

    public override void OnOpen()
    {
        SetPosition();
    }
    
    /// <summary>
    /// Returns false without filling anything when the base Open fails.
    /// </summary>
    public override bool Open(EntityBase _entity)
    {
        if (Open())
        {
            Init(_entity);
            return true;
        }
        return false;
    }
       
    public override void OnClose()
    {
		componentsItems.Clear();
        base.OnClose();
    }

    /// <summary>
    /// The entity is cast to EntityDecoration, so any other entity type throws here.
    /// </summary>
    private void Init(EntityBase _entity)
    {
        EntityDecoration decoration = (EntityDecoration)_entity;

        float bonusValue;
        Icons bonusImage;

        // A positive coin bonus wins; otherwise the goods bonus is shown, even when it is zero.
        if (decoration.CoinBonus > 0)
        {
            bonusValue = decoration.CoinBonus;
            bonusImage = Icons.coinIcon;
        }
        else
        {
            bonusValue = decoration.GoodsBonus;
            bonusImage = Icons.goodsIcon;
        }

     
        // Converts the fraction to a whole percent, e.g. 0.156 becomes 16.
        int value = Mathf.RoundToInt(bonusValue * 100);

        titleText.enabled = false;
        componentsItems.Clear();
        // Only one row, at index 0, is used after clearing the list.
        ShopItemDescriptionPrefab elem = componentsItems.getElement(0, true) as ShopItemDescriptionPrefab;
        elem.Init(bonusImage, value);
    }

    protected override void Awake()
    {
        _myCanvas = UIMainInterface.MainInterface.myCanvas;
        base.Awake();
    }

    /// <summary>
    /// Converts the mouse position into canvas space, then into a world point. The pivot puts the
    /// hint on the side with room: with a hint 300 wide and the mouse at x 200, 200 &lt; 340
    /// selects pivot x -0.25, which places the hint to the right of the cursor; otherwise pivot x
    /// 1.25 places it to the left.
    /// </summary>
    public void SetPosition()
    {
        var canvasRect = _myCanvas.transform as RectTransform;

        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition,_myCanvas.worldCamera,out localPoint);
        localPoint = _myCanvas.transform.TransformPoint(localPoint);

        var hintWidth = hintBG.GetComponent<RectTransform>().rect.width;
        if (Input.mousePosition.x < hintWidth + 40f)
        {
            hintTransform.pivot = new Vector2(-0.25f, 0.5f);
        }
        else
        {
            hintTransform.pivot = new Vector2(1.25f, 0.5f);
        }

        hintTransform.transform.localPosition = localPoint;
    }
}
