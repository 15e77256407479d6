/*
 * A popup saying more people are needed, in two variants: one for lacking workers and one for
 * reaching the population cap. Show closes the shop and asks the main interface to wait half a
 * second and until windows are clear, then runs InitWork or InitMax. Each of these opens the shop
 * on a house category, opens this window, and fills its localized texts and its images.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;

public class NeedPeopleMessages : WindowBase {

    private const string MaxPeopleTitleLocale = "maxPeopleLocale";
    private const string MaxPeopleTextLocale = "maxPeopleTextLocale";
    private const string WorkPeopleTitleLocale = "workPeopleLocale";
    private const string WorkPeopleTextLocale = "workPeopleTextLocale";

    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button okButton;

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text desText;

    [SerializeField]
    private Image peopleImage;

    [SerializeField]
    private Image houseImage;
    /// <summary>
    /// Index 0 is used by the cap variant and index 1 by the workers variant.
    /// </summary>
    [SerializeField]
    private Sprite[] houseSprite = new Sprite[2];

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public static NeedPeopleMessages Instance
    {
        get;
        set;
    }

    public void InitWork()
    {
        ShopWindow.Show(EntityCategory.House);
        this.Open();
        titleText.text = Language.Get(WorkPeopleTitleLocale);
        desText.text = Language.Get(WorkPeopleTextLocale);
        peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
        houseImage.sprite = houseSprite[1];
    }

    public void InitMax()
    {
        ShopWindow.Show(EntityCategory.ExtraHouse);
        this.Open();
        titleText.text = Language.Get(MaxPeopleTitleLocale);
        desText.text = Language.Get(MaxPeopleTextLocale);
        peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople);
        houseImage.sprite = houseSprite[0];
        
    }

    public void Show(bool max)
    {
        WindowBase.Close<ShopWindow>();

        if(max)
            UIMainInterface.MainInterface.WaitCloseWindows(InitMax, 0.5f);
        else
            UIMainInterface.MainInterface.WaitCloseWindows(InitWork, 0.5f);
    }

    public override void OnOpen()
    {
        // Listeners are added on each open and all are removed in OnClose, so repeated opens do
        // not stack close handlers.
        okButton.onClick.AddListener(() => { this.Close(false); });
        closeButton.onClick.AddListener(() => { this.Close(false); });

        base.OnOpen();
    }

    public override void OnClose()
    {
        okButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        base.OnClose();
    }
}
