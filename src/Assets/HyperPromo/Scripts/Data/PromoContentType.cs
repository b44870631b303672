namespace Assets.HyperPromo.Scripts.Data
{
    /// <summary>
    /// What a promo shows: an image, or a movie played through the video player.
    /// </summary>
    public enum PromoContentType
    {
        Image,
        Movie
    }
}
