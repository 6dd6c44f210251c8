/*
 * Message with no arguments for the nft function, whose single address result is decoded as a
 * string.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class NftFunction : NftFunctionBase
    {
    }

    [Function("nft", "address")]
    public class NftFunctionBase : FunctionMessage
    {
    }
}
