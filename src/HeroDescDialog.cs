/*
 * Fills the dialog with a hero's image, puts the hero's name and the localized names of its
 * unlocked skills (one per line) into it, then shows it.
 */
using System.Text;

public class HeroDescDialog : AutoDialog
{
    public UITexture heroTexture;

    // Shows the hero's picture, name and unlocked skills.
    public void ShowHeroDescDialog(Hero hero)
    {
        ArtResManager.LoadHeroImage(hero.SpriteNameText, heroTexture, false);
        StringBuilder skills = new StringBuilder();
        foreach (HeroSkill skill in hero.heroSkillList)
        {
            if (!skill.IsLocked)
            {
                skills.AppendLine(LocalizationTool.GetText(skill.skillData.Name));
            }
        }
        // TrimEnd drops the newline AppendLine leaves after the last skill; a hero with no
        // unlocked skills gets an empty body.
        SetContent(hero.NameText, skills.ToString().TrimEnd(), ConfirmStyle.NoButton);
        anyTouchClose = true;
        Show();
    }
}
