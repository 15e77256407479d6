/*
 * Confirmation window that, on OK, closes itself, starts the main interface's ResetObject
 * coroutine with false and moves the given entity into the player's storage. The No button starts
 * ResetObject with true and then closes. Init supplies the entity: it opens the window and binds
 * OK to that entity. OnClose clears both buttons' listeners, so bindings from earlier shows do not
 * pile up.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using UnityEngine.UI;

public class UIMoveBuildingsInStorage : Mimenia.SDK.GUI.WindowBase
{
    [UnityEngine.SerializeField]
    protected Button okButton;

    [UnityEngine.SerializeField]
    protected Button noButton;

    [UnityEngine.SerializeField]
    protected Image houseIcon;

    public static void Show(EntityBase entity)
    {
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UIMoveBuildingsInStorage>().Init(entity);
    }

    public virtual void Init(EntityBase entity)
    {
        Open();
        houseIcon.sprite = entity.EntityData.icon;
        okButton.onClick.AddListener(() =>
        {
            OkButtonClick(entity);
        });
    }

    public virtual void OkButtonClick(EntityBase entity)
    {
        Close();
        StartCoroutine(UIMainInterface.MainInterface.ResetObject(false));
        Mimenia.SDK.Player.Current.Entities.AddEntityInStorage(entity);
    }

    public override void OnClose()
    {
        noButton.onClick.RemoveAllListeners();
        okButton.onClick.RemoveAllListeners();
        base.OnClose();
    }

    public override void OnOpen()
    {
        noButton.onClick.AddListener(() => 
        {
            StartCoroutine(UIMainInterface.MainInterface.ResetObject(true));
            Close();
        });
        base.OnOpen();
    }
}
