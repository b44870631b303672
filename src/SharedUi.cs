using Assets.Game.Scripts.Lobby;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The shared UI of the MenuScreen scene (lobby buttons, coin text, back button). It loads the
/// sub-scenes of SceneConsts additively beside its own scene.
/// </summary>
public class SharedUi : MonoSingleton<SharedUi>
{
    [SerializeField] private GameObject _lobbyButtons;
    [SerializeField] private TextAdapter _coinText;
    [SerializeField] private GameObject _backButton;

    private int _subScene = -1;
    private bool _collectionFromGameOver;

    /// <summary>
    /// A loaded sub-scene other than the collection becomes the active scene, so the objects its
    /// scripts create without a parent go with it when it unloads.
    /// </summary>
    protected override void InternalInit()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected override void InternalOnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == _subScene) SceneManager.SetActiveScene(scene);
    }

    public bool ShowBackButtonInGame
    {
        set { _backButton.SetActive(value); }
    }

    /// <summary>
    /// Replaces the current sub-scene with this build index, which opens at the lobby start screen.
    /// </summary>
    public void LoadSubScene(int sceneIndex)
    {
        // Unloading resolves the old scene now; the new one loads on the next frame.
        if (_subScene >= 0) SceneManager.UnloadSceneAsync(_subScene);
        _subScene = sceneIndex;
        SceneManager.LoadScene(sceneIndex, LoadSceneMode.Additive);
        SetLobbyButtons(true);
    }

    public void ReloadGameScene()
    {
        LoadSubScene(SceneConsts.Game);
    }

    /// <summary>
    /// Opens the collection over the current sub-scene. fromGameOver is true from the game-over
    /// screen, which stays for the player to go on from when it closes; from the lobby (false) the
    /// lobby buttons come back then.
    /// </summary>
    public void LoadCollectionScene(bool fromGameOver)
    {
        _collectionFromGameOver = fromGameOver;
        SceneManager.LoadScene(SceneConsts.Collection, LoadSceneMode.Additive);
    }

    public void UnloadCollection()
    {
        SceneManager.UnloadSceneAsync(SceneConsts.Collection);
        if (!_collectionFromGameOver) SetLobbyButtons(true);
    }

    public void HideLobbyButtons()
    {
        SetLobbyButtons(false);
    }

    /// <summary>
    /// Shows the coins of the cached progress (true) or of the saved one (false).
    /// </summary>
    public void UpdateCurrency(bool useCache)
    {
        _coinText.text = PlayerProgression.GetPlayerProgress(useCache).Currency.ToString("N0");
    }

    void SetLobbyButtons(bool show)
    {
        _lobbyButtons.SetActive(show);
        if (show) UpdateCurrency(true);
        Lobby.SetStartScreenOn(show);
    }
}
