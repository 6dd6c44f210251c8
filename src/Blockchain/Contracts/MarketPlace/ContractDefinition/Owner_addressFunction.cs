/*
 * Query message with no arguments for owner_address, declared to return one address that Nethereum
 * decodes as a string.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Owner_addressFunction : Owner_addressFunctionBase
    {
    }

    [Function("owner_address", "address")]
    public class Owner_addressFunctionBase : FunctionMessage
    {
    }
}
