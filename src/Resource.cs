using System;
using SLGSanGuo.DataClass;

// A resource the player holds (raw goods and the equipment made from them).
public class Resource
{
    public event Action<Resource> Event_CountChanged;

    readonly ResourceData data;
    int count;

    public Resource(ResourceData data)
    {
        this.data = data;
    }

    public ResourceId Id
    {
        get { return (ResourceId)data.ID; }
    }

    public ResourceData ResourceData
    {
        get { return data; }
    }

    public int ResourceCount
    {
        get { return count; }
        set
        {
            count = value;
            if (Event_CountChanged != null)
            {
                Event_CountChanged(this);
            }
        }
    }

    public string NameText
    {
        get { return LocalizationTool.GetText(data.Name); }
    }

    public string DescriptionText
    {
        get { return LocalizationTool.GetText(data.Desc); }
    }

    public string SpriteNameText
    {
        get { return data.Image; }
    }
}

// A kind of worker (civilians are the ones soldiers are recruited from).
public class Worker
{
    public int PopulationCount;
    readonly WorkerData data;

    public Worker(WorkerData data)
    {
        this.data = data;
    }

    public string NameText
    {
        get { return LocalizationTool.GetText(data.Name); }
    }

    public string DescriptionText
    {
        get { return LocalizationTool.GetText(data.Desc); }
    }

    public string SpriteNameText
    {
        get { return data.Image; }
    }
}

// A prop (item) the player holds, such as rename cards.
public class Prop
{
    public int PropCount;
    readonly PropData data;

    public Prop(PropData data)
    {
        this.data = data;
    }

    public string NameText
    {
        get { return LocalizationTool.GetText(data.Name); }
    }

    public string SpriteNameText
    {
        get { return data.Image; }
    }
}
