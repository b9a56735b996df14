/*
 * Settings window for music, sound and language. CreateSettingWindow queues the window so it opens
 * only after earlier queued actions, and the window's OnClose releases the queue. Awake caches
 * child controls by fixed paths. OnEnable syncs the toggles with the player's settings and
 * attaches listeners, and OnDisable detaches them. Toggle and dropdown changes write straight back
 * to Main.Instance.GamePlayer, whose language event re-skins the labels.
 */
using System;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class SettingWindowView : MonoBehaviour {
	private Button _closeBtn;

	private ToggleGroup _musicToggleGroup;
	private Toggle _musicOn;
	private Toggle _musicOff;
	private Image _music_l_on1;
	private Image _music_l_on2;
	private Image _music_l_off1;
	private Image _music_l_off2;

	private ToggleGroup _soundToggleGroup;
	private Toggle _soundOn;
	private Toggle _soundOff;
	private Image _sound_l_on1;
	private Image _sound_l_on2;
	private Image _sound_l_off1;
	private Image _sound_l_off2;

	private Dropdown _languageDropdown;

	private Image _musicSetNameImg;
	private Image _soundSetNameImg;
	private Image _languageNameImg;

	public Action OnClose;


	public static void CreateSettingWindow(Transform parent, Action onClose = null) {
		// The window's OnClose calls the caller's action first and then QueueActionManager.Next,
		// so the next queued action starts only after this window closes.
		QueueActionManager.AddAction("SettingWindowView", () => {
			ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().SettingWindowAssetPath,
				(prefab, objs) => {
					if (prefab) {
						// Passing false keeps the prefab's local layout under the new parent
						// instead of its world position.
						prefab.transform.SetParent(parent, false);
						SettingWindowView itemView = prefab.GetComponent<SettingWindowView>();
						if (!itemView) {
							itemView = prefab.gameObject.AddComponent<SettingWindowView>();
						}


						itemView.OnClose = () => {
							if (onClose != null)
								onClose();
							QueueActionManager.Next();
						};
					}
				});
		});
	}

	private void Awake() {
		// Each path must exist in the prefab. A missing child makes Find return null, and Awake
		// throws.
		_closeBtn = transform.Find("Content/CloseBtn").GetComponent<Button>();
		Transform musicSet = transform.Find("Content/Scroll View/Viewport/Content/MusicSet");
		_musicToggleGroup = musicSet.GetComponent<ToggleGroup>();
		_musicOn = musicSet.Find("On1").GetComponent<Toggle>();
		_music_l_on1 = musicSet.Find ("On1/label").GetComponent<Image>();
		_music_l_on2 = musicSet.Find ("On2/label").GetComponent<Image>();
		_music_l_off1 = musicSet.Find ("Off1/label").GetComponent<Image>();
		_music_l_off2 = musicSet.Find ("Off2/label").GetComponent<Image>();
		_musicOff = musicSet.Find("Off1").GetComponent<Toggle>();

		Transform soundSet = transform.Find("Content/Scroll View/Viewport/Content/SoundSet");
		_soundToggleGroup = soundSet.GetComponent<ToggleGroup>();
		_soundOn = soundSet.Find("On1").GetComponent<Toggle>();
		_soundOff = soundSet.Find("Off1").GetComponent<Toggle>();
		_sound_l_on1 = soundSet.Find ("On1/label").GetComponent<Image>();
		_sound_l_on2 = soundSet.Find ("On2/label").GetComponent<Image>();
		_sound_l_off1 = soundSet.Find ("Off1/label").GetComponent<Image>();
		_sound_l_off2 = soundSet.Find ("Off2/label").GetComponent<Image>();

		Transform languageSet = transform.Find("Content/Scroll View/Viewport/Content/Language");
		_languageDropdown = languageSet.Find("Dropdown").GetComponent<Dropdown>();
		// This is set before OnEnable attaches the dropdown listener, so it does not write the tag
		// back. The handler maps index 0 to EN and 1 to ZH, so the dropdown options must follow
		// that order.
		_languageDropdown.value = (int) Main.Instance.GamePlayer.LanguageTag;

		_musicSetNameImg = musicSet.Find ("Name").GetComponent<Image>();
		_soundSetNameImg = soundSet.Find ("Name").GetComponent<Image>();
		_languageNameImg = languageSet.Find ("Name").GetComponent<Image>();
	}

	private void OnEnable() {
		// Listeners are attached before isOn is set, so a change here runs the handlers, which
		// write the same setting back and show the matching label image. NotifyToggleOn switches
		// the other toggle in the group off.
		_musicOn.onValueChanged.AddListener(_onMusicToggleChanged);
		_musicOff.onValueChanged.AddListener(_onMusicOffToggleChanged);
		if (Main.Instance.GamePlayer.IsMusicOn) {
			_musicOn.isOn = true;
			_musicToggleGroup.NotifyToggleOn(_musicOn);
		}
		else {
			_musicOff.isOn = true;
			_musicToggleGroup.NotifyToggleOn(_musicOff);
		}

		_soundOn.onValueChanged.AddListener(_onSoundToggleChanged);
		_soundOff.onValueChanged.AddListener(_onSoundOffToggleChanged);
		if (Main.Instance.GamePlayer.IsSoundOn) {
			_soundOn.isOn = true;
			_soundToggleGroup.NotifyToggleOn(_soundOn);
		}
		else {
			_soundOff.isOn = true;
			_soundToggleGroup.NotifyToggleOn(_soundOff);
		}
		
		_languageDropdown.onValueChanged.AddListener(_onLanguageToggleChanged);

		_closeBtn.onClick.AddListener(_onCloseBtnClick);

		// Runs once now so the labels match the current language, then again on each later change.
		_onLanguageChanged();
		Main.Instance.GamePlayer.OnLanguageTagChanged += _onLanguageChanged;

		// DelayForCondition holds the action until MaskUIManager.HasInstance is true, then enables
		// the mask.
		DelayActionManager.Instance.AddDelayAction(new DelayForCondition(() => MaskUIManager.HasInstance, () => {
			MaskUIManager.Instance.EnableMask(0.5f);
		}));
}

	private void OnDisable() {

		Main.Instance.GamePlayer.OnLanguageTagChanged -= _onLanguageChanged;
		if (MaskUIManager.HasInstance) {
			MaskUIManager.Instance.DisableMask(0.5f);
		}
		// RemoveAllListeners drops the listeners added from script, including those from OnEnable,
		// so enabling the window again does not stack them.
		_closeBtn.onClick.RemoveAllListeners();
		_musicOn.onValueChanged.RemoveAllListeners();
		_musicOff.onValueChanged.RemoveAllListeners();
		_soundOn.onValueChanged.RemoveAllListeners();
		_soundOff.onValueChanged.RemoveAllListeners();
		_languageDropdown.onValueChanged.RemoveAllListeners();
	}

	private void OnDestroy() {
		OnClose = null;
	}

	private void _onCloseBtnClick() {
		// Destroy takes effect at the end of the frame, so the sound and OnClose below still run.
		// OnDestroy clears OnClose afterwards.
		Destroy(gameObject);
		AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
		if (OnClose != null) OnClose();
	}

	private void _onMusicToggleChanged(bool isOn) {
		Debug.Log("** SettingWindowView._onMusicToggleChanged :: " + isOn);
		// Only the On toggle writes IsMusicOn. When Off is chosen, the group turns On off and this
		// handler stores false, while the Off handler only shows its own label.
		Main.Instance.GamePlayer.IsMusicOn = isOn;
		_music_l_on1.enabled = isOn;
	}

	private void _onMusicOffToggleChanged(bool isOn){
		_music_l_off1.enabled = isOn;
	}

	private void _onSoundToggleChanged(bool isOn) {
		Debug.Log("** SettingWindowView._onSoundToggleChanged :: " + isOn);
		Main.Instance.GamePlayer.IsSoundOn = isOn;
		_sound_l_on1.enabled = isOn;
	}

	private void _onSoundOffToggleChanged(bool isOn) {
		_sound_l_off1.enabled = isOn;
	}

	private void _onLanguageToggleChanged(int idx) {
		// Indices other than 0 and 1 leave the tag unchanged.
		switch (idx) {
			case 0:
				Main.Instance.GamePlayer.LanguageTag = Player.LanguageTagEnum.EN;
				break;
			case 1:
				Main.Instance.GamePlayer.LanguageTag = Player.LanguageTagEnum.ZH;
				break;
		}
	}

	private void _onLanguageChanged() {
		// Each image gets the sprite for its key in the current language. The second On and Off
		// labels are re-skinned here but never shown or hidden in this class.
		CommonFunction.Instance.ImageChangeSprite ("music", _musicSetNameImg);
		CommonFunction.Instance.ImageChangeSprite ("sound", _soundSetNameImg);
		CommonFunction.Instance.ImageChangeSprite ("language", _languageNameImg);

		CommonFunction.Instance.ImageChangeSprite("off_1", _music_l_off1);
		CommonFunction.Instance.ImageChangeSprite("off_1", _music_l_off2);
		CommonFunction.Instance.ImageChangeSprite("on_1", _music_l_on1);
		CommonFunction.Instance.ImageChangeSprite("on_1", _music_l_on2);

		CommonFunction.Instance.ImageChangeSprite ("off_1", _sound_l_off1);
		CommonFunction.Instance.ImageChangeSprite ("off_1", _sound_l_off2);
		CommonFunction.Instance.ImageChangeSprite("on_1", _sound_l_on1);
		CommonFunction.Instance.ImageChangeSprite("on_1", _sound_l_on2);
	}
}
