/*
 * Shows one production-queue slot in one of three looks: empty, holding a job icon, or locked with
 * a purchase price. OpenSlot sets the locked or open look, while Empty and the two Init methods
 * switch between the empty text and the icon. Scale toggles a 1.2x enlargement of the icon through
 * a tween that is reset on every enable.
 */
using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.UI;

public class TaskItem : MonoBehaviour
{
    [SerializeField]
    private Text emptyText;
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Button speedUpButton;
    [SerializeField]
    private TweenScale iconScaleTweener;
    public bool open = true;
    public EntityJob CurrentJob { get; private set; }
    private bool empty = true;
    private bool max = false;
    /// <summary>
    /// A slot stays visible when it is open or has a price. For example, OpenSlot(false, 0) hides
    /// it, and OpenSlot(false, 50) shows it with a buy button labelled 50.
    /// </summary>
    public void OpenSlot(bool active, int price = 0)
    {
        gameObject.SetActive(active || price > 0);
        open = active;
        if(speedUpButton != null)
        {
            // Cleared on every call, so no earlier click handler survives a new OpenSlot.
            speedUpButton.onClick.RemoveAllListeners();
            
            speedUpButton.transform.parent.gameObject.SetActive(!active && price > 0);
            buttonText.text = price.ToString();
        }
        emptyText.gameObject.SetActive(active);
    }

    public bool Empty
    {
        get { return empty; }

        // Any assignment clears CurrentJob, even an assignment of false, so callers must set Empty
        // before CurrentJob, as InitCurrentJob does.
        set 
        {
            CurrentJob = null;
            empty = value; 
            emptyText.gameObject.SetActive(value); 
            image.transform.parent.gameObject.SetActive(!value);
        }
    }

    public void InitCurrentJob(EntityJob currentJob)
    {
        Empty = false;
        CurrentJob = currentJob;
        image.sprite = ItemDatabase.instance[currentJob.ID].icon;
        MinIcon();
    }

    public void InitNextJobs(int id)
    {
        Empty = false;
        image.sprite = ItemDatabase.instance[id].icon;
        MinIcon();
    }

    private void OnEnable()
    {
        ScaleTweenerSettings();
    }
    public void Scale(bool scale)
    {
        if (scale)
        {
            MaximazeIcon();
        }
        else
        {
            MinIcon();
        }
    }

    protected void MaximazeIcon()
    {
        // The max flag turns repeated Scale(true) or Scale(false) calls into no-ops instead of
        // restarting the tween.
        if (max) return;

        max = true;
        iconScaleTweener.PlayForward();
    }

    protected void MinIcon()
    {

        if (!max) return;
        max = false;

        iconScaleTweener.PlayReverse();

    }

    /// <summary>
    /// Runs on every enable: it resets max and rewinds the tween to normal size so the flag and the
    /// icon agree.
    /// </summary>
    private void ScaleTweenerSettings()
    {
        max = false;
        iconScaleTweener.method = UITweener.Method.EaseInOut;
        iconScaleTweener.duration = 0.15f;
        iconScaleTweener.from = Vector3.one;
        iconScaleTweener.to = Vector3.one * 1.2f;
        iconScaleTweener.ResetToBeginning();
        iconScaleTweener.PlayReverse();
    }
}
