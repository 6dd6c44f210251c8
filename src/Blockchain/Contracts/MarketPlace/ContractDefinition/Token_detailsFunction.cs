/*
 * Query message for token_details, which takes one unnamed uint256 argument.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Token_detailsFunction : Token_detailsFunctionBase
    {
    }

    [Function("token_details", typeof(Token_detailsOutputDTO))]
    public class Token_detailsFunctionBase : FunctionMessage
    {
        /// <summary>
        /// ReturnValue1 is the input argument encoded at position 1, not a result. The results
        /// arrive in Token_detailsOutputDTO.
        /// </summary>
        [Parameter("uint256", "", 1)]
        public virtual BigInteger ReturnValue1 { get; set; }
    }
}
