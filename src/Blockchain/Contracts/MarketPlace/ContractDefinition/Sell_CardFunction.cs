/*
 * Transaction message that sends a token id, an amount and a selling type to sell_Card as three
 * uint256 arguments.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Sell_CardFunction : Sell_CardFunctionBase
    {
    }

    [Function("sell_Card")]
    public class Sell_CardFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenid_", 1)]
        public virtual BigInteger Tokenid_ { get; set; }
        /// <summary>
        /// This Amount is a function argument inside the call data. It is separate from any ether
        /// value sent with the transaction through the FunctionMessage base.
        /// </summary>
        [Parameter("uint256", "amount", 2)]
        public virtual BigInteger Amount { get; set; }
        [Parameter("uint256", "selling_type", 3)]
        public virtual BigInteger Selling_type { get; set; }
    }
}
