/*
 * Editor-created asset holding a BaseGameConfiguration and a remote configuration URL, both
 * read-only at runtime; Filename and FullPath name the asset under a Resources folder.
 */
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using UnityEngine;

[CreateAssetMenu(fileName = "New hyper engine configuration", menuName = "Hyper Engine/Hyper Engine configuration file", order = 0)]
public class HyperEngineConfig : ScriptableObject
{
    public const string Filename = "Hyper Engine Config";
    public const string FullPath = "Resources/Hyper Engine Config";

    [SerializeField]
    BaseGameConfiguration _configuration;

    [SerializeField]
    string _remoteConfigUrl;

    public string RemoteConfigUrl
    {
        get { return _remoteConfigUrl; }
    }

    public BaseGameConfiguration Configuration
    {
        get { return _configuration; }
    }
}
