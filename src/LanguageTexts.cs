/// <summary>
/// Plain holder for the translated UI strings of one language.
/// </summary>
public class LanguageTexts
{
    public string Score;
    public string Continue;
    public string Skip;
    public string BestScore;
    public string Level;
    public string Bonus;
}
