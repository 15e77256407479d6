/*
 * Shows one sub-category header with its icon and next and previous buttons, forwarding clicks to
 * the actions given to Init.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ShopSubCategoryItem : MonoBehaviour
{
    [SerializeField]
    Button next;
    [SerializeField]
    Button prev;
    [SerializeField]
    Image image;
    [SerializeField]
    Image mask;

    Action onClickNext;
    Action onClickPrev;

    public Button Next
    {
        get
        {
            return next;
        }
    }
    public Button Prev
    {
        get
        {
            return prev;
        }
    }
    /// <summary>
    /// Listeners are added on enable and all are removed on disable, so enabling again does not
    /// stack duplicates.
    /// </summary>
    void OnEnable()
    {
        next.onClick.AddListener(OnClickNext);
        prev.onClick.AddListener(OnClickPrev);
    }
    void OnDisable()
    {
        next.onClick.RemoveAllListeners();
        prev.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Only stores the actions; the buttons read them at click time, so Init may run before or
    /// after enabling.
    /// </summary>
    public void Init(Sprite Icon, Action nextClick, Action prevClick)
    {
        image.sprite = Icon;
        this.onClickNext = nextClick;
        this.onClickPrev = prevClick;
    }
    /// <summary>
    /// Passing true activates both this object and mask; false deactivates both.
    /// </summary>
    public void ElementsActive(bool hide)
    {
        gameObject.SetActive(hide);
        mask.gameObject.SetActive(hide);
    }
    void OnClickPrev()
    {
        if (onClickPrev != null)
        {
            onClickPrev();
        }
    }
    void OnClickNext()
    {

        if (onClickNext != null)
        {
            onClickNext();
        }
    }

}
