/*
 * One cell of the friends list, showing a friend's photo and name. The Init with one argument
 * makes the button open the friend's farm when the friend's saves are Available; otherwise it
 * starts a save check or reports that one is already pending. The Init with an invite action makes
 * the button call only that action. RefreshStatus greys out the photo unless the friend is
 * available and sets the mode switcher: 2 while waiting, 1 when a reward can be collected, and 0
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

public class FriendsIcon : GUIItem {
    [SerializeField] protected Text name;
    [SerializeField] protected RawImage image;
    [SerializeField] protected Button inviteButton;
    [SerializeField] protected EntityModeSwitcher modeSwitcher;

    SocialManager.SocialData myFriend;

    public void Init(SocialManager.SocialData friend) {
        myFriend = friend;
        // The photo is applied whenever the load callback fires.
        SocialManager.instance.LoadIcon(friend, (photo) => { image.texture = photo; });
        name.text = friend.name;
        RefreshStatus();
        inviteButton.onClick.RemoveAllListeners();
        inviteButton.onClick.AddListener(() => {
            if (myFriend.Status == SocialManager.SocialData.SaveStatus.Available) {
                Players.LoadFriend(myFriend);
                return;
            }
            // Removing before adding leaves one CheckResponse handler, however often the button is
            // clicked.
            myFriend.OnServerResponse -= CheckResponse;
            myFriend.OnServerResponse += CheckResponse;
            if (myFriend.Status == SocialManager.SocialData.SaveStatus.Unknown ||
                myFriend.Status == SocialManager.SocialData.SaveStatus.Unavailable) {
                // For an unknown or unavailable friend, a save check starts, the cell refreshes
                // and a message is shown.
                myFriend.CheckSaves();
                RefreshStatus();
                SoaringText.instance.Init("friendUnavailable");
            } else if (myFriend.Status == SocialManager.SocialData.SaveStatus.WaitingForResponse) {
                SoaringText.instance.Init("friendLoading");
            }
        });

    }

    /// <summary>
    /// Cached on first use from the current player, then shared by all icons.
    /// </summary>
    private static FriendReward _rewards;

    private static FriendReward rewards {
        get {
            if (_rewards != null)
                return _rewards;
            _rewards = Player.Current.GetComponent<FriendReward>();
            return _rewards;
        }
    }

    void RefreshStatus() {
        image.material = myFriend.Status == SocialManager.SocialData.SaveStatus.Available ? null : Materials.Get(MaterialType.Grayscale);

        switch (myFriend.Status) {
            case SocialManager.SocialData.SaveStatus.WaitingForResponse:
                modeSwitcher.Mode = 2;
                break;
            case SocialManager.SocialData.SaveStatus.Available:
                modeSwitcher.Mode = rewards.CanCollectReward(myFriend.id) ? 1 : 0;
                break;
            default:
                modeSwitcher.Mode = 0;
                break;
        }
    }

    /// <summary>
    /// Unsubscribes after a single response, then redraws the cell with the new status.
    /// </summary>
    void CheckResponse(SocialManager.SocialData _socialData, SocialManager.SocialData.SaveStatus _saveStatus) {
        _socialData.OnServerResponse -= CheckResponse;
        RefreshStatus();
    }

    /// <summary>
    /// Invite mode: the friend is captured in the click closure, and neither myFriend nor the
    /// status display is set.
    /// </summary>
    public void Init(SocialManager.SocialData friend, System.Action<SocialManager.SocialData> invite) {
        SocialManager.instance.LoadIcon(friend, (photo) => { image.texture = photo; });
        name.text = friend.name;
        inviteButton.onClick.RemoveAllListeners();
        inviteButton.onClick.AddListener(() => {
            if (invite != null)
                invite(friend);
        });
        return;
    }
}
