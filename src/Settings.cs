/*
 * Runs the settings screen: on Awake it loads the toggle states, nickname and avatar into the UI
 * and opens a connection to a PlayerIO service room. Toggle changes are saved locally at once,
 * while nickname and avatar edits stay on screen until SaveChanges sends them to the server in an
 * UpdateRecord message. The server's Success or Failed reply arrives in OnMessageHandler, which
 * updates PlayerProfile and shows a message box. The connection is closed when leaving the screen,
 * on destroy and on quit.
 */
using UnityEngine;
using PlayerIOClient;
using UnityEngine.UI;

public class Settings : MonoBehaviour{
    public Toggle musicToggle;
    public Toggle vibrationToggle;
    public Toggle notificationToggle;
    public InputField nicknameInputField;
    public Image avatarImage;
    public Text idLabel;
    public PanelDisplay avatarPanel;
    public FadeEffect fadeEffect;
    
    public PokerUI.MessageBox msgBox;

    Connection connection = null;
    /// <summary>
    /// The avatar index picked on this screen; it is compared against the stored index to detect
    /// edits.
    /// </summary>
    int avatarImageIndex;

	void Awake(){
        //Load Settings from disk
        musicToggle.SetToggleStatus(PlayerPrefsManager.GetMusicStatus());
        vibrationToggle.SetToggleStatus(PlayerPrefsManager.GetVibrationStatus());
        notificationToggle.SetToggleStatus(PlayerPrefsManager.GetNotificationStatus());

        nicknameInputField.text = PlayerProfile.Nickname;
        avatarImage.sprite = AvatarManager.GetMaskedSprite(PlayerProfile.profileTexture2D);
        avatarImageIndex = PlayerProfile.AvatarIndex;
        // An index of -1 skips highlighting a selection in the avatar panel.
        if(avatarImageIndex != -1){
            avatarPanel.GetComponent<SettingAvatarPanel>().UpdateSelectedSpriteColor(avatarImageIndex);
        }
        idLabel.text = string.Format(TextConstants.SETTINGS_ID_LABEL,PlayerProfile.UniqueId);

        //Connect to service server
        RoomManager.CreateJoinRoom(Constants.client, "$service-room$", "UpdateRecordRoom", false, null, null, (Connection conn) => {
            // The message handler is attached only after the join succeeds; until then connection
            // stays null and SaveChanges does nothing.
            connection = conn;
            connection.OnMessage += OnMessageHandler;
        }, (PlayerIOError playerIOError) => {
            msgBox.Show(TextConstants.SETTINGS_FAILED_TO_CONNECT);
        });
	}

    void Start(){
        fadeEffect.FadeOut(null, 1);
    }

    void OnDestroy(){
        if(connection != null && connection.Connected){
            connection.Disconnect();
        }
    }

    void OnApplicationQuit(){
        if(connection != null && connection.Connected){
            connection.Disconnect();
        }
    }

    void OnMessageHandler(object sender, Message msg){
        Debug.Log(msg);
        switch (msg.Type){
            // The reply carries the saved nickname at index 0 and the avatar index at index 1;
            // guests' profile textures are rebuilt from that index, while Facebook users keep
            // theirs.
            case "Success":
                PlayerProfile.Nickname = msg.GetString(0);
                if(!FB.IsLoggedIn){
                    PlayerProfile.profileTexture2D = AvatarManager.GetAvatarTexture(msg.GetInt(1));
                }
                msgBox.Show(TextConstants.SETTINGS_CHANGES_SAVED);
                break;
            case "Failed":
                Debug.Log("Failed");
                msgBox.Show(TextConstants.SETTINGS_CHANGES_FAILED);
                break;
        }
    }

    #region Button Callalbcks
    public void OnMusicStatusChange(){
        // A volume of 0 silences all audio through the global listener rather than through a
        // single source.
        AudioListener.volume = musicToggle.IsOn?1:0;
        PlayerPrefsManager.SetMusicStatus(musicToggle.IsOn);
    }
    public void OnVibrationStatusChange(){
        PlayerPrefsManager.SetVibrationStatus(vibrationToggle.IsOn);
    }
    public void OnNotificationStatusChange(){
        PlayerPrefsManager.SetNotificationStatus(notificationToggle.IsOn);
    }

    //Check if user logged in as Guest; Display AvatarChangePanel
    public void OpenProfilePicPanel(){
        if(PlayerProfile.IsGuest){
            avatarPanel.Show();
        }
    }

    //Step up called when user pick avatar
    public void SetAvatar(Texture2D avatarPicture){
        // Only the preview and the local index change here; nothing reaches the server until
        // SaveChanges.
        avatarImage.sprite = AvatarManager.GetMaskedSprite(avatarPicture);
        avatarImageIndex = AvatarManager.GetAvatarIndex(avatarPicture);
    }
    #endregion

    //Lateral Callback for Back Button; Used for Action from Physical key
    void BtnBack(){
        CloseSettingWindow();
    }

    public void CloseSettingWindow(){
        // Disconnected before the fade starts, so OnDestroy then finds it no longer connected.
        if(connection!=null && connection.Connected){
            connection.Disconnect();
        }
        fadeEffect.FadeIn(()=>{
            LevelManager.LoadLevel("MainMenu");
        });
    }

    public void Logout(){
        if(!PlayerProfile.IsGuest){
            FB.Logout();
        }
        fadeEffect.FadeIn(()=>{
            LevelManager.LoadLevel("Authentication");
        });
    }

    public void SaveChanges(){
        if(connection == null){
            return;
        }

        // A change in either the nickname or the avatar index triggers a save; the nickname is
        // validated before it is sent.
        bool isChanged = (avatarImageIndex != PlayerProfile.AvatarIndex || PlayerProfile.Nickname != nicknameInputField.text);

        if(isChanged){
            if(SignUp.IsValidNickName(nicknameInputField.text)){
                connection.Send("UpdateRecord", PlayerProfile.UniqueId, nicknameInputField.text, avatarImageIndex);
            }
            else{
                msgBox.Show(TextConstants.AUTH_INVALID_NICKNAME);
            }
        }
        else{
            msgBox.Show(TextConstants.SETTINGS_NO_CHANGES);
        }
    }
}
