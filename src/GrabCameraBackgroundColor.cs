/*
 * Keeps the Image's color equal to ThemeChanger's background color, set in Start and again on each
 * ColorsChanged event, and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GrabCameraBackgroundColor : MonoBehaviour
{
    private Image _image;
    
    void Start()
    {
        _image = GetComponent<Image>();
        ThemeChanger.ColorsChanged += OnColorChanged;
        _image.color = ThemeChanger.instance.GetBackgroundColor();
    }

    private void OnColorChanged()
    {
        _image.color = ThemeChanger.instance.GetBackgroundColor();
    }

    private void OnDestroy()
    {
        ThemeChanger.ColorsChanged -= OnColorChanged;
    }
}
