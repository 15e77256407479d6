/*
 * Population hint: OnOpen calls Init, which starts LoadItem to fill the city name, the current and
 * maximum population, and an attention icon and text. The values are spread over frames by yields.
 * Attention is shown when the free room is less than a tenth of the limit.
 */
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UIHintInterface : WindowBase {

    [SerializeField] protected Text titleText;
    [SerializeField] RectTransform hintTransform;
    [SerializeField] Transform hintBG;
    [SerializeField] private Text currentCountText;
    [SerializeField] private Text maxCountText;
    [SerializeField] private Text attentionText;
    [SerializeField] SpriteToggle attentionImage;
    /// <summary>
    /// Set in Awake so other code can reach the hint without a lookup.
    /// </summary>
    public static UIHintInterface Instance;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void Init()
    {
        StartCoroutine(LoadItem());
    }
    

    protected IEnumerator LoadItem()
    {
        titleText.text = CityBillboard.Instance.CityName;
        titleText.enabled = true;
        yield return null;
        int current = Player.Current.Population.Value;
        int max = Player.Current.Population.Limit;
        currentCountText.text = current.ToString();
        maxCountText.text = max.ToString();
        yield return null;
   
        // Integer division sets the threshold: with max 250 the threshold is 25, so current 230
        // (free 20) shows attention and current 220 (free 30) does not.
        var attention = max - current < max / 10;
        attentionImage.Active = attention;
        attentionText.text = attention ? Language.Get("attention_text_people") : Language.Get("default_text_people");
    }

    public override void OnOpen()
    {
        Init();
    }

  
}
