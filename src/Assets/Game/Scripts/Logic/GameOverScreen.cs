/*
 * Fills in and shows the game-over panel, and sends its button clicks to SharedUi to reload the
 * game, open the collection or return to the lobby.
 */
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public class GameOverScreen : MonoBehaviour
    {
        [SerializeField] private TextAdapter _scoreText;
        [SerializeField] private TextAdapter _highScoreText;

        public void Show(int score, int highScore)
        {
            _scoreText.text = score.ToString("N0");
            _highScoreText.text = highScore.ToString("N0");
            // Passing true includes inactive children, so the named objects are found before the
            // panel itself is activated.
            foreach(Transform t in GetComponentsInChildren<Transform>(true))
            {
                Debug.Log("游戏结束="+t.name);
                if(t.name == "Box info") t.gameObject.SetActive(false);
                // Replaces the retry label's text with a fixed string; the object named Retry text
                // must carry a TextAdapter.
                if(t.name == "Retry text") t.GetComponent<TextAdapter>().text="继续";
            }
            gameObject.SetActive(true);
        }

        public void OnClickedPlayAgain()
        {
            MonoSingleton<SharedUi>.instance.ReloadGameScene();
        }

        public void OnClickedBox()
        {
            MonoSingleton<SharedUi>.instance.LoadCollectionScene(true);
        }

        public void OnClickedBackToLobby()
        {
            MonoSingleton<SharedUi>.instance.LoadSubScene(0);
        }
    }
}
