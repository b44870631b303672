/*
 * JSON-mapped description of a cross-promotion, created either by Newtonsoft through the private
 * constructor or by CreateNewPromoData with a new UUID. IsActive decides whether it may be shown:
 * always in debug mode, otherwise only when enabled, with both store links, content URL and text
 * filled, and the current local time inside the optional From and To window.
 */
using Assets.HyperPromo.Scripts.Data;
using Newtonsoft.Json;
using System;

[JsonObject(MemberSerialization.OptOut)]
public class PromoData
{
    [JsonConstructor]
    PromoData() { }

    /// <summary>
    /// JsonProperty lets the deserializer fill UUID despite its private setter.
    /// </summary>
    [JsonProperty]
    public string UUID
    {
        get; private set;
    }

    public string Name
    {
        get;
        set;
    }

    public string AppStoreLink
    {
        get; set;
    }

    public string GooglePlayLink
    {
        get; set;
    }

    public bool IsActive
    {
        get
        {
            if (!GameConfiguration.DebugMode)
            {
                if (!Enabled)
                    return false;

                if (string.IsNullOrEmpty(AppStoreLink) ||
                   string.IsNullOrEmpty(GooglePlayLink) ||
                   string.IsNullOrEmpty(ContentUrl) ||
                   string.IsNullOrEmpty(Text))
                    return false;

                // Bounds are inclusive: with From on the 1st and To on the 10th a time on the 5th
                // passes, and a missing bound is not checked.
                if (From.HasValue && DateTime.Now < From)
                    return false;

                if (To.HasValue && DateTime.Now > To)
                    return false;

                return true;
            }
            else
            {
                return true;
            }
        }                
    }

    public string ContentUrl
    {
        get; set;
    }

    public string RelativeContentUrl
    {
        get; set;
    }

    public PromoContentType ContentType
    {
        get; set;
    }

    public string Text
    {
        get; set;
    }

    public DateTime? From
    {
        get; set;
    }

    public DateTime? To
    {
        get; set;
    }

    public bool Enabled
    {
        get; set;
    }

    public static PromoData CreateNewPromoData()
    {
        return new PromoData
        {
            UUID = Guid.NewGuid().ToString(),
        };
    }
}
