using System;
using UnityEngine;
 
[Serializable]
public class Theme {
    public Color PoleColor;
    public Color PoleColorSec;
    public Color BackgroundColor;
    public Color BadBumpersColor;
    public Color BumpersColor;
}
 
public class ThemeChanger : MonoBehaviour {
    public static ThemeChanger instance;
 
    /// <summary>
    /// ApplyColor takes the index modulo this array's length, so the array must not be empty.
    /// </summary>
    [SerializeField] private Theme[] Themes = new Theme[1];
 
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Material poleMat;
    [SerializeField] private Material BumperMat;
    [SerializeField] private Material BadBumperMat;
 
    public static event Action ColorsChanged;
 
    private Theme _currentTheme;
    private int currentThemeIndex;
 
    private void Awake() {
        instance = this;
    }
 
    // Start is called before the first frame update
    void Start() {    
    }
 
    private void OnLevelUp(int level) {
    }
 
    public Color GetBackgroundColor() {
        // Grey is returned until ApplyTheme has run once.
        if(_currentTheme == null) {
            return Color.grey;
        }
 
        return _currentTheme.BackgroundColor;
    }
 
    private void ApplyColor(int level, bool fade = true) {
        LeanTween.cancel(gameObject);
 
        // Maps level to index with a one-step offset. With 3 themes, level 1 → 0, level 3 → 2,
        // level 4 → 0 and level 0 → (0 + 2) % 3 = 2.
        int themeIndex = (level + Themes.Length - 1) % Themes.Length;
 
        int prevThemeIndex = currentThemeIndex;
        currentThemeIndex = themeIndex;
 
        // Without fade, both ends are the same theme, so every tween step yields the target
        // colours. The change still arrives through the tween's updates.
        if(!fade) {
            prevThemeIndex = currentThemeIndex;
        }
 
        LeanTween.value(0, 1, 0.5f).setOnUpdate(
        (float val) => {
            // Updates stop once the camera reference is gone; Unity's == treats destroyed objects
            // as null.
            if(mainCamera == null) { return; }
            // "_Color" and "_SColor" are shader properties on shared Material assets, so every
            // renderer using these materials changes together.
            poleMat.SetColor("_Color", Color.Lerp(Themes[prevThemeIndex].PoleColor, Themes[currentThemeIndex].PoleColor, val));
            poleMat.SetColor("_SColor", Color.Lerp(Themes[prevThemeIndex].PoleColorSec, Themes[currentThemeIndex].PoleColorSec, val));
 
            mainCamera.backgroundColor = Color.Lerp(Themes[prevThemeIndex].BackgroundColor, Themes[currentThemeIndex].BackgroundColor, val);
 
            BumperMat.SetColor("_Color", Color.Lerp(Themes[prevThemeIndex].BumpersColor, Themes[currentThemeIndex].BumpersColor, val));
            BadBumperMat.SetColor("_Color", Color.Lerp(Themes[prevThemeIndex].BadBumpersColor, Themes[currentThemeIndex].BadBumpersColor, val));
        }
        ).setEase(LeanTweenType.easeInOutCirc);
 
        // ApplyColor leaves _currentTheme untouched, so GetBackgroundColor does not reflect a
        // change made here.
        AnimationUtils.SafeInvoke(ColorsChanged);
    }
 
    public void ApplyTheme(Theme theme, bool fade = true) {
        // The first call must pass fade false, or prevTheme is null inside the tween.
        // WorldBackground's first call from Start does pass false.
        Theme prevTheme = _currentTheme;
        _currentTheme = theme;
 
        if(!fade) {
            prevTheme = _currentTheme;
        }
 
        LeanTween.value(0, 1, 0.5f).setOnUpdate(
        (float val) => {
            if(mainCamera == null) { return; }
            poleMat.SetColor("_Color", Color.Lerp(prevTheme.PoleColor, _currentTheme.PoleColor, val));
            poleMat.SetColor("_SColor", Color.Lerp(prevTheme.PoleColorSec, _currentTheme.PoleColorSec, val));
 
            mainCamera.backgroundColor = Color.Lerp(prevTheme.BackgroundColor, _currentTheme.BackgroundColor, val);
 
            BumperMat.SetColor("_Color", Color.Lerp(prevTheme.BumpersColor, _currentTheme.BumpersColor, val));
            BadBumperMat.SetColor("_Color", Color.Lerp(prevTheme.BadBumpersColor, _currentTheme.BadBumpersColor, val));
        }
        ).setEase(LeanTweenType.easeInOutCirc);
 
        // Fires right after the tween starts, not when it ends. GetBackgroundColor already returns
        // the new theme's colour by then.
        AnimationUtils.SafeInvoke(ColorsChanged);
    }
 
    private void OnDestroy() {
    }
}
