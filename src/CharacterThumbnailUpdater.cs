/*
 * Swaps this object's Image sprite whenever CharacterLoader raises a new thumbnail, and
 * unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterThumbnailUpdater : MonoBehaviour {
    private void Start() {
        CharacterLoader.NewCharacterThumbnail += OnCharacterChange;
    }

    void OnCharacterChange(Sprite sprite) {
        GetComponent<Image>().sprite = sprite;
    }

    void OnDestroy() {
        CharacterLoader.NewCharacterThumbnail -= OnCharacterChange;
    }
}
