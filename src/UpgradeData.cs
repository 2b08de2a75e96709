/// <summary>
/// Evolution materials (Material1_Type of the evolution table): the stone item ids from the
/// server, 201 blue, 202 red, 203 orange, 204 green, 205 gray (WebManager.EnchantAndGuildList).
/// </summary>
public class UpgradeData
{
    public enum EUpgradeItem
    {
        CircleB = 201,
        CircleR = 202,
        CircleO = 203,
        CircleG = 204,
        CircleGray = 205,
    }
}
