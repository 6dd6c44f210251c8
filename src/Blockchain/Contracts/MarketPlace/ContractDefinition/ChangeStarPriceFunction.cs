/*
 * Transaction message for changeStarPrice, which takes one uint256 and is declared to return a
 * bool.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class ChangeStarPriceFunction : ChangeStarPriceFunctionBase
    {
    }

    /// <summary>
    /// The name and the parameter types form the function selector, so changing either one targets
    /// a different contract function.
    /// </summary>
    [Function("changeStarPrice", "bool")]
    public class ChangeStarPriceFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "new_star_price", 1)]
        public virtual BigInteger New_star_price { get; set; }
    }
}
