/*
 * Builds the main menu: a four-piece frame border, a title and Play, Store and Options buttons.
 * Awake stores the instance and the two button scales. The static InitShow runs Init, which
 * creates the sprites and collects them in _toHideElements so Visible can show or hide them
 * together. Pressing a button shrinks it and turns it gray, releasing restores it, and a completed
 * tap plays a click and loads a scene. Update quits the app on Escape while the menu scene is
 * current.
 */
using System.Collections.Generic;
using UnityEngine;
using Easing;

public class MenuUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static InitShow and Visible go through it, so they need Awake to have run.
    /// </summary>
    static MenuUI _instance = null;
    UITextButton _btnStart;
    UITextButton _btnStore;
    UITextButton _btnOptions;
    List<UISprite2> _toHideElements = new List<UISprite2>();

    static Vector3 _scaleStart = Vector3.one;
    static Vector3 _smallButtonScale = Vector3.one;

    void Awake()
    {
        _instance = this;


        // Non-uniform scale against 2048x1536. A 1024x768 screen gives (0.5, 0.5), and other
        // aspect ratios stretch the start button and title.
        _scaleStart = new Vector3(Screen.width/2048f,
            Screen.height/1536f,
            1);

        // The same scale at 80%, used by the Store and Options buttons.
        _smallButtonScale = new Vector3(0.8f * Screen.width / 2048f,
            0.8f * Screen.height / 1536f,
            1);
    }

    public static void InitShow()
    {
        _instance.Init();
    }

    void Init()
    {
        // Cleared so the list holds only the sprites this call creates.
        _toHideElements.Clear();

        // Falls back to UI.firstToolkit when no UIToolkitContainer exists.
        UIToolkit _mainUIToolkit = UIToolkitContainer.Instance != null ? UIToolkitContainer.Instance.MenuUIToolkit : UI.firstToolkit;

        // Frame heights scale from 1536: a 768-high screen gives 85 for the bottom frame and 175
        // for the top.
        int frameBottomSize = (int) (Screen.height/1536f*170f);
        int frameTopSize = (int) (Screen.height/1536f*350f);

        UIButton2 _frameLeft = UIButton2.create(_mainUIToolkit, "FrameLeft.png", "FrameLeft.png", 0, 0);
        // 0.1953125 is 400/2048, so each side frame is that share of the screen width, at full
        // height.
        _frameLeft.setSize((int) (Screen.width*0.1953125f), Screen.height);
        _frameLeft.zIndex = 30f;

        UIButton2 _frameRight = UIButton2.create(_mainUIToolkit, "FrameRight.png", "FrameRight.png",
            (int) (Screen.width*0.8046875f), 0);
        _frameRight.setSize((int) (Screen.width*0.1953125f), Screen.height);
        // The right frame is placed again from its actual width, so it sits flush with the right
        // edge after the int truncation in its size.
        _frameRight.position = new Vector3(Screen.width - _frameRight.width, 0);
        _frameRight.zIndex = 30f;

        UIButton2 _frameTop = UIButton2.create(_mainUIToolkit, "FrameTop.png", "FrameTop.png",
            (int) (Screen.width*0.1953125f), 0);
        // The top frame spans the gap between the two side frames.
        _frameTop.setSize((int) (Screen.width - _frameRight.width - _frameLeft.width), frameTopSize);
        _frameTop.zIndex = 30f;

        UIButton2 _frameBottom = UIButton2.create(_mainUIToolkit,
            "FrameBottom.png", "FrameBottom.png",
            (int) (Screen.width*0.1953125f),
            Screen.height - frameBottomSize);
        _frameBottom.setSize(_frameTop.width, frameBottomSize);
        // The left frame's height is the full screen height, so y = -(height - bottom size): -683
        // on a 768-high screen.
        _frameBottom.position = new Vector3(_frameLeft.width, -_frameLeft.height + _frameBottom.height);
        _frameBottom.zIndex = 30f;


        _btnStart = UITextButton.Create(_mainUIToolkit,
            "Button.png", "Button.png",
            0, 0,
            "Magic", "Magic_0.png",
            "P L A Y",
            0f, 0f);
        // The same orange is restored in Visible and OnTouchUp after a press.
        _btnStart.Text.color = new Color(254/255f, 172/255f, 101/255f, 1f);
        _btnStart.onTouchUpInside += StartGame;
        _btnStart.zIndex = -5;
        _btnStart.positionFromCenter(0.05f, 0);
        _btnStart.Text.positionCenter();
        _btnStart.scale = _scaleStart;
        _btnStart.onTouchDown += OnStartTouchDown;
        _btnStart.onTouchUp += OnStartTouchUp;
        // Pops in from 0.3 to its base scale over 1 second, easing out.
        _btnStart.scaleFromTo(1, new Vector3(0.3f, 0.3f, 1f), _scaleStart, Quintic.easeOut);

        _btnStore = UITextButton.Create(_mainUIToolkit,
            "Button.png", "Button.png",
            0, 0,
            "Magic", "Magic_0.png",
            "S T O R E",
            0f, 0f);
        _btnStore.Text.color = new Color(254/255f, 172/255f, 101/255f, 1f);
        _btnStore.onTouchUpInside += LoadStore;
        _btnStore.zIndex = -5;
        _btnStore.positionFromCenter(0.24f, -0.17f);
        _btnStore.scale = _smallButtonScale;
        _btnStore.Text.positionCenter();
        // Store shares the Options press handlers because both use _smallButtonScale.
        _btnStore.onTouchDown += OnOptionsTouchDown;
        _btnStore.onTouchUp += OnOptionsTouchUp;
        _btnStore.scaleFromTo(1, new Vector3(0.3f, 0.3f, 1f), _smallButtonScale, Quintic.easeOut);

        _btnOptions = UITextButton.Create(_mainUIToolkit,
            "Button.png", "Button.png",
            0, 0,
            "Magic", "Magic_0.png",
            "O P T I O N S",
            0f, 0f);
        _btnOptions.Text.color = new Color(254/255f, 172/255f, 101/255f, 1f);
        _btnOptions.onTouchUpInside += LoadOptions;
        _btnOptions.zIndex = -5;
        _btnOptions.positionFromCenter(0.24f, 0.17f);
        _btnOptions.scale = _smallButtonScale;
        _btnOptions.Text.positionCenter();
        _btnOptions.onTouchDown += OnOptionsTouchDown;
        _btnOptions.onTouchUp += OnOptionsTouchUp;
        _btnOptions.scaleFromTo(1, new Vector3(0.3f, 0.3f, 1f), _smallButtonScale, Quintic.easeOut);

        UIButton2 _title = UIButton2.create(_mainUIToolkit, "Title.png", "Title.png", 0, 0);
        _title.positionFromCenter(-0.16f, 0);
        _title.scale = _scaleStart;
        _title.zIndex = -5;
        // The start and end scales are equal, so the title does not change size.
        _title.scaleFromTo(1, _scaleStart, _scaleStart, Quintic.easeOut);

        _toHideElements.AddRange(
            new[] {_frameLeft, _frameTop, _frameRight, _frameBottom, _btnStart, _btnOptions, _btnStore, _title});
    }

    /// <summary>
    /// When showing, text buttons get their white tint, orange text and base scale back, undoing
    /// any press state left by OnTouchDown. Other sprites are only unhidden.
    /// </summary>
    public static void Visible(bool isVisible)
    {
        foreach (UISprite2 element in _instance._toHideElements)
        {
            if (isVisible)
            {
                if (element is UITextButton)
                {
                    element.color = Color.white;
                    (element as UITextButton).Text.color = new Color(254/255f, 172/255f, 101/255f, 1f);
                    element.scale = (element as UITextButton) == _instance._btnStart ? _scaleStart : _smallButtonScale;
                }

                element.hidden = false;
            }
            else
                element.hidden = true;
        }
    }

    void OnStartTouchDown(UIButton2 o)
    {
        OnTouchDown(o, _scaleStart);
    }

    void OnStartTouchUp(UIButton2 o)
    {
        OnTouchUp(o, _scaleStart);
    }

    void OnOptionsTouchDown(UIButton2 o)
    {
        OnTouchDown(o, _smallButtonScale);
    }

    void OnOptionsTouchUp(UIButton2 o)
    {
        OnTouchUp(o, _smallButtonScale);
    }

    /// <summary>
    /// The duration is scaled by Time.timeScale, so a timeScale of 0 makes the change instant. The
    /// cast expects a UITextButton, and only text buttons have these handlers.
    /// </summary>
    void OnTouchUp(UIButton2 o, Vector3 scale)
    {
        o.scaleTo(0.2f*Time.timeScale, scale, Linear.easeInOut);
        o.colorTo(0.2f*Time.timeScale, Color.white, Linear.easeInOut);
        (o as UITextButton).Text.colorTo(0.2f*Time.timeScale, new Color(254/255f, 172/255f, 101/255f, 1f),
            Linear.easeInOut);
    }

    void OnTouchDown(UIButton2 o, Vector3 scale)
    {
        // The press shrinks the button to 95% of its base scale and darkens both the button and
        // its text.
        o.scaleTo(0.2f*Time.timeScale, scale*0.95f, Linear.easeInOut);
        o.colorTo(0.2f*Time.timeScale, Color.gray, Linear.easeInOut);
        (o as UITextButton).Text.colorTo(0.2f*Time.timeScale, new Color(128/255f, 102/255f, 77/255f, 1f),
            Linear.easeInOut);
    }

    void LoadOptions(UIButton2 obj)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        LoadingScene.Load(Director.Scene.Options);
    }

    void LoadStore(UIButton2 obj)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        LoadingScene.Load(Director.Scene.Store);
    }

    void StartGame(UIButton2 uiButton)
    {
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
        LoadingScene.Load(Director.Scene.Level);
    }

    void Update()
    {
        // GetKey is true on every frame the key is held, but quitting only happens in the Menu
        // scene.
        if (!Input.GetKey(KeyCode.Escape)) return;
        if (Director.CurrentScene == Director.Scene.Menu)
            Application.Quit();
    }
}
