/*
 * Sums, over every taken equipment, the upstream resources one unit needs, then finds how many
 * units the stock can cover after earlier reservations, capped by maxCount. Reservations
 * accumulate in ConsumingResourceList across calls, so several CondiProduce calls in a row draw on
 * one shared budget. Reset clears both the taken equipment and the reservations.
 */
using System;
using System.Collections.Generic;

// Works out how much more equipment could be made from the upstream resources still unspent,
// without spending anything: a dry run for the recruit dialog.
public class CondiEquipmentProducer
{
    readonly List<Resource> equipments = new List<Resource>();
    readonly List<ConsumingResource> consumingResourceList = new List<ConsumingResource>();

    public List<ConsumingResource> ConsumingResourceList
    {
        get { return consumingResourceList; }
    }

    public void TakeEquipment(Resource equipment)
    {
        equipments.Add(equipment);
    }

    // Produces up to maxCount more units of every taken equipment; returns how many could be made.
    public int CondiProduce(int maxCount)
    {
        Dictionary<ResourceId, int> perUnit = new Dictionary<ResourceId, int>();
        foreach (Resource equipment in equipments)
        {
            foreach (Pair<int, int> need in equipment.ResourceData.ConsumeResourceList)
            {
                ResourceId id = (ResourceId)need.d1;
                // Equipments sharing an input add up, so two equipments needing 2 and 3 of one
                // resource need 5 of it per round.
                perUnit[id] = (perUnit.ContainsKey(id) ? perUnit[id] : 0) + need.d2;
            }
        }
        int count = maxCount;
        foreach (KeyValuePair<ResourceId, int> pair in perUnit)
        {
            // Reads the reservation without adding it to the list, so a lookup alone leaves no
            // entry behind.
            int left = GameSystem.Resources[pair.Key].ResourceCount - Consuming(pair.Key, false).condiConsumedCount;
            // With stock 12, reserved 2 and 5 needed per round this gives 10 / 5 = 2; a negative
            // remainder is clamped to 0 and gives 0.
            count = Math.Min(count, Math.Max(0, left) / pair.Value);
        }
        // Nothing is reserved unless at least one round fits.
        if (count <= 0)
        {
            return 0;
        }
        foreach (KeyValuePair<ResourceId, int> pair in perUnit)
        {
            Consuming(pair.Key, true).condiConsumedCount += count * pair.Value;
        }
        return count;
    }

    public void Reset()
    {
        equipments.Clear();
        consumingResourceList.Clear();
    }

    /// <summary>
    /// Linear search by id; with add false an unlisted id gets a fresh zero entry that is returned
    /// but not kept.
    /// </summary>
    ConsumingResource Consuming(ResourceId id, bool add)
    {
        foreach (ConsumingResource c in consumingResourceList)
        {
            if (c.resourceId == id)
            {
                return c;
            }
        }
        ConsumingResource created = new ConsumingResource();
        created.resourceId = id;
        if (add)
        {
            consumingResourceList.Add(created);
        }
        return created;
    }
}

public class ConsumingResource
{
    public ResourceId resourceId;
    public int condiConsumedCount;
}
