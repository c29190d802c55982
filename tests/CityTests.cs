/*
 * Tests of the city level-up page, the building list and its descriptions. Each test builds a Game
 * through NewGame, which edits the state file text, boots it, and then either sets model values
 * such as City.Level, a building's level or a hero's level, or clicks page handlers. It checks
 * labels, scroll positions and the tutorial index, advancing frames for the animated parts. The
 * last test also logs in again and checks the saved building.
 */
using System.IO;
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;
using static BuildingId;

public class CityTests
{
    static string B(int id, int level, int state, string heros)
    {
        // Every building built here has 120 seconds remaining; heros is a comma-separated list of
        // hero ids.
        return "{\"id\": " + id + ", \"level\": " + level + ", \"state\": " + state + ", \"remain\": 120, \"heros\": [" + heros + "]}";
    }

    /// <summary>
    /// Eight buildings, ids 1 to 7 and 9. Only id 7 has state 2.
    /// </summary>
    static readonly string Buildings = string.Join(", ", B(1, 2, 0, "1"), B(2, 1, 0, "1"), B(3, 1, 0, "4"), B(4, 1, 0, "2"), B(5, 1, 0, "4"), B(6, 1, 0, "4"), B(7, 1, 2, "3"), B(9, 1, 0, ""));
    const string Heros = "{\"id\": 1, \"level\": 2}, {\"id\": 2, \"level\": 2}, {\"id\": 3, \"level\": 1}, {\"id\": 4, \"level\": 1}";

    // Named player at a tutorial step, vip 2 (+1 sub-city, +2 people); ownState: the buildings and heroes above;
    // remain: seconds left of the Army Train House's upgrade.
    static Game NewGame(int tutorialIndex, bool ownState = false, int remain = 120)
    {
        return new Game(f =>
        {
            // Both Replace calls need this exact text in the state file; on a mismatch they change
            // nothing, without error.
            string s = File.ReadAllText(f).Replace("\"name\": \"\", \"tutorialIndex\": 1, \"vip\": 1", "\"name\": \"Liu Bei\", \"tutorialIndex\": " + tutorialIndex + ", \"vip\": 2")
                .Replace("\"remain\": 120", "\"remain\": " + remain);
            if (ownState)
            {
                // Everything from "buildings" up to "soldiers" is replaced, so the file's own
                // buildings and any heros between them are dropped.
                int a = s.IndexOf("\"buildings\""), b = s.IndexOf("\"soldiers\"");
                s = s.Substring(0, a) + "\"buildings\": [" + Buildings + "],\n  \"heros\": [" + Heros + "],\n  " + s.Substring(b);
            }
            File.WriteAllText(f, s);
        });
    }

    static CityLevelUpUI LevelUpPage()
    {
        CityLevelUpUI ui = UISystem.Instance.cityLevelUpUI;
        // Gives scrollTop a known y of 200 before the page is shown.
        ui.scrollTop.transform.localPosition = new Vector3(0, 200, 0);
        return ui;
    }

    static BuildingItem Item(BuildingId id)
    {
        return Engine.FindAll<BuildingItem>().First(i => i.Building == GameSystem.Buildings[id]);
    }

    static string Desc(BuildingId id)
    {
        return Item(id).descriptionLabel.text;
    }

    static string Click(BuildingId id)
    {
        // Cleared first, so an empty return means this click raised no message.
        UISystem.Instance.commonDlg.contentLabel.text = "";
        Item(id).GetComponent<UIButton>().OnClick();
        return UISystem.Instance.commonDlg.contentLabel.text;
    }

    [Fact]
    public void CityDetailNextLevelPreviewsTheNextLevel()
    {
        using (Game game = NewGame(7))
        {
            game.Boot();
            CityLevelUpUI ui = LevelUpPage();
            UISystem.Instance.cityUI.CityComponentHomeTownOnClick();
            Game.One<CityDetailUI>().ButtonNextLevelOnClick();
            Assert.True(ui.IsVisible);
            Assert.Equal("Prefecture(Preview)", ui.titleLabel.text);
            Assert.Equal(new[] { "Army Academy" }, ui.buildingItems.Where(i => i.gameObject.activeSelf).Select(i => i.nameLabel.text));
            Assert.Equal(new[] { "Shieldman" }, ui.soldierItems.Where(i => i.gameObject.activeSelf).Select(i => i.nameLabel.text));
            // vip 2 adds one sub-city, so the preview shows 3 -> 4 rather than the base values.
            Assert.Equal("3 -> 4", ui.subCityMaxLabel.text);
            Assert.Equal("4 -> 5", ui.heroSlotMaxlabel.text);
            Assert.Equal("300 -> 400", ui.armySoldierMaxLabel.text);
            // The star effect stays hidden in preview.
            Assert.False(ui.vfxStar.gameObject.activeSelf);
            Assert.Equal(200f, ui.scrollBottom.transform.localPosition.y);
            // Over 21 frames, scrollBottom moves from y 200 to -200.
            game.Frames(21);
            Assert.Equal(-200f, ui.scrollBottom.transform.localPosition.y);
        }
    }

    [Fact]
    public void CityLevelRiseShowsTheLevelUpAndClosingFiresTheEvent()
    {
        using (Game game = NewGame(TutorialManager.Index_ViewCityLevelUp))
        {
            game.Boot();
            CityLevelUpUI ui = LevelUpPage();
            int closed = 0;
            ui.Event_Page_Close += () => closed++;
            // Raising the level alone opens the page, as the real page and not a preview.
            City.Level = 4;
            Assert.True(ui.IsVisible);
            Assert.Equal("Prefecture", ui.titleLabel.text);
            Assert.True(ui.vfxStar.gameObject.activeSelf);
            game.Frames(21);
            // The tutorial reaches its close step once the 21-frame animation ends.
            Assert.Equal(TutorialManager.Index_CloseCityLevelUp, TutorialManager.CurrentIndex);
            ui.ButtonCollapseOnClick();
            game.Frames(10);
            // After 10 frames the closing is still running; it finishes within 21.
            Assert.True(ui.IsVisible);
            game.Frames(11);
            Assert.False(ui.IsVisible);
            Assert.Equal(200f, ui.scrollBottom.transform.localPosition.y);
            // Closing fires the event exactly once and moves the tutorial on to its next step.
            Assert.Equal(1, closed);
            Assert.Equal(TutorialManager.Index_GotoZhuanJia, TutorialManager.CurrentIndex);
        }
    }

    [Fact]
    public void PreviewClosesWithoutTheCloseEvent()
    {
        using (Game game = NewGame(TutorialManager.Index_ViewCityLevelUpAgain))
        {
            game.Boot();
            CityLevelUpUI ui = LevelUpPage();
            int closed = 0;
            ui.Event_Page_Close += () => closed++;
            // true opens the level 5 content as a preview, which shows no building items.
            ui.ShowCityLevelUpContent(5, true);
            game.Frames(21);
            Assert.Equal(TutorialManager.Index_CloseCityLevelUpAgain, TutorialManager.CurrentIndex);
            Assert.DoesNotContain(ui.buildingItems, i => i.gameObject.activeSelf);
            ui.ButtonCollapseOnClick();
            game.Frames(21);
            Assert.False(ui.IsVisible);
            // A closed preview fires no close event, yet the tutorial still finishes.
            Assert.Equal(0, closed);
            Assert.True(TutorialManager.TutorialFinish);
        }
    }

    [Fact]
    public void JumpToBuildingListsTheBuildingsAndScrollsToIt()
    {
        using (Game game = NewGame(7, true))
        {
            game.Boot();
            UISystem.JumpToPage(UIPageIndex.Building, (int)Tower);
            Assert.True(UISystem.Instance.buildingUI.IsVisible);
            // Nine items are listed for the eight buildings in the edited state.
            Assert.Equal(9, Engine.FindAll<BuildingItem>().Count());
            BuildingItem tower = Item(Tower);
            Assert.Equal("Tower Lv.1", tower.titleLabel.text);
            Assert.Equal("Defence bonus 5% ", tower.descriptionLabel.text);
            Assert.NotEqual(0f, tower.transform.localPosition.x);
            // The scroll view is offset by minus the tower's x, so the tower is brought to x 0.
            Assert.Equal(-tower.transform.localPosition.x, UISystem.Instance.buildingUI.scrollView.transform.localPosition.x);
        }
    }

    [Fact]
    public void DescriptionsCountUnlockedSkillsAndFollowTheirChanges()
    {
        using (Game game = NewGame(7, true))
        {
            game.Boot();
            // Parts between [6699fa] and [-] are NGUI colour tags that mark the bonus in the text.
            Assert.Equal("Population limit 205, 3 per worker ([6699fa]+5[-])", Desc(House));
            Assert.Equal("Heals 10% of the wounded ", Desc(MedicalHouse));
            Assert.Equal("Wall strength 10% ([6699fa]+10%[-])", Desc(Wall));
            Assert.Equal("Protects 1000 of each resource ([6699fa]+200[-])", Desc(StoreHouse));
            Assert.Equal("Trade bonus 5% ([6699fa]+10%[-])", Desc(PostHouse));
            Assert.Equal("Trains soldiers Training time -[6699fa]10%[-]", Desc(ArmyTrainHouse));
            Assert.Equal("Trains heroes ", Desc(HeroTrainHouse));
            Assert.Equal("Hero Train House", Item(HeroTrainHouse).titleLabel.text);
            Assert.Equal("Researches soldier equipment.", Desc(ArmyAcademy));
            Assert.True(Item(ArmyTrainHouse).hammerRot.activeSelf);
            Assert.False(Item(Tower).hammerRot.activeSelf);

            GameSystem.Heros[HeroId.LiuBei].Level = 3;
            // Raising Liu Bei to level 3 unlocks the medical bonus, and the description updates
            // with no refresh call.
            Assert.Equal("Heals 10% of the wounded ([6699fa]+10%[-])", Desc(MedicalHouse));
            Player.Vip = 3;
            // vip 3 raises the people per worker from 3 to 4.
            Assert.Equal("Population limit 205, 4 per worker ([6699fa]+5[-])", Desc(House));
            Building tower = GameSystem.Buildings[Tower];
            tower.AddHero(GameSystem.Heros[HeroId.GuanYu]);
            // Assigning Guan Yu to the tower adds its +5%.
            Assert.Equal("Defence bonus 5% ([6699fa]+5%[-])", Desc(Tower));
            tower.StartBuild(60);
            Assert.True(Item(Tower).hammerRot.activeSelf);
            string channel = NetworkManager.channel;
            // Under cn-desktop the level change builds the title one letter per line. The channel
            // is restored in finally so that other tests see the shipped one.
            NetworkManager.channel = "cn-desktop";
            try
            {
                tower.Level = 2;
            }
            finally
            {
                NetworkManager.channel = channel;
            }
            Assert.False(Item(Tower).hammerRot.activeSelf);
            Assert.Equal("T\no\nw\ne\nr\n Lv.2", Item(Tower).titleLabel.text);
            Assert.Equal("Defence bonus 10% ([6699fa]+5%[-])", Desc(Tower));
        }
    }

    [Fact]
    public void TrainingBuildingsOpenTheirPageOnlyWhenBuiltAndNotUpgrading()
    {
        using (Game game = NewGame(7, true))
        {
            game.Boot();
            UISystem.Instance.mainUI.ButtonBuildingOnClick();
            // The Army Train House in the edited state is still upgrading, so its page is refused.
            Assert.Equal("Not available while building.", Click(ArmyTrainHouse));
            Assert.Equal("Build it first.", Click(HeroTrainHouse));
            GameSystem.Buildings[ArmyAcademy].StartBuild(60);
            Assert.Equal("Not available while building.", Click(ArmyAcademy));
            GameSystem.Buildings[ArmyTrainHouse].Level = 2;
            // Setting the level ends the upgrade, so the click opens the page and raises no
            // message.
            Assert.Equal("", Click(ArmyTrainHouse));
            Assert.True(UISystem.Instance.armyTrainingUI.IsVisible);
            GameSystem.Buildings[HeroTrainHouse].Level = 1;
            Click(HeroTrainHouse);
            Assert.True(UISystem.Instance.heroTrainingUI.IsVisible);
            GameSystem.Buildings[ArmyAcademy].Level = 2;
            Click(ArmyAcademy);
            Assert.True(UISystem.Instance.armyAcademyUI.IsVisible);
        }
    }

    [Fact]
    public void AnUpgradeEndsOnTimeWithTheLevelUpAndTheNextLoginKeepsTheLevel()
    {
        using (Game game = NewGame(7, remain: 2))
        {
            game.Boot();
            UISystem.Instance.mainUI.ButtonBuildingOnClick();
            BuildingItem item = Item(ArmyTrainHouse);
            Assert.Equal("Army Train House Lv.1", item.titleLabel.text);
            Assert.True(item.hammerRot.activeSelf);
            game.RunUntil(() => !item.hammerRot.activeSelf, 5000);
            Assert.Equal("Army Train House Lv.2", item.titleLabel.text);
            // The end of the upgrade plays the level-up glow.
            Assert.True(item.buildingLevelUpVFX.glow.gameObject.activeSelf);
            Assert.Equal("", Click(ArmyTrainHouse));
            Assert.True(UISystem.Instance.armyTrainingUI.IsVisible);

            JsonObject reply = null;
            // Logging in again returns the saved state, and the finished upgrade must show in it.
            NetworkManager.Instance.Login(r => reply = r);
            game.RunUntil(() => reply != null);
            JsonObject b = ((JsonArray)reply["buildings"]).Cast<JsonObject>().First(o => (long)o["id"] == 7);
            Assert.Equal(2L, b["level"]);
            Assert.Equal(0L, b["state"]);
            // The saved building has level 2, state 0 and no remain key left.
            Assert.False(b.ContainsKey("remain"));
        }
    }
}
