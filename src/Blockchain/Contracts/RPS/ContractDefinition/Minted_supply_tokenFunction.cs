using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.RPS.ContractDefinition
{
    public class Minted_supply_tokenFunction : Minted_supply_tokenFunctionBase
    {
    }

    /// <summary>
    /// Reads how many cards of a type were minted in a season: the season first, then the token
    /// type.
    /// </summary>
    [Function("minted_supply_token", "uint256")]
    public class Minted_supply_tokenFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "", 1)]
        public virtual BigInteger ReturnValue1 { get; set; }
        [Parameter("uint256", "", 2)]
        public virtual BigInteger ReturnValue2 { get; set; }
    }
}
