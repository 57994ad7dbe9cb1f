/// <summary>
/// Static journal settings, holding only the market demand settings.
/// </summary>
public class JournalingStaticData
{
    public Journaling.JournalSettings MarketDemandsSettings = new Journaling.JournalSettings();
}
