/*
 * The friends window. The Facebook button group is hidden when the player is logged in. The add
 * button sends an app request, or asks the player to log in first. One FriendsIcon is filled for
 * each entry in SocialManager.friends. While the window is open it listens for a change of active
 * player and closes when that player is not the current one.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Random = UnityEngine.Random;

public class UIFriendsInterface : WindowBase {
    [SerializeField] private Button closeButton;
    [SerializeField] private Button facebookButton;
    [SerializeField] private Button addButton;
    [SerializeField] private GUIList friendsList;

    private void Init() {
        if (SocialManager.facebookLoggedIn)
            facebookButton.transform.parent.gameObject.SetActive(false);
        else facebookButton.transform.parent.gameObject.SetActive(true);
        // When the player is not logged in, the button hides only through the login callback,
        // after a successful login.
        facebookButton.onClick.AddListener(() => {
            if (SocialManager.facebookLoggedIn)
                facebookButton.gameObject.SetActive(false);
            else SocialManager.FacebookLogin(() => facebookButton.gameObject.SetActive(false));
        });
        // When the player is not logged in, the login runs with no follow-up, so a second click is
        // needed to send the request.
        addButton.onClick.AddListener(() => {
            if (SocialManager.facebookLoggedIn)
                SocialManager.AppRequest();
            else SocialManager.FacebookLogin(null);
        });
        List<SocialManager.SocialData> friends = SocialManager.friends;
        var count = 0;
        // Cells are taken in order by index, one per friend.
        foreach (SocialManager.SocialData socialData in friends) {
            var friendIcon = (FriendsIcon)friendsList.getElement(count++, true);
            friendIcon.Init(socialData);
        }
    }

    public static void Show() {
        GUIManager.Instance.GetWindow<UIFriendsInterface>().Open();
    }

    public override void OnOpen() {
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
        closeButton.onClick.AddListener(() => Close());
        Init();
    }

    private void PlayerOnOnActiveChanged(Player player) {
        if (!player.IsCurrent())
            Close();
    }

    public override void OnClose() {
        Player.OnActiveChanged -= PlayerOnOnActiveChanged;
        closeButton.onClick.RemoveAllListeners();
        facebookButton.onClick.RemoveAllListeners();
        addButton.onClick.RemoveAllListeners();
    }
}
