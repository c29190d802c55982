using System;
using SLGSanGuo.DataClass;

// What resources, workers and props show of their table row.
public class NamedItem
{
    protected readonly NamedData data;

    public NamedItem(NamedData data)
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

// A resource the player holds (raw goods and the equipment made from them).
public class Resource : NamedItem
{
    public event Action<Resource> Event_CountChanged;

    int count;

    public Resource(ResourceData data) : base(data)
    {
    }

    public ResourceId Id
    {
        get { return (ResourceId)data.ID; }
    }

    public ResourceData ResourceData
    {
        get { return (ResourceData)data; }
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
}

// A kind of worker (civilians are the ones soldiers are recruited from).
public class Worker : NamedItem
{
    public int PopulationCount;

    public Worker(WorkerData data) : base(data)
    {
    }
}

// A prop (item) the player holds, such as rename cards.
public class Prop : NamedItem
{
    public int PropCount;

    public Prop(PropData data) : base(data)
    {
    }
}
