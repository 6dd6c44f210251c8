/*
 * Transaction message for get_your_bidded_card, taking a token id and a string.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Get_your_bidded_cardFunction : Get_your_bidded_cardFunctionBase
    {
    }

    [Function("get_your_bidded_card")]
    public class Get_your_bidded_cardFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public virtual BigInteger TokenId { get; set; }
        /// <summary>
        /// A string is a dynamic ABI type, so the encoded call data grows with the length of
        /// Ipfs_contract.
        /// </summary>
        [Parameter("string", "ipfs_contract", 2)]
        public virtual string Ipfs_contract { get; set; }
    }
}
