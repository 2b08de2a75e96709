/// <summary>
/// Stones won in the daily dungeon. Each ID is the stone's item id from the server
/// (201 blue, 202 red, 203 orange, 204 green, 205 gray: WebManager.EnchantAndGuildList), paired with the element
/// whose sprite UIResultDaily shows for it.
/// </summary>
public class StoneInfo
{
    public enum ID
    {
        SP_DARK = 201,
        SP_WATER = 202,
        SP_WIND = 203,
        SP_FLAME = 204,
        SP_LIGHT = 205,
    }
}
