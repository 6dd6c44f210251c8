/*
 * Query message with no arguments for marketStarPrice, declared to return a single uint256 price.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class MarketStarPriceFunction : MarketStarPriceFunctionBase
    {
    }

    [Function("marketStarPrice", "uint256")]
    public class MarketStarPriceFunctionBase : FunctionMessage
    {
    }
}
