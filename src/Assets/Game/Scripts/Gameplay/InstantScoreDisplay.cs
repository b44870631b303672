/*
 * Shows a floating score label that drifts away and fades out, then destroys its own object. Show
 * sets the text, starts the fade coroutine and schedules destruction at twice the show time, so
 * both tweens finish before the object goes.
 */
using System.Collections;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    public class InstantScoreDisplay : MonoBehaviour
    {
        [SerializeField] private Vector3 generalMoveDirection;
        [SerializeField] private TextAdapter scoreText;
        [SerializeField] private float _showTime = 0.7f;
        [SerializeField] private float randomPosFactor = 0.3f;

        public void Show(string text)
        {
            scoreText.text = text;
            if (this.gameObject == null)
            {
                return;
            }
            StartCoroutine(DelayedFadeOut());
            Destroy(this.gameObject, _showTime*2);
        }

        private IEnumerator DelayedFadeOut()
        {
            var baseColor = scoreText.color;
            var basePos = transform.localPosition;
            // A random offset whose length is at most the drift length times randomPosFactor. For
            // example, a drift length of 2 with factor 0.3 gives up to 0.6.
            var randomPos = Random.insideUnitSphere * generalMoveDirection.magnitude * randomPosFactor;
            LeanTween.value(1f, 0f, _showTime).setEase(LeanTweenType.easeOutSine).setOnUpdate(val =>
            {
                // Tween callbacks can keep firing after the object is destroyed; Unity's null
                // check stops them from touching a destroyed transform.
                if (this == null)
                {
                    return;
                }
                // val runs from 1 to 0, so the label moves from basePos to basePos plus the drift
                // and the random offset.
                transform.localPosition = Vector3.Lerp(basePos + generalMoveDirection + randomPos, basePos, val);
            });
            // Fading starts halfway through the move and lasts half the show time, so the move and
            // the fade end together.
            yield return new WaitForSeconds(_showTime / 2f);
            LeanTween.value(1f, 0f, _showTime / 2f).setEase(LeanTweenType.easeOutSine).setOnUpdate(val =>
            {
                if (this == null)
                {
                    return;
                }
                scoreText.color = new Color(baseColor.r, baseColor.g, baseColor.b, val);
            });
        }
    }
}
