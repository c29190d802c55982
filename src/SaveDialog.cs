// The order dialog: the owned hero with the highest intelligence speaks as the advisor.
public class SaveDialog : AutoDialog
{
    public UITexture heroTexture;
    Hero mostIntelligentHero;

    public void SetContent(string content, string title)
    {
        SetContent(title, content, ConfirmStyle.YesNo);
    }

    // Heroes not owned yet are skipped; Event_Gain calls this again when one is gained.
    public void UpdateMostIntelligentHero(Hero hero)
    {
        if (hero.IsGained && (mostIntelligentHero == null || hero.Intelligence > mostIntelligentHero.Intelligence))
        {
            mostIntelligentHero = hero;
            ArtResManager.LoadHeroImage(hero.SpriteNameText, heroTexture, false);
        }
    }
}
