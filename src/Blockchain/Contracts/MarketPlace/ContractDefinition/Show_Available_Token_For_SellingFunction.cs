/*
 * Query message with no arguments for show_Available_Token_For_Selling, declared to return a
 * dynamic array of strings.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Show_Available_Token_For_SellingFunction : Show_Available_Token_For_SellingFunctionBase
    {
    }

    [Function("show_Available_Token_For_Selling", "string[]")]
    public class Show_Available_Token_For_SellingFunctionBase : FunctionMessage
    {
    }
}
