/// <summary>
/// Addresses of the game's contracts on the chain.
/// </summary>
public static class ContractService
{
    public static string cardContractAddress = "0x00000000000000000000000000000000000c0a2d";
    public static string marketContractAddress = "0x000000000000000000000000000000000000a2e7";
    public static string starContractAddress = "0x00000000000000000000000000000000000057a2";
}
