namespace QuadeVo.AtoB
{
    /// <summary>
    /// Kinds of flying item; a name is the key of its body in ItemsBodies.
    /// </summary>
    public enum BodyType
    {
        Coins
    }
}
