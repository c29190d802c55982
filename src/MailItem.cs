/*
 * Binds one MailData to the widgets of its list row and passes clicks on to Event_OnClick
 * subscribers. Setting MailData fills the labels and then calls RefreshReadState. RefreshReadState
 * can be called again after the mail's read flag changes, but only after MailData has been set.
 */
using System;
using UnityEngine;

// One mail in the mailbox list: title, sender, date, unread and attachment marks.
public class MailItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel fromLabel;
    public UILabel timeLabel;
    public UISprite envelope;
    public GameObject unreadMark;
    public GameObject attachmentIcon;
    public event Action<MailItem> Event_OnClick;

    MailData mailData;

    public MailData MailData
    {
        get { return mailData; }
        set
        {
            mailData = value;
            titleLabel.text = value.title;
            fromLabel.text = value.from;
            // begin is unix seconds.
            timeLabel.text = DateTimeOffset.FromUnixTimeSeconds(value.begin).LocalDateTime.ToString("yyyy-MM-dd HH:mm");
            RefreshReadState();
        }
    }

    public void RefreshReadState()
    {
        unreadMark.SetActive(!mailData.read);
        // The envelope sprite is built from the type and the read flag; for example, an unread
        // mail of type 2 gives mail_type_2_closed.
        envelope.spriteName = string.Format("mail_type_{0}_{1}", mailData.type, mailData.read ? "open" : "closed");
        // The attachment icon shows only while the mail is unread.
        attachmentIcon.SetActive(mailData.hasAttachment && !mailData.read);
    }

    public void OnClick()
    {
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}
