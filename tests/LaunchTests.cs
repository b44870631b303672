using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void LaunchLoadsTextsMenuAndTheGameSubScene()
    {
        Launch();
        Assert.Equal("EN", LocalizationManager.instance.CurrentLanguage);
        Assert.True(SceneManager.GetSceneByBuildIndex(SceneConsts.SharedUi).isLoaded);
        Assert.NotNull(Object.FindObjectOfType<Player>());
        Assert.Empty(Host.Exceptions);
    }
}
