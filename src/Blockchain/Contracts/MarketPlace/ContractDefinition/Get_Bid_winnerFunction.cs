/*
 * Query message for get_Bid_winner, taking one token id.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Get_Bid_winnerFunction : Get_Bid_winnerFunctionBase
    {
    }

    /// <summary>
    /// A single address return is declared directly as a type string. The result can be read as a
    /// string or through Get_Bid_winnerOutputDTO.
    /// </summary>
    [Function("get_Bid_winner", "address")]
    public class Get_Bid_winnerFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenid", 1)]
        public virtual BigInteger Tokenid { get; set; }
    }
}
