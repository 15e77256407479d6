/*
 * Settings window that holds sound and music toggles, a social login toggle, ten language buttons
 * and forum, help and settings buttons. Awake wires the close, social, language and sound buttons
 * once for the window's life. OnOpen wires the forum, help and settings buttons and OnClose
 * removes them again, so those three are bound only while the window is open. Each open resyncs
 * the toggles and the language highlight from SoundManager, Language and SocialManager. A language
 * button first repaints the highlight through SwitchLanguage and then changes the game's language
 * through Language.SwitchLanguage.
 */
using Mimenia.SDK.GUI;

using UnityEngine;
using UnityEngine.UI;

public class UISettingsInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private SpriteToggle soundButton;
    [SerializeField]
    private SpriteToggle musicButton;

    [SerializeField]
    private Button facebookButton;

    [SerializeField]
    private Button forumButton;
    [SerializeField]
    private Button helpButton;
    [SerializeField]
    private Button settingsButton;

    [SerializeField]
    private Button rusButton;
    [SerializeField]
    private Button engButton;
    [SerializeField]
    private Button deButton;
    [SerializeField]
    private Button korButton;
    [SerializeField]
    private Button frButton;
    [SerializeField]
    private Button jaButton;
    [SerializeField]
    private Button ptButton;
    [SerializeField]
    private Button chButton;
    [SerializeField]
    private Button itButton;
    [SerializeField]
    private Button esButton;

    /// <summary>
    /// Listeners added here are never removed, so adding them again elsewhere would make each click
    /// run twice.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        facebookButton.onClick.AddListener(() =>
        {
            // The sprite state lives on the button's own SpriteToggle, the same component that
            // Init and OnOpen update.
            var facebookToggle = facebookButton.GetComponent<SpriteToggle>();
            // Logging out updates the sprite at once. Logging in updates it only from the
            // callback, and the window closes in both cases without waiting for that callback.
            if (SocialManager.facebookLoggedIn)
            {
                SocialManager.FacebookLogout();
                facebookToggle.Active = false;
            }
            else
            {
                SocialManager.FacebookLogin(() => {
                    facebookToggle.Active = true;
                });
            }
            Close();
        });

        engButton.onClick.AddListener(() =>
        {
            // Both calls are needed: the local method only repaints the ten buttons, while
            // Language.SwitchLanguage changes the active language.
            SwitchLanguage(LanguageCode.EN);
            Language.SwitchLanguage(LanguageCode.EN);
        });
        rusButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.RU);
            Language.SwitchLanguage(LanguageCode.RU);
        });
        deButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.DE);
            Language.SwitchLanguage(LanguageCode.DE);
        });
        korButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.KO);
            Language.SwitchLanguage(LanguageCode.KO);
        });
        frButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.FR);
            Language.SwitchLanguage(LanguageCode.FR);
        });
        jaButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.JA);
            Language.SwitchLanguage(LanguageCode.JA);
        });
        ptButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.PT);
            Language.SwitchLanguage(LanguageCode.PT);
        });
        chButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.ZH);
            Language.SwitchLanguage(LanguageCode.ZH);
        });
        itButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.IT);
            Language.SwitchLanguage(LanguageCode.IT);
        });
        esButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.ES);
            Language.SwitchLanguage(LanguageCode.ES);
        });
        soundButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The new value is read back from SoundManager rather than assumed, so the sprite
            // shows whatever state ToggleSound actually left; the music toggle works the same way.
            SoundManager.ToggleSound(!SoundManager.sfx);
            soundButton.Active = SoundManager.sfx;
        });

        musicButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.ToggleMusic(!SoundManager.music);
            musicButton.Active = SoundManager.music;
        });

    }

    /// <summary>
    /// Opens a fixed community forum address through Application.OpenURL.
    /// </summary>
    private void Forums()
    {
        Application.OpenURL(" https://community.example/");
    }

    private void Help()
    {

    }

    private void OpenSettings()
    {

    }

    /// <summary>
    /// Clears all ten buttons first and then selects the one matching the code, so exactly one
    /// button appears selected afterwards.
    /// </summary>
    private void SwitchLanguage(LanguageCode code)
    {
        rusButton.GetComponent<LanguageToggleButton>().SetActive(false);
        engButton.GetComponent<LanguageToggleButton>().SetActive(false);
        korButton.GetComponent<LanguageToggleButton>().SetActive(false);
        deButton.GetComponent<LanguageToggleButton>().SetActive(false);
        frButton.GetComponent<LanguageToggleButton>().SetActive(false);
        jaButton.GetComponent<LanguageToggleButton>().SetActive(false);
        ptButton.GetComponent<LanguageToggleButton>().SetActive(false);
        chButton.GetComponent<LanguageToggleButton>().SetActive(false);
        itButton.GetComponent<LanguageToggleButton>().SetActive(false);
        esButton.GetComponent<LanguageToggleButton>().SetActive(false);

        switch (code)
        {
            case LanguageCode.RU:
                rusButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.EN:
                engButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.DE:
                deButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.KO:
                korButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.FR:
                frButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.JA:
                jaButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.PT:
                ptButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.ZH:
                chButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.IT:
                itButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.ES:
                esButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            // Any code without its own button here falls back to highlighting the English button.
            default:
                engButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Pulls the current sound, music, language and login state into the controls; OnOpen calls it
    /// each time the window opens.
    /// </summary>
    private void Init()
    {
        soundButton.Active = SoundManager.sfx;
        musicButton.Active = SoundManager.music;
        SwitchLanguage(Language.CurrentLanguage);
        facebookButton.GetComponent<SpriteToggle>().Active = SocialManager.facebookLoggedIn;
    }

    public static void Show()
    {
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UISettingsInterface>().Open();
    }

    public override void OnOpen()
    {
        var facebookToggle = facebookButton.GetComponent<SpriteToggle>();
        facebookToggle.Active = SocialManager.facebookLoggedIn;

        // These three buttons get a listener on every open and lose it in OnClose, so each has one
        // listener while the window is shown.
        forumButton.onClick.AddListener(Forums);
        helpButton.onClick.AddListener(Help);
        settingsButton.onClick.AddListener(OpenSettings);

        Init();
    }

    public override void OnClose()
    {
        // Removes only the forum, help and settings listeners; the ones added in Awake stay.
        forumButton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();
        settingsButton.onClick.RemoveAllListeners();
    }

}
