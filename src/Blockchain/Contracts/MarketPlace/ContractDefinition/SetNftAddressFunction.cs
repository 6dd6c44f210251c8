/*
 * Transaction message for setNftAddress, which passes one address argument to the contract.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class SetNftAddressFunction : SetNftAddressFunctionBase
    {
    }

    [Function("setNftAddress")]
    public class SetNftAddressFunctionBase : FunctionMessage
    {
        /// <summary>
        /// The ABI name "_address" differs from the property name. Only the type and order affect
        /// encoding.
        /// </summary>
        [Parameter("address", "_address", 1)]
        public virtual string Address { get; set; }
    }
}
