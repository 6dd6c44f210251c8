/*
 * Transaction message for changeTokenPrice, which takes one uint256 and is declared to return a
 * bool.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class ChangeTokenPriceFunction : ChangeTokenPriceFunctionBase
    {
    }

    /// <summary>
    /// The selector is built from this name plus the uint256 parameter type, so both must match the
    /// contract exactly.
    /// </summary>
    [Function("changeTokenPrice", "bool")]
    public class ChangeTokenPriceFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "new_token_price", 1)]
        public virtual BigInteger New_token_price { get; set; }
    }
}
