/*
 * Query message with no arguments for marketTokenPrice, declared to return a single uint256 price.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class MarketTokenPriceFunction : MarketTokenPriceFunctionBase
    {
    }

    [Function("marketTokenPrice", "uint256")]
    public class MarketTokenPriceFunctionBase : FunctionMessage
    {
    }
}
