using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class BuyCardFromAdminFunction : BuyCardFromAdminFunctionBase
    {
    }

    /// <summary>
    /// Buys a newly minted card of the given type; the price goes as the value sent.
    /// </summary>
    [Function("buyCardFromAdmin")]
    public class BuyCardFromAdminFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "token_type", 1)]
        public virtual BigInteger Token_type { get; set; }
    }
}
