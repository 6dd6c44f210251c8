/*
 * Query message with no arguments for show_Available_Token_For_Selling_OwnerShip_only, which
 * returns a string array.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Show_Available_Token_For_Selling_OwnerShip_onlyFunction : Show_Available_Token_For_Selling_OwnerShip_onlyFunctionBase
    {
    }

    /// <summary>
    /// The return type string[] here must agree with the output DTO, or decoding the dynamic array
    /// fails.
    /// </summary>
    [Function("show_Available_Token_For_Selling_OwnerShip_only", "string[]")]
    public class Show_Available_Token_For_Selling_OwnerShip_onlyFunctionBase : FunctionMessage
    {
    }
}
