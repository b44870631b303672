/// <summary>
/// Ad kinds; the names are sent as the analytics ad type.
/// </summary>
public enum AdTypes
{
    Interstitial,
    Rewarded
}
