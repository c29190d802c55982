using System.Collections.Generic;
using SimpleJson;

// One mail of the mailbox list. type: 1 system, 2 battle report, 3 announcement.
public class MailData
{
    public int Id;
    public string title;
    public string content;
    public string from;
    public int type;
    public long begin;
    public bool read;
    public bool hasAttachment;
    public JsonObject mailRewards;
    public int pkLogId;
}

// What a reward gave: element i of the three lists is one reward (ItemType, id, num); and the
// heroes already owned that became souls.
public class RewardDataObject
{
    public List<int> typeList = new List<int>();
    public List<int> idList = new List<int>();
    public List<int> numList = new List<int>();
    public List<int> convertedHeroSoulList = new List<int>();
}
