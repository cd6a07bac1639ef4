/// <summary>
/// The reward generator of the shop (purchased gift chests): builds chests the same way as every
/// other chest, through ChestRewardGenerator.
/// </summary>
public class MerchantRewardGenerator : ChestRewardGenerator
{
}
