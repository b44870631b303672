using UnityEngine;

public class GameStarter : MonoBehaviour {
	// Use this for initialization
	void Start () {
        // The argument selects which sub-scene the shared UI loads at launch.
        MonoSingleton<SharedUi>.instance.LoadSubScene(SceneConsts.Game);
        Debug.Log("开始游戏");
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
