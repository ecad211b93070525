/*
 * Camera effects called statically and backed by one scene instance: a tinted screen fade, a
 * camera shake, and black letterbox bars. Awake keeps the first instance, destroys any later one,
 * and builds the fade overlay and its black and red textures with iTween. Every static method
 * therefore depends on that Awake having run. The overlay is shown before each fade-in, and
 * FadeOut names RemoveFadeTexture as its completion callback to hide it. OnGUI draws the bars from
 * FilmLinePosition, which HOTween animates while _showGUI controls whether they are drawn.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class CameraEffects : MonoBehaviour
{

    private static Camera _camera;
    public Texture Black;
    private static Texture2D _blackFadeTexture;
    private static Texture2D _redFadetexture;
    private static GameObject _fade;
    private static CameraEffects _instance;
    private static bool _showGUI = false;
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // Returning here keeps the duplicate from overwriting the shared statics that the
            // first instance set up.
            Destroy(gameObject);
            Debug.LogError("CameraEffects Singleton: 2 Instances");
            return;
        }
        _camera = Camera.mainCamera;
        iTween.Init(_camera.gameObject);
        _blackFadeTexture = iTween.CameraTexture(Color.black);
        _redFadetexture = iTween.CameraTexture(Color.red);
        _fade = iTween.CameraFadeAdd();
        _fade.active = false;
    }

    public static void FadeIn(float time)
    {
        _fade.guiTexture.texture = _blackFadeTexture;
        _fade.active = true;
        // Fades only to 15% opacity, not full black; ignoretimescale lets the fade move while
        // Time.timeScale is 0.
        iTween.CameraFadeTo(iTween.Hash("amount", 0.15f, "time", time, "ignoretimescale", true));
    }

    public static void FadeOut(float time)
    {
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", time, "ignoretimescale", true, "oncomplete", "RemoveFadeTexture"));
    }

    public static void FadeInBlood(float time)
    {
        _fade.guiTexture.texture = _redFadetexture;
        _fade.active = true;
        // This overload passes no ignoretimescale option, so it runs on iTween's default timing.
        iTween.CameraFadeTo(0.15f, time);

    }

    public static void Shake()
    {
        iTween.ShakePosition(_camera.gameObject, Vector3.one, 0.5f);
    }

    private void RemoveFadeTexture()
    {
        _fade.active = false;
    }

    /// <summary>
    /// Height in pixels of each letterbox bar; it is a public property so that HOTween can tween it
    /// by name.
    /// </summary>
    public float FilmLinePosition { get; set; }

    public static void StartFilmEffect(System.Action action = null, bool immediately = false)
    {
        // Bars grow to 15% of screen height, e.g. 108 px on a 720 px screen, over one second.
        // _showGUI is set first so the bars show while they grow, and action runs once they reach
        // full size, or at once when immediately is true.
        float targetLineSize = Screen.height*0.15f; ;
        _showGUI = true;
        if (immediately)
        {
            _instance.FilmLinePosition = targetLineSize;
            if (action != null)
            {
                action();
            }
        }
        else
        {
            HOTween.To(_instance, 1f, new TweenParms().Prop("FilmLinePosition", targetLineSize).OnComplete(() =>
            {
                if (action != null)
                {
                    action();
                }
            }));
        }
        
    }

    public static void StopFilmEffect(System.Action action = null, bool immediately = false)
    {
        if (immediately)
        {
            _instance.FilmLinePosition = 0;
            _showGUI = false;
            if (action != null)
            {
                action();
            }
        }
        else
        {
            // _showGUI is cleared only in OnComplete, after the bars have shrunk to 0, so the
            // closing animation stays visible.
            HOTween.To(_instance, 1, new TweenParms().Prop("FilmLinePosition", 0).OnComplete(() =>
            {
                _showGUI = false;
                if (action != null)
                {
                    action();
                }
            }));
        }
        
    }

    private void OnGUI()
    {
        if (!_showGUI) return;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, FilmLinePosition), Black);
        // The bottom bar starts FilmLinePosition above the bottom edge and its height reaches past
        // the screen, so only FilmLinePosition pixels show.
        GUI.DrawTexture(new Rect(0, Screen.height - FilmLinePosition, Screen.width, Screen.height * 0.2f), Black);
    }
}
