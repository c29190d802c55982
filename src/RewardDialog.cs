/*
 * Turns a reward set into a text list with a confirm button and controls a star effect and an
 * animated label. SetContent rebuilds the text, callbacks and button label, then calls Init so
 * both effects start hidden until PlayStartVFX or PlayTextAnimation shows them. A separate tip
 * names heroes converted to hero souls and is skipped for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RewardDialog : AutoDialog
{
    public ParticleSystem vfxStar;
    public UILabel animLabel;

    public override void Init()
    {
        vfxStar.gameObject.SetActive(false);
        animLabel.gameObject.SetActive(false);
    }

    // Lists each reward as "name xnum"; the button runs confirmCallback, the close button closeCallback.
    public void SetContent(string title, string buttonText, RewardDataObject rewards, Action confirmCallback, Action closeCallback)
    {
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < rewards.typeList.Count; i++)
        {
            // Reward i is read from three parallel lists at index i, so idList and numList must be
            // at least as long as typeList.
            text.AppendLine(string.Format("{0} x{1}", ItemIcon.NameText((ItemType)rewards.typeList[i], rewards.idList[i]), rewards.numList[i]));
        }
        SetContent(title, text.ToString().TrimEnd(), ConfirmStyle.Yes);
        SetYesButtonText(buttonText);
        // The confirm result bool is dropped. The wrapper only guards against a null
        // confirmCallback.
        SetConfirmCallback(delegate(bool result)
        {
            if (confirmCallback != null)
            {
                confirmCallback();
            }
        });
        SetCloseCallback(closeCallback);
        Init();
    }

    public void PlayStartVFX()
    {
        vfxStar.gameObject.SetActive(true);
        vfxStar.Play();
    }

    public void PlayTextAnimation(string text)
    {
        animLabel.text = text;
        animLabel.gameObject.SetActive(true);
    }

    public void ShowHeroConvertToHeroSoulTip(List<int> heroIds)
    {
        if (heroIds.Count > 0)
        {
            string names = string.Join(", ", heroIds.ConvertAll(HeroName));
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("hero_convert_to_hero_soul"), names), string.Empty, ConfirmStyle.NoButton);
        }
    }

    static string HeroName(int heroId)
    {
        return ItemIcon.NameText(ItemType.Hero, heroId);
    }
}
