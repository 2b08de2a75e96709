using UnityEngine;

/// <summary>
/// Map of the zones of a dungeon on the battle HUD: one mark per zone ("Zone0".."ZoneN"), a
/// "Cursor" on the current zone and a "Clear" mark on each finished one.
/// </summary>
public class MiniZone : MonoBehaviour
{
    int zoneCount = 0;

    public void ZoneSetting(int count)
    {
        zoneCount = count;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform zone = transform.GetChild(i);
            if (!zone.name.StartsWith("Zone"))
                continue;
            int index = int.Parse(zone.name.Substring(4));
            zone.gameObject.SetActive(index < zoneCount);
            zone.FindChild("Clear").gameObject.SetActive(false);
        }
        ZoneMove(0);
    }

    public void ZoneMove(int index)
    {
        Transform zone = transform.FindChild("Zone" + index);
        transform.FindChild("Cursor").localPosition = zone.localPosition;
    }

    public void ZoneEnd(int index)
    {
        transform.FindChild("Zone" + index).FindChild("Clear").gameObject.SetActive(true);
    }
}
