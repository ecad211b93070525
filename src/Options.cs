/*
 * Drives the options screen. Awake looks up the checkboxes and buttons by object name, wires their
 * clicks and starts the background music, and OnEnable, which Unity runs after Awake, copies the
 * stored values into the checkboxes. Music, sound and vibration are written to Storage the moment
 * they are clicked, while the tutorial box is saved only on leaving through Back or Escape. Reset
 * asks for confirmation through MessageBox and subscribes to its Confirmed and Canceled events;
 * whichever handler runs removes both subscriptions.
 */
using UnityEngine;

public class Options : MonoBehaviour
{
    public const string SceneName = "Options";

    private UICheckbox _musicCheckBox;
    
    private UICheckbox _vibrateCheckBox;
    
    private UICheckbox _soundCheckBox;
    
    private UICheckbox _tutorialCheckBox;

    private void Awake()
    {
        //audio
        var musicChebox = GameObject.Find("1MusicChBx");
        _musicCheckBox = musicChebox.GetComponent<UICheckbox>();

        var soundChebox = GameObject.Find("2SoundChBx");
        _soundCheckBox = soundChebox.GetComponent<UICheckbox>();

        //vibro
        var vibroCheckBox = GameObject.Find("3VibroChBx");
        // HasVibro returns false, so this branch hides the vibration checkbox, forces
        // Storage.Vibrate off and leaves _vibrateCheckBox null.
        if (HasVibro())
        {
            _vibrateCheckBox = vibroCheckBox.GetComponent<UICheckbox>();
            UIEventListener.Get(vibroCheckBox).onClick += (go) => VibrateChBxClicked();
        }
        else
        {
            vibroCheckBox.SetActiveRecursively(false);
            Storage.Vibrate = false;
        }
        
        //tutorial
        _tutorialCheckBox = GameObject.Find("3TutorialChBx").GetComponent<UICheckbox>();

        UIEventListener.Get(musicChebox).onClick += (go) => MusicChBxClicked();
        UIEventListener.Get(soundChebox).onClick += (go) => SoundChBxClicked();
        UIEventListener.Get(GameObject.Find("BackButtonOptions")).onClick += (go) => BackClicked();
        UIEventListener.Get(GameObject.Find("ResetButton")).onClick += (go) => ResetClicked();

        Audio.Instance.PlayMusicAudioClip(AudioContainer.Instance.Background, true, 1.0f, 1.0f);
    }

    private void ReadPrefs()
    {
        _musicCheckBox.isChecked = Storage.Music;
        _soundCheckBox.isChecked = Storage.Sound;
        // _vibrateCheckBox stays null when HasVibro is false, so it is skipped here.
        if (_vibrateCheckBox != null)
        {
            _vibrateCheckBox.isChecked = Storage.Vibrate;
        }
        _tutorialCheckBox.isChecked = Storage.Tutorial;
    }

    public static bool HasVibro()
    {
        return false;
    }

    private void Update()
    {
        // Escape acts as Back, but only while Director reports the Options scene as current.
        if (!Input.GetKey(KeyCode.Escape))
        {
            return;
        }

        if (Director.CurrentScene == Director.Scene.Options)
        {
            BackClicked();
        }
    }

    private void BackClicked()
    {
        // Saving first stores the tutorial setting before the scene changes; an open reset prompt
        // is cancelled so that its handlers are detached from MessageBox.
        SaveOptions();

        if (MessageBox.IsActive)
        {
            ResetCanceled();
        }

        Fade.Instance.active = false;
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick, false, 1.0f, 1.0f);

        LoadingScene.Load(Director.Scene.Menu);
    }

    private void MusicChBxClicked()
    {
        Storage.Music = _musicCheckBox.isChecked;
        if (Storage.Music)
        {
            Audio.Instance.PlayMusic();
        }
        else
        {
            Audio.Instance.StopMusic();
        }
    }

    private void OnEnable()
    {
        ReadPrefs();

        var vibroCheckBox = GameObject.Find("3VibroChBx");
        // GameObject.Find returns only active objects, so once Awake has deactivated the vibration
        // checkbox this lookup is null and the method stops after ReadPrefs.
        if (vibroCheckBox == null)
        {
            return;
        }

        if (HasVibro())
        {
            _vibrateCheckBox = vibroCheckBox.GetComponent<UICheckbox>();
            UIEventListener.Get(vibroCheckBox).onClick += (go) => VibrateChBxClicked();
        }
        else
        {
            vibroCheckBox.SetActiveRecursively(false);
            Storage.Vibrate = false;
        }
    }

    private void VibrateChBxClicked()
    {
        // Reached only through the click subscription made when HasVibro is true; a checked box
        // gives one vibration as feedback.
        Storage.Vibrate = _vibrateCheckBox.isChecked;

        if (Storage.Vibrate)
        {
            Handheld.Vibrate();
        }
    }

    private void ResetClicked()
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick, false, 1.0f, 1.0f);

        MessageBox.Show("Are you sure you want to erase all your gold and progress?", MessageBox.Styles.YesNo);
        MessageBox.Instance.Confirmed += ResetConfirmed;
        MessageBox.Instance.Canceled += ResetCanceled;
    }

    private void ResetConfirmed()
    {
        // Both handlers detach first, so a later MessageBox answer does not run the reset again.
        MessageBox.Instance.Confirmed -= ResetConfirmed;
        MessageBox.Instance.Canceled -= ResetCanceled;

        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick, false, 1.0f, 1.0f);

        // ReadPrefs after Storage.Reset shows the reset values in the checkboxes before the menu
        // loads.
        Storage.Reset();
        ReadPrefs();
        
        LoadingScene.Load(Director.Scene.Menu);
    }

    private void ResetCanceled()
    {
        MessageBox.Instance.Confirmed -= ResetConfirmed;
        MessageBox.Instance.Canceled -= ResetCanceled;

        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick, false, 1.0f, 1.0f);
    }

    private void SoundChBxClicked()
    {
        Storage.Sound = _soundCheckBox.isChecked;
        if (Storage.Sound)
        {            
            Audio.Instance.PlaySounds();
        }
        else
        {
            Audio.Instance.StopSounds();
        }
    }
    
    private void SaveOptions()
    {
        // Only the tutorial flag is saved here; the other boxes are stored when clicked.
        Storage.Tutorial = _tutorialCheckBox.isChecked;
    }
}
