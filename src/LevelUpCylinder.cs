/*
 * Scrolls its own material's main texture vertically once at start, from offset 1 to -0.4 over 0.6
 * s with circular ease-out.
 */
using UnityEngine;

public class LevelUpCylinder : MonoBehaviour
{
    private Material material;
    private void Start()
    {
        material = GetComponent<MeshRenderer>().material;
        var tween = LeanTween.value(1, -0.4f, 0.6f).setOnUpdate(
            val =>
            {
                material.SetTextureOffset("_MainTex", Vector2.up * val);
            });

        tween.setEase(LeanTweenType.easeOutCirc);
    }


    private void Update()
    {
        
    }
}
