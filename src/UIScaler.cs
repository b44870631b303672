/*
 * Keeps the UI root enlarged to 2.2 times while SegmentsCreator has not rotated to the start, then
 * shrinks it to normal and hides the tutorial once RotatedToStart turns true. The same wait
 * restarts after the app resumes from a pause. On Player.PlayerDied the UI scales back out to 2.2.
 * Start also switches off tutorial children whose names contain "TMP SubMeshUI" and calls
 * SDK.GameADprestrain.
 */
using UnityEngine;
using System.Collections;
 
public class UIScaler : MonoBehaviour {
 
    [SerializeField] private GameObject _tutorial;
 
    private void Start() {
        Player.PlayerDied += ScaleOut;
 
        if(!SegmentsCreator.instance.RotatedToStart) {
            transform.localScale = Vector3.one * 2.2f;
            StartCoroutine(WaitForButtonsHide());
        }
        // The result includes _tutorial's own transform as well as its active descendants.
        foreach(Transform child in _tutorial.GetComponentsInChildren<Transform>()) {
            Debug.Log("开始提示="+child.name);
          if(child.name.Contains("TMP SubMeshUI")) {
                child.gameObject.SetActive(false);
            }
        }
        SDK.GameADprestrain();
    }
 
    private bool _wasInPause;
 
    private void OnApplicationPause(bool paused) {
        if (!paused) {
            // Acts only if a pause was seen first. When the rotation is already done, it goes
            // straight to normal scale.
            if(_wasInPause) {
                if(!SegmentsCreator.instance.RotatedToStart) {
                    transform.localScale = Vector3.one * 2.2f;
                    StartCoroutine(WaitForButtonsHide());
                    _wasInPause = false;
                }
                else {
                    ScaleToNormal();
                    _wasInPause = false;
                }
            }
        }
        else {
            _wasInPause = true;
        }
    }
 
    private IEnumerator WaitForButtonsHide() {
        // The condition is checked once per frame until SegmentsCreator reports the rotation
        // finished.
        yield return new WaitUntil(() => {
            return SegmentsCreator.instance.RotatedToStart;
        });
 
        ScaleToNormal();
    }
 
    public void ScaleToNormal() {
         LeanTween.scale(gameObject, Vector3.one, 0.6f).setEaseOutQuad();
         // The tutorial is hidden at the start of the shrink, not after it ends.
         _tutorial.SetActive(false);
    }
 
    public void ScaleOut() {
        LeanTween.scale(gameObject, Vector3.one * 2.2f, 0.3f).setEaseOutQuad();
    }
 
    private void OnDestroy() {
        Player.PlayerDied -= ScaleOut;
    }
}
