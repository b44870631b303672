using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One star of a ten-level group, for the group's _level-th level. It shows until that level is
/// passed, then fades; a level ending in 0 ends the group and fades every star.
/// </summary>
public class PachinkoStarHider : MonoBehaviour
{
    [SerializeField] private int _level;
    private Image _image;
    void Start()
    {
        _image = GetComponent<Image>();
        _image.color = Color.clear;
        LevelManager.LevelUp += OnLevelUp;
    }

    private void OnLevelUp(int level)
    {
        // level % 10 is the position in the group. For example, with _level 3, level 15 gives 5,
        // so the star fades out. Position 0 ends the group, so all stars fade.
        if ((_level < level % 10) || level % 10 == 0)
        {
            GenericAnimations.FadeUIImage(_image, 0f, 1f);
        }
        else
        {
            _image.color = Color.white;
        }
    }

    private void OnDestroy()
    {
        LevelManager.LevelUp -= OnLevelUp;
    }
}
