/*
 * Message with no arguments for the erc function, whose single address result Nethereum decodes as
 * a string.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class ErcFunction : ErcFunctionBase
    {
    }

    [Function("erc", "address")]
    public class ErcFunctionBase : FunctionMessage
    {
    }
}
